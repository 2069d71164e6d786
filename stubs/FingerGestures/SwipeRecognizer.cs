// Stand-in for FingerGestures' SwipeRecognizer (asset-store touch-gesture package), written from
// its callers in src/.

using System;
using UnityEngine;

/// <summary>
/// Raises OnGesture when RequiredFingerCount fingers, moving together, lift after covering at
/// least 50 pixels at 200 pixels per second or more (measured on their average position from
/// the first finger down to the first lift). The direction is the dominant axis, y up.
/// </summary>
public class SwipeRecognizer : GestureRecognizer
{
    private const float MinDistance = 50f;
    private const float MinVelocity = 200f;

    public event Action<SwipeGesture> OnGesture;

    private bool mTracking;
    private bool mFailed;
    private bool mEvaluated;
    private float mStartTime;
    private FingerGestures.FingerList mFingers;

    internal override void FingerWentDown(FingerGestures.Finger finger, float time)
    {
        int down = FingerGestures.DownFingers().Count;
        if (!mTracking)
        {
            if (down != 1) return;
            mTracking = true;
            mFailed = false;
            mEvaluated = false;
            mStartTime = time;
            mFingers = new FingerGestures.FingerList();
        }
        mFingers.Add(finger);
        if (down > RequiredFingerCount) mFailed = true;
    }

    internal override void FingerMoved(FingerGestures.Finger finger, float time)
    {
    }

    internal override void FingerWentUp(FingerGestures.Finger finger, float time)
    {
        if (!mTracking || !mFingers.Contains(finger)) return;
        int stillDown = FingerGestures.DownFingers().Count;

        // The first lift decides; the other fingers lifting afterwards change nothing.
        if (!mEvaluated)
        {
            mEvaluated = true;
            if (!mFailed && mFingers.Count == RequiredFingerCount && stillDown + 1 == RequiredFingerCount)
            {
                Evaluate(time);
            }
        }
        if (stillDown == 0) mTracking = false;
    }

    private void Evaluate(float time)
    {
        Vector2 start = mFingers.AverageStartPosition();
        Vector2 end = mFingers.AveragePosition();
        Vector2 move = end - start;
        float distance = move.magnitude;
        float duration = time - mStartTime;
        if (distance < MinDistance || duration <= 0f) return;
        float velocity = distance / duration;
        if (velocity < MinVelocity) return;

        mFingers.Sort((a, b) => a.Index.CompareTo(b.Index));
        SwipeGesture swipe = new SwipeGesture();
        swipe.Fingers = mFingers;
        swipe.StartPosition = start;
        swipe.Position = end;
        swipe.Velocity = velocity;
        if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
            swipe.Direction = move.x > 0f ? FingerGestures.SwipeDirection.Right : FingerGestures.SwipeDirection.Left;
        else
            swipe.Direction = move.y > 0f ? FingerGestures.SwipeDirection.Up : FingerGestures.SwipeDirection.Down;
        if (OnGesture != null) OnGesture(swipe);
    }

    protected override void ResetGesture()
    {
        mTracking = false;
    }
}
