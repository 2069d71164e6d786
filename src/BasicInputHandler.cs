using UnityEngine;

/// <summary>
/// Shared finger bookkeeping for an input area: what the finger went down on, where it went down
/// and was dragged, how far it has travelled, how long it has been held over one object, and the
/// tap waiting for the next Update. Subclasses own the gesture handlers and the hold callbacks.
/// </summary>
public class BasicInputHandler : GestureReceiver
{
    /// <summary>
    /// Drag positions hold this while no drag (or no finger) is under way.
    /// </summary>
    public static readonly Vector2 INVALID_DRAG_START = new Vector2(float.MinValue, float.MinValue);

    protected GestureReceiver mFingerDownPicked;
    protected Vector2 mFingerDownPos = INVALID_DRAG_START;
    protected Vector2 mDragStartPos = INVALID_DRAG_START;
    protected Vector2 mDragCurPos = INVALID_DRAG_START;
    /// <summary>
    /// Seconds the finger has stayed on mFingerDownPicked; the hold begins when this passes
    /// FridgeFreezerInput.HoldTimeBeforeNotify.
    /// </summary>
    protected float mHeldElapsed;
    /// <summary>
    /// Tap found at finger-up, delivered by the subclass on its next Update.
    /// </summary>
    protected FingerHoldable mToTap;
    /// <summary>
    /// Total finger travel on each axis since finger-down, in pixels.
    /// </summary>
    protected Vector2 mCumulativeDrag = Vector2.zero;

    /// <summary>
    /// Forgets the finger: no pick, no drag, no hold, no pending tap.
    /// </summary>
    protected virtual void ResetInput()
    {
        mFingerDownPicked = null;
        mFingerDownPos = INVALID_DRAG_START;
        mDragStartPos = INVALID_DRAG_START;
        mDragCurPos = INVALID_DRAG_START;
        mHeldElapsed = 0f;
        mToTap = null;
        ResetDragDistances();
    }

    /// <summary>
    /// The tappable receiver under a screen position, or null.
    /// </summary>
    protected GestureReceiver PickClickableObject(Vector2 screenPos)
    {
        return FridgeFreezerInput.PickInteractiveObject(screenPos, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
    }

    protected void ResetDragDistances()
    {
        mCumulativeDrag = Vector2.zero;
    }

    protected void UpdateCumulativeDrags(Vector2 delta)
    {
        mCumulativeDrag = new Vector2(mCumulativeDrag.x + Mathf.Abs(delta.x), mCumulativeDrag.y + Mathf.Abs(delta.y));
    }

    /// <summary>
    /// A finger-up counts as a tap only if the finger ends within the tap distance of where it
    /// went down and never wandered further than that on either axis.
    /// </summary>
    protected bool ShouldTapCheck(Vector2 fingerPos)
    {
        float maxDist = FridgeFreezerInput.TapMaxDistPx;
        Vector2 d = fingerPos - mFingerDownPos;
        if (Mathf.Sqrt(d.x * d.x + d.y * d.y) > maxDist) {
            return false;
        }
        return mCumulativeDrag.x <= maxDist && mCumulativeDrag.y <= maxDist;
    }

    /// <summary>
    /// Remembers the object to tap; null when what was picked cannot be tapped.
    /// </summary>
    protected void FingerUpTapCheck(FingerHoldable holdable)
    {
        mToTap = holdable;
    }

    /// <summary>
    /// Delivers the pending tap, if any.
    /// </summary>
    protected void UpdateTapCheck(FingerHoldNotifier notifier)
    {
        if (mToTap != null) {
            FingerHoldable toTap = mToTap;
            mToTap = null;
            toTap.Tap(notifier);
        }
    }

    /// <summary>
    /// Counts hold time on the picked object; the hold begins once, when the time passes the
    /// notify threshold.
    /// </summary>
    protected void UpdateHoldCheck()
    {
        float before = mHeldElapsed;
        mHeldElapsed += Time.deltaTime;
        float threshold = FridgeFreezerInput.HoldTimeBeforeNotify;
        if (before < threshold && mHeldElapsed >= threshold) {
            NotifyHoldBegin();
        }
    }

    protected virtual void NotifyHoldBegin()
    {
    }

    protected virtual void NotifyHoldEnd(bool fingerDown)
    {
    }
}
