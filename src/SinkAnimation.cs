using UnityEngine;

/// <summary>
/// Moves an interface element into and out of a play surface: TransitionIn brings it to its
/// interface position and TransitionOut takes it away, each over the transit time of SinkParams.
/// transitState is IDLE except while a transit runs.
/// </summary>
public abstract class SinkAnimation : MonoBehaviour
{
    /// <summary>
    /// How an element travels: VERTICAL sinks it into the surface and raises it out again;
    /// PLANAR (also called HORIZONTAL) slides it across the surface; LEFT and RIGHT slide it
    /// across the surface from or to that side.
    /// </summary>
    public enum MovementMode
    {
        VERTICAL,
        PLANAR,
        LEFT,
        RIGHT,
        HORIZONTAL = PLANAR
    }

    /// <summary>
    /// Where the element's position sits in its depth, which sets how far it must sink to go
    /// under the surface: at its base (FROM_BASE), or at half its depth (FROM_HALFDEPTH).
    /// </summary>
    public enum DepthInitialization
    {
        FROM_BASE,
        FROM_HALFDEPTH
    }

    public MovementMode Mode = MovementMode.VERTICAL;

    /// <summary>
    /// Times, eases and activation rules of the transits. It is the shared parameter object given
    /// to Setup, so a change made through one sink is seen by every sink using it.
    /// </summary>
    public SinkAnimationParams SinkParams;

    protected TransitionState mTransitState = TransitionState.IDLE;
    protected float mElapsed;
    protected float mDuration;
    protected float mBusyUntil = -1f;

    public TransitionState transitState
    {
        get { return mTransitState; }
    }

    public bool inTransit
    {
        get { return mTransitState != TransitionState.IDLE; }
    }

    /// <summary>
    /// True during a transit, including its start delay, and for SinkParams.ExtraBusyWait seconds
    /// after it completes.
    /// </summary>
    public bool IsBusy
    {
        get { return inTransit || Time.time < mBusyUntil; }
    }

    /// <summary>
    /// Progress of the current (or last) transit, from 0 at its start to 1 at its end.
    /// </summary>
    public float Interpolant
    {
        get
        {
            if (mDuration <= 0f)
                return 1f;
            return Mathf.Clamp01(mElapsed / mDuration);
        }
    }

    /// <summary>
    /// Brings the element in to pos (its local interface position) after delay seconds.
    /// </summary>
    public abstract void TransitionIn(Vector3 pos, float delay = 0f);

    /// <summary>
    /// Takes the element out after delay seconds.
    /// </summary>
    public abstract void TransitionOut(float delay = 0f);

    /// <summary>
    /// Quadratic ease-out of t (0..1) between start and end: fast at first, slowing to a stop.
    /// </summary>
    public static float EaseOutQuad(float t, float start, float end)
    {
        end -= start;
        return -end * t * (t - 2f) + start;
    }
}
