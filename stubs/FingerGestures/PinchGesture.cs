// Stand-in for FingerGestures' PinchGesture (asset-store touch-gesture package), written from its
// callers in src/.

/// <summary>
/// A pinch step: its phase and how much the gap between the two fingers grew since the previous
/// step, in pixels (negative when they close).
/// </summary>
public class PinchGesture : Gesture
{
    public ContinuousGesturePhase Phase;
    public float Delta;
}
