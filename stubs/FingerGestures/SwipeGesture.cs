// Stand-in for FingerGestures' SwipeGesture (asset-store touch-gesture package), written from its
// callers in src/.

/// <summary>
/// A swipe: its direction by the dominant axis and its speed in pixels per second.
/// </summary>
public class SwipeGesture : Gesture
{
    public FingerGestures.SwipeDirection Direction;
    public float Velocity;
}
