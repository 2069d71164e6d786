// Stand-in for FingerGestures' TapRecognizer (asset-store touch-gesture package), written from its
// callers in src/.

using System;
using UnityEngine;

/// <summary>
/// Raises OnGesture when RequiredFingerCount fingers go down and all lift again within half a
/// second, none having moved more than 20 pixels and no other finger joining.
/// </summary>
public class TapRecognizer : GestureRecognizer
{
    private const float MaxDuration = 0.5f;
    private const float MoveTolerance = 20f;

    public event Action<TapGesture> OnGesture;

    private bool mTracking;
    private bool mFailed;
    private float mStartTime;
    private FingerGestures.FingerList mFingers;

    internal override void FingerWentDown(FingerGestures.Finger finger, float time)
    {
        int down = FingerGestures.DownFingers().Count;
        if (!mTracking)
        {
            // A tap begins with the first finger on an empty screen.
            if (down != 1) return;
            mTracking = true;
            mFailed = false;
            mStartTime = time;
            mFingers = new FingerGestures.FingerList();
        }
        mFingers.Add(finger);
        if (down > RequiredFingerCount) mFailed = true;
    }

    internal override void FingerMoved(FingerGestures.Finger finger, float time)
    {
        if (mTracking && mFingers.Contains(finger)
            && (finger.Position - finger.StartPosition).magnitude > MoveTolerance)
        {
            mFailed = true;
        }
    }

    internal override void FingerWentUp(FingerGestures.Finger finger, float time)
    {
        if (!mTracking || !mFingers.Contains(finger)) return;
        FingerMoved(finger, time);
        if (FingerGestures.DownFingers().Count > 0) return;

        mTracking = false;
        if (mFailed || mFingers.Count != RequiredFingerCount || time - mStartTime > MaxDuration) return;

        mFingers.Sort((a, b) => a.Index.CompareTo(b.Index));
        TapGesture tap = new TapGesture();
        tap.Fingers = mFingers;
        tap.Position = mFingers.AveragePosition();
        tap.StartPosition = mFingers.AverageStartPosition();
        if (OnGesture != null) OnGesture(tap);
    }

    protected override void ResetGesture()
    {
        mTracking = false;
    }
}
