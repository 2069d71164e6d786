// Stand-in for FingerGestures' FingerDownEvent (asset-store touch-gesture package), written from
// its callers in src/.

/// <summary>
/// A finger touched the screen.
/// </summary>
public class FingerDownEvent : FingerEvent
{
}
