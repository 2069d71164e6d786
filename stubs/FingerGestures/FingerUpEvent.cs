// Stand-in for FingerGestures' FingerUpEvent (asset-store touch-gesture package), written from its
// callers in src/.

/// <summary>
/// A finger left the screen, after TimeHeldDown seconds.
/// </summary>
public class FingerUpEvent : FingerEvent
{
    public float TimeHeldDown;
}
