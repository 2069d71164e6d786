// Stand-in for FingerGestures' TapGesture (asset-store touch-gesture package), written from its
// callers in src/.

/// <summary>
/// A tap: the fingers went down and up quickly without moving far.
/// </summary>
public class TapGesture : Gesture
{
}
