// Stand-in for FingerGestures' ContinuousGesturePhase (asset-store touch-gesture package),
// written from its callers in src/.

/// <summary>
/// Where a drag or pinch is: it started, moved again, or ended.
/// </summary>
public enum ContinuousGesturePhase
{
    Started,
    Updated,
    Ended
}
