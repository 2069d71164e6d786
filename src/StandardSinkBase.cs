using UnityEngine;

/// <summary>
/// The standard sink: after Setup it moves the Sinkable's sinkTarget (in local coordinates) between
/// its interface position and a point under the surface (VERTICAL) or past the surface's side
/// edge (PLANAR, LEFT, RIGHT; a planar transit in starts where the element is when it has been
/// placed off the surface), easing with the SinkParams eases. It calls the Sinkable's
/// begin/complete callbacks, activates the target at transit-in start and deactivates it at
/// transit-out end when SinkParams ask for it, grays the given item while moving, and plays the
/// Sinkable's in/out sounds on vertical transits.
/// </summary>
public abstract class StandardSinkBase : SinkAnimation
{
    public DepthInitialization DepthInit = DepthInitialization.FROM_BASE;

    /// <summary>
    /// Offset, in the surface plane, from the target's position to the centre of its bounds; the
    /// planar travel is measured from that centre.
    /// </summary>
    public Vector3 OverallPosOffset = Vector3.zero;

    protected PlayAreaConstants.SurfaceGeometry mSurface;
    protected Sinkable mSinkable;
    protected Vector3 mHalfSize;
    protected float mTiltAngle;
    protected GrayableItem mProcEffect;

    protected Vector3 mInterfacePos;
    protected Vector3 mFrom;
    protected Vector3 mTo;
    protected float mDelay;
    protected bool mStarted;
    protected MovementMode mTransitMode;

    private bool mGraying;
    private bool mWasGrayed;

    /// <summary>
    /// Direction, in the surface plane, that a RIGHT move takes; PLANAR enters from this side and
    /// leaves on the other.
    /// </summary>
    protected abstract Vector3 PlanarAxis { get; }

    /// <summary>
    /// Binds the sink to its surface and element. halfSize is half the element's size (x across,
    /// y deep); tiltAngle is the element's yaw on the surface; procEffect, when given, is grayed
    /// during transits if SinkParams.GrayOnTransition is set.
    /// </summary>
    public void Setup(PlayAreaConstants.SurfaceGeometry surface, Sinkable sinkable, Vector3 halfSize,
                      SinkAnimationParams sinkParams, float tiltAngle = 0f, GrayableItem procEffect = null)
    {
        mSurface = surface;
        mSinkable = sinkable;
        mHalfSize = halfSize;
        SinkParams = sinkParams;
        mTiltAngle = tiltAngle;
        mProcEffect = procEffect;
    }

    public override void TransitionIn(Vector3 pos, float delay = 0f)
    {
        mInterfacePos = pos;
        StartTransit(TransitionState.TRANSIT_IN, SinkParams.TransitInTime, delay);
    }

    public override void TransitionOut(float delay = 0f)
    {
        StartTransit(TransitionState.TRANSIT_OUT, SinkParams.TransitOutTime, delay);
    }

    protected void StartTransit(TransitionState state, float duration, float delay)
    {
        mTransitState = state;
        mElapsed = 0f;
        mDuration = duration;
        mDelay = delay;
        mStarted = false;
        // Without a delay the transit begins now, so an inactive target is switched on before the
        // next frame.
        if (delay <= 0f)
        {
            BeginTransit();
        }
    }

    protected void BeginTransit()
    {
        mStarted = true;
        mTransitMode = Mode;
        Transform target = mSinkable.sinkTarget;

        if (mTransitState == TransitionState.TRANSIT_IN)
        {
            if (SinkParams.Activate_AtTransitInStart)
            {
                GameObjectUtils.SetActiveRecursively(target.gameObject, true);
            }
            mTo = mInterfacePos;
            // An element already placed off the surface slides in from where it is; otherwise it
            // starts from the off-board point of the movement mode.
            if (mTransitMode != MovementMode.VERTICAL && IsOffSurface(target, target.localPosition))
            {
                mFrom = target.localPosition;
            }
            else
            {
                mFrom = mInterfacePos + AwayOffset(target, mInterfacePos, true);
                target.localPosition = mFrom;
            }
            BeginGray();
            mSinkable.OnTransitionInBegin(this);
            PlaySound(mSinkable.InSoundName, SinkParams.TransitInTime - mSinkable.InSoundLeadTime);
        }
        else
        {
            mFrom = target.localPosition;
            mTo = mFrom + AwayOffset(target, mFrom, false);
            mSinkable.OnTransitionOutBegin(this);
            // An element nobody can see leaves at once.
            if (SinkParams.DeactivateIfNotVisible_AtTransitOutStart && !mSinkable.isVisible)
            {
                CompleteTransit();
                return;
            }
            BeginGray();
            PlaySound(mSinkable.OutSoundName, SinkParams.TransitOutTime - mSinkable.OutSoundLeadTime);
        }

        if (mDuration <= 0f)
        {
            CompleteTransit();
        }
    }

    protected virtual void Update()
    {
        if (mTransitState == TransitionState.IDLE)
        {
            return;
        }
        if (!mStarted)
        {
            mDelay -= Time.deltaTime;
            if (mDelay > 0f)
            {
                return;
            }
            BeginTransit();
            if (mTransitState == TransitionState.IDLE)
            {
                return;
            }
        }

        mElapsed += Time.deltaTime;
        float s = Ease(CurrentEase, Interpolant);
        mSinkable.sinkTarget.localPosition = Vector3.Lerp(mFrom, mTo, s);

        if (mElapsed >= mDuration)
        {
            CompleteTransit();
        }
    }

    /// <summary>
    /// A move cut off by deactivation ends at once, as Update no longer runs to end it; a transit
    /// still in its start delay waits for the sink to be enabled again.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (mTransitState != TransitionState.IDLE && mStarted)
        {
            CompleteTransit();
        }
    }

    /// <summary>
    /// Ends the transit: the state is IDLE before the complete callback runs, so the callback may
    /// start the next transit.
    /// </summary>
    protected void CompleteTransit()
    {
        TransitionState ended = mTransitState;
        mTransitState = TransitionState.IDLE;
        mElapsed = mDuration;
        mBusyUntil = Time.time + SinkParams.ExtraBusyWait;

        Transform target = mSinkable.sinkTarget;
        target.localPosition = mTo;
        EndGray();

        if (ended == TransitionState.TRANSIT_IN)
        {
            mSinkable.OnTransitionInComplete(this);
        }
        else
        {
            mSinkable.OnTransitionOutComplete(this);
            if (SinkParams.Deactivate_AtTransitOutComplete)
            {
                target.gameObject.SetActive(false);
            }
        }
    }

    protected iTween.EaseType CurrentEase
    {
        get
        {
            bool vertical = mTransitMode == MovementMode.VERTICAL;
            if (mTransitState == TransitionState.TRANSIT_IN)
                return vertical ? SinkParams.VerticalInEase : SinkParams.PlanarInEase;
            return vertical ? SinkParams.VerticalOutEase : SinkParams.PlanarOutEase;
        }
    }

    /// <summary>
    /// Offset from pos to the point off the board: under the surface for VERTICAL, past the
    /// surface's left or right edge otherwise. A PLANAR transit enters from the PlanarAxis side and
    /// leaves on the other (the reverse with SinkParams.ReverseOrientation).
    /// </summary>
    protected Vector3 AwayOffset(Transform target, Vector3 pos, bool entering)
    {
        Vector3 world = target.parent == null ? pos : target.parent.TransformPoint(pos);

        if (mTransitMode == MovementMode.VERTICAL)
        {
            float above = (DepthInit == DepthInitialization.FROM_HALFDEPTH) ? mHalfSize.y : mHalfSize.y * 2f;
            float depth = world.y - mSurface.SurfaceHeight + above + SinkParams.GapDistance;
            return new Vector3(0f, -Mathf.Max(depth, 0f), 0f);
        }

        float side;
        if (mTransitMode == MovementMode.LEFT)
        {
            side = -1f;
        }
        else if (mTransitMode == MovementMode.RIGHT)
        {
            side = 1f;
        }
        else
        {
            side = entering ? 1f : -1f;
            if (SinkParams.ReverseOrientation)
            {
                side = -side;
            }
        }

        Vector3 axis = PlanarAxis * side;
        Vector3 centre = world + OverallPosOffset;
        // Distance along x until the far edge of the element is past the surface edge.
        float dist;
        if (axis.x >= 0f)
        {
            dist = mSurface.Right - (centre.x - mHalfSize.x);
        }
        else
        {
            dist = (centre.x + mHalfSize.x) - mSurface.Left;
        }
        dist = Mathf.Max(dist, 0f) + SinkParams.GapDistance;
        dist /= Mathf.Max(Mathf.Abs(axis.x), 0.1f);
        return axis * dist;
    }

    /// <summary>
    /// Whether the local position pos of target lies outside the surface rectangle.
    /// </summary>
    protected bool IsOffSurface(Transform target, Vector3 pos)
    {
        Vector3 world = target.parent == null ? pos : target.parent.TransformPoint(pos);
        return world.x < mSurface.Left || world.x > mSurface.Right
            || world.z < mSurface.Bottom || world.z > mSurface.Top;
    }

    protected void PlaySound(string soundName, float delay)
    {
        if (mTransitMode != MovementMode.VERTICAL || string.IsNullOrEmpty(soundName))
        {
            return;
        }
        AudioMixer.Play(soundName, Mathf.Max(delay, 0f));
    }

    private void BeginGray()
    {
        if (mProcEffect == null || !SinkParams.GrayOnTransition)
        {
            return;
        }
        if (!mGraying)
        {
            mWasGrayed = mProcEffect.GrayedOut;
            mGraying = true;
        }
        mProcEffect.GrayedOut = true;
    }

    private void EndGray()
    {
        if (!mGraying)
        {
            return;
        }
        mGraying = false;
        mProcEffect.GrayedOut = mWasGrayed;
    }

    /// <summary>
    /// Eased value of t (0..1) for the eases the sink parameters use; any other ease is linear.
    /// </summary>
    protected static float Ease(iTween.EaseType ease, float t)
    {
        switch (ease)
        {
            case iTween.EaseType.easeInQuad:
                return t * t;
            case iTween.EaseType.easeOutQuad:
                return EaseOutQuad(t, 0f, 1f);
            case iTween.EaseType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case iTween.EaseType.easeInCubic:
                return t * t * t;
            case iTween.EaseType.easeOutCubic:
                {
                    float u = t - 1f;
                    return u * u * u + 1f;
                }
            default:
                return t;
        }
    }
}
