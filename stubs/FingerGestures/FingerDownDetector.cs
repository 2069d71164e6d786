// Stand-in for FingerGestures' FingerDownDetector (asset-store touch-gesture package), written
// from its callers in src/.

using System;

/// <summary>
/// Raises OnFingerDown for every finger that touches the screen.
/// </summary>
public class FingerDownDetector : FingerEventDetector
{
    public event Action<FingerDownEvent> OnFingerDown;

    internal override void FingerWentDown(FingerGestures.Finger finger)
    {
        if (OnFingerDown == null) return;
        FingerDownEvent e = new FingerDownEvent();
        e.Finger = finger;
        e.Position = finger.Position;
        OnFingerDown(e);
    }
}
