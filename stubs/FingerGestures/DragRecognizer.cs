// Stand-in for FingerGestures' DragRecognizer (asset-store touch-gesture package), written from
// its callers in src/.

using System;
using UnityEngine;

/// <summary>
/// Raises OnGesture for a drag of RequiredFingerCount fingers (their average position): Started
/// once they have moved more than 5 pixels from where they were when the count was reached,
/// Updated with DeltaMove each time they move again, Ended when one lifts or another joins.
/// </summary>
public class DragRecognizer : GestureRecognizer
{
    private const float MoveTolerance = 5f;

    public event Action<DragGesture> OnGesture;

    private bool mActive;
    private bool mBegun;
    private FingerGestures.FingerList mFingers;
    private Vector2 mStartPosition;
    private Vector2 mLastPosition;

    internal override bool Continuous { get { return true; } }

    internal override void FingerWentDown(FingerGestures.Finger finger, float time)
    {
        if (mActive) End();
        Begin();
    }

    internal override void FingerMoved(FingerGestures.Finger finger, float time)
    {
        if (!mActive || !mFingers.Contains(finger)) return;
        Vector2 position = mFingers.AveragePosition();
        if (!mBegun)
        {
            if ((position - mStartPosition).magnitude <= MoveTolerance) return;
            mBegun = true;
            Raise(ContinuousGesturePhase.Started, position, position - mStartPosition);
        }
        else
        {
            Raise(ContinuousGesturePhase.Updated, position, position - mLastPosition);
        }
        mLastPosition = position;
    }

    internal override void FingerWentUp(FingerGestures.Finger finger, float time)
    {
        if (!mActive || !mFingers.Contains(finger)) return;
        End();
        Begin();
    }

    /// <summary>
    /// A drag can begin whenever exactly the required number of fingers is down.
    /// </summary>
    private void Begin()
    {
        FingerGestures.FingerList down = FingerGestures.DownFingers();
        if (down.Count != RequiredFingerCount) return;
        mActive = true;
        mBegun = false;
        mFingers = down;
        mStartPosition = down.AveragePosition();
    }

    private void End()
    {
        if (mBegun)
        {
            Vector2 position = mFingers.AveragePosition();
            Raise(ContinuousGesturePhase.Ended, position, position - mLastPosition);
        }
        mActive = false;
        mBegun = false;
    }

    private void Raise(ContinuousGesturePhase phase, Vector2 position, Vector2 delta)
    {
        if (OnGesture == null) return;
        DragGesture drag = new DragGesture();
        drag.Fingers = mFingers;
        drag.Phase = phase;
        drag.Position = position;
        drag.StartPosition = mStartPosition;
        drag.DeltaMove = delta;
        OnGesture(drag);
    }

    protected override void ResetGesture()
    {
        mActive = false;
        mBegun = false;
    }
}
