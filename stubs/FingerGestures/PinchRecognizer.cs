// Stand-in for FingerGestures' PinchRecognizer (asset-store touch-gesture package), written from
// its callers in src/.

using System;
using UnityEngine;

/// <summary>
/// Raises OnGesture for a pinch of two fingers: Started once the gap between them has changed by
/// more than 5 pixels, Updated with Delta each time it changes again, Ended when one lifts or a
/// third joins. Position and StartPosition are the fingers' average now and at the start.
/// </summary>
public class PinchRecognizer : GestureRecognizer
{
    private const float MinDelta = 5f;

    public event Action<PinchGesture> OnGesture;

    private bool mActive;
    private bool mBegun;
    private FingerGestures.FingerList mFingers;
    private Vector2 mStartPosition;
    private float mStartGap;
    private float mLastGap;

    public PinchRecognizer()
    {
        RequiredFingerCount = 2;
    }

    internal override bool Continuous { get { return true; } }

    internal override void FingerWentDown(FingerGestures.Finger finger, float time)
    {
        if (mActive) End();
        Begin();
    }

    internal override void FingerMoved(FingerGestures.Finger finger, float time)
    {
        if (!mActive || !mFingers.Contains(finger)) return;
        float gap = Gap();
        if (!mBegun)
        {
            if (Mathf.Abs(gap - mStartGap) <= MinDelta) return;
            mBegun = true;
            Raise(ContinuousGesturePhase.Started, gap - mStartGap);
        }
        else
        {
            if (gap == mLastGap) return;
            Raise(ContinuousGesturePhase.Updated, gap - mLastGap);
        }
        mLastGap = gap;
    }

    internal override void FingerWentUp(FingerGestures.Finger finger, float time)
    {
        if (!mActive || !mFingers.Contains(finger)) return;
        End();
        Begin();
    }

    private void Begin()
    {
        FingerGestures.FingerList down = FingerGestures.DownFingers();
        if (down.Count != RequiredFingerCount) return;
        mActive = true;
        mBegun = false;
        mFingers = down;
        mStartPosition = down.AveragePosition();
        mStartGap = Gap();
    }

    private void End()
    {
        if (mBegun) Raise(ContinuousGesturePhase.Ended, 0f);
        mActive = false;
        mBegun = false;
    }

    private float Gap()
    {
        return (mFingers[1].Position - mFingers[0].Position).magnitude;
    }

    private void Raise(ContinuousGesturePhase phase, float delta)
    {
        if (OnGesture == null) return;
        PinchGesture pinch = new PinchGesture();
        pinch.Fingers = mFingers;
        pinch.Phase = phase;
        pinch.Position = mFingers.AveragePosition();
        pinch.StartPosition = mStartPosition;
        pinch.Delta = delta;
        OnGesture(pinch);
    }

    protected override void ResetGesture()
    {
        mActive = false;
        mBegun = false;
    }
}
