using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Input area that also turns drags into swipes. Every drag move (and every frame without one) is
/// queued as a DragSample; a swipe on an axis needs enough total travel on that axis
/// (MinSwipeCumulativeDistancePx) and a recent speed of at least SwipeCheckVelocityMag, measured
/// over the last SwipeCheckQueueSamples samples.
/// </summary>
public class SwipeableInputHandler : BasicInputHandler
{
    /// <summary>
    /// One drag step: the finger movement in pixels and when it happened.
    /// </summary>
    public class DragSample
    {
        public Vector2 Delta;
        public float Time;

        public DragSample(Vector2 delta, float time)
        {
            Delta = delta;
            Time = time;
        }
    }

    public delegate void SwipeHandler(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity);

    /// <summary>
    /// Told about every swipe this area accepts.
    /// </summary>
    public event SwipeHandler OnSwipe;

    public const int HORIZONTAL = 0;
    public const int VERTICAL = 1;

    /// <summary>
    /// Swipes are ignored while this is off (tutorials switch it off).
    /// </summary>
    public bool SwipeAllowed = true;

    public List<DragSample> DragDeltas;

    /// <summary>
    /// Samples older than this many seconds are dropped.
    /// </summary>
    public float DragDistanceKeepTime = 0.25f;
    /// <summary>
    /// Most samples kept.
    /// </summary>
    public int SwipeCheckQueueSize = 10;
    /// <summary>
    /// How many of the newest samples the swipe speed is measured over.
    /// </summary>
    public int SwipeCheckQueueSamples = 4;
    /// <summary>
    /// Shortest time span the swipe speed is measured over, so one quick sample does not read as
    /// a huge speed.
    /// </summary>
    public float SwipeCheck_MinTimeSecs = 0.05f;
    public float HorizontalSwipeCheckVelocityMagnitude = 300f;
    public float VerticalSwipeCheckVelocityMagnitude = 300f;
    /// <summary>
    /// Slowest swipe speed in pixels per second: x horizontal, y vertical.
    /// </summary>
    public Vector2 SwipeCheckVelocityMag = new Vector2(300f, 300f);
    /// <summary>
    /// Least total finger travel for a swipe, in pixels: x horizontal, y vertical.
    /// </summary>
    public Vector2 MinSwipeCumulativeDistancePx = new Vector2(20f, 20f);
    /// <summary>
    /// Weight of vertical motion against horizontal when picking a swipe's axis.
    /// </summary>
    public float SwipeCheckRatio = 1f;

    /// <summary>
    /// Time.time of the finger-down that began the current gesture.
    /// </summary>
    public float SwipeFingerDownStartTime;

    public bool IsDragBegun
    {
        get { return mDragStartPos != INVALID_DRAG_START; }
    }

    protected virtual void Awake()
    {
        DragDeltas = new List<DragSample>();
    }

    protected override void ResetInput()
    {
        base.ResetInput();
        if (DragDeltas != null) {
            DragDeltas.Clear();
        }
    }

    public void ClearSwipeHandlers()
    {
        OnSwipe = null;
    }

    protected void CallSwipeHandlers(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
        if (OnSwipe != null) {
            OnSwipe(fingerIndex, startPos, direction, velocity);
        }
    }

    /// <summary>
    /// Adds a drag step, dropping samples past DragDistanceKeepTime and beyond SwipeCheckQueueSize.
    /// </summary>
    protected void QueueSample(Vector2 delta)
    {
        float now = Time.time;
        DragDeltas.Add(new DragSample(delta, now));
        while (DragDeltas.Count > 0 && now - DragDeltas[0].Time > DragDistanceKeepTime) {
            DragDeltas.RemoveAt(0);
        }
        while (DragDeltas.Count > Mathf.Max(SwipeCheckQueueSize, 1)) {
            DragDeltas.RemoveAt(0);
        }
    }

    /// <summary>
    /// Finger offset from where the drag began.
    /// </summary>
    protected Vector2 CalcDragDistance(Vector2 fingerPos)
    {
        return fingerPos - mDragStartPos;
    }

    /// <summary>
    /// Keeps swipe distances between the tap distance (a swipe must move further than a tap may)
    /// and half the screen on each axis.
    /// </summary>
    protected Vector2 ClampSwipeValues(Vector2 v)
    {
        float minPx = FridgeFreezerInput.TapMaxDistPx;
        return new Vector2(
            Mathf.Clamp(v.x, minPx, Mathf.Max(minPx, Screen.width * 0.5f)),
            Mathf.Clamp(v.y, minPx, Mathf.Max(minPx, Screen.height * 0.5f)));
    }

    /// <summary>
    /// Whether swiping is on and the finger has travelled far enough on the axis.
    /// </summary>
    protected bool SwipeEligible(int axis)
    {
        if (!SwipeAllowed) {
            return false;
        }
        return Axis(mCumulativeDrag, axis) >= Axis(MinSwipeCumulativeDistancePx, axis);
    }

    /// <summary>
    /// Signed recent speed on the axis (pixels per second) when it makes a swipe, otherwise 0.
    /// </summary>
    protected float SwipeDirection(int axis)
    {
        if (!SwipeEligible(axis)) {
            return 0f;
        }
        float v = SampleVelocity(axis);
        if (Mathf.Abs(v) < Axis(SwipeCheckVelocityMag, axis)) {
            return 0f;
        }
        return v;
    }

    /// <summary>
    /// Of a reported swipe speed and the measured recent speed, the faster; the sign follows the
    /// reported speed unless it is 0.
    /// </summary>
    protected float SelectVelocity(int axis, float velocity)
    {
        float sampled = SampleVelocity(axis);
        float mag = Mathf.Max(Mathf.Abs(velocity), Mathf.Abs(sampled));
        float sign = (velocity != 0f) ? Mathf.Sign(velocity) : Mathf.Sign(sampled);
        return mag * sign;
    }

    // Movement on the axis over the newest samples divided by the time they span.
    private float SampleVelocity(int axis)
    {
        if (DragDeltas == null || DragDeltas.Count == 0) {
            return 0f;
        }
        int count = Mathf.Min(Mathf.Max(SwipeCheckQueueSamples, 1), DragDeltas.Count);
        int first = DragDeltas.Count - count;
        float sum = 0f;
        for (int i = first; i < DragDeltas.Count; ++i) {
            sum += Axis(DragDeltas[i].Delta, axis);
        }
        float span = Time.time - DragDeltas[first].Time;
        if (first > 0) {
            span = Time.time - DragDeltas[first - 1].Time;
        }
        span = Mathf.Max(Mathf.Max(span, SwipeCheck_MinTimeSecs), Time.deltaTime);
        if (span <= 0f) {
            return 0f;
        }
        return sum / span;
    }

    private static float Axis(Vector2 v, int axis)
    {
        return (axis == HORIZONTAL) ? v.x : v.y;
    }
}
