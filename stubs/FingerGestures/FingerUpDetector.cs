// Stand-in for FingerGestures' FingerUpDetector (asset-store touch-gesture package), written from
// its callers in src/.

using System;

/// <summary>
/// Raises OnFingerUp for every finger that leaves the screen, with how long it was down.
/// </summary>
public class FingerUpDetector : FingerEventDetector
{
    public event Action<FingerUpEvent> OnFingerUp;

    internal override void FingerWentUp(FingerGestures.Finger finger, float time)
    {
        if (OnFingerUp == null) return;
        FingerUpEvent e = new FingerUpEvent();
        e.Finger = finger;
        e.Position = finger.Position;
        e.TimeHeldDown = time - finger.StartTime;
        OnFingerUp(e);
    }
}
