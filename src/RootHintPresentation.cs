using UnityEngine;
using System.Collections;

/// <summary>
/// The top of a presentation tree: one clue, prompt, store or interrupt screen that the fridge
/// hint listener shows and swaps. It counts down the busy time callers mark before a transition,
/// and once it is no longer busy it ends the transition (transitState back to IDLE) and tells its
/// elements through OnTransitionEnded.
/// </summary>
public abstract class RootHintPresentation : HintPresentationContainer
{
    /// <summary>
    /// The phrase word this presentation is a clue for; null for prompts and other screens. Not
    /// serialized, so a new presentation starts without one.
    /// </summary>
    [System.NonSerialized]
    public PhraseWord OwnerWord;

    /// <summary>
    /// Hint type to show this presentation as (for its icon), when it differs from HType; NONE
    /// means HType.
    /// </summary>
    public HintType OverrideDisplayType = HintType.NONE;

    /// <summary>
    /// Set on screens (store, interrupts) during which the mini prompt stays hidden.
    /// </summary>
    public bool DoNotShowMiniPrompt;

    /// <summary>
    /// When cleared, the hint listener does not replace this presentation by the active word's
    /// own presentation while it shows.
    /// </summary>
    public bool SetToActiveHint = true;

    protected float mBusyTime;

    /// <summary>
    /// Set by a transition or MarkBusy; while set, isBusy also asks the elements through
    /// CheckBusy, which clears it once none is busy.
    /// </summary>
    protected bool mRequireBusyCheck;

    protected bool mIsActivePreso;

    public abstract HintType HType { get; }

    /// <summary>
    /// Whether this presentation belongs to puzzle play (clues and the prompt) rather than to a
    /// menu, store or interrupt screen.
    /// </summary>
    public abstract bool isGameplayPresentation { get; }

    public HintType DisplayHType
    {
        get { return OverrideDisplayType == HintType.NONE ? HType : OverrideDisplayType; }
    }

    /// <summary>
    /// True between OnPresentationActivated and OnPresentationDeactivated, that is while the hint
    /// listener shows this presentation.
    /// </summary>
    public bool isActivePreso
    {
        get { return mIsActivePreso; }
    }

    public virtual float TransitInBusyTime
    {
        get { return FridgeFreezerInput.FridgeSink.TransitInTime; }
    }

    public virtual float TransitOutBusyTime
    {
        get { return FridgeFreezerInput.FridgeSink.TransitOutTime; }
    }

    /// <summary>
    /// Whether the hint listener plays PlanarInSoundName and PlanarOutSoundName when this
    /// presentation moves in or out in PLANAR mode.
    /// </summary>
    public virtual bool PlaySoundOnPlanarTransit
    {
        get { return true; }
    }

    public virtual string PlanarInSoundName
    {
        get { return "TilePlanarIn"; }
    }

    public virtual string PlanarOutSoundName
    {
        get { return "TilePlanarOut"; }
    }

    /// <summary>
    /// How long before the end of the transit in the planar in-sound starts.
    /// </summary>
    public virtual float PlanarInSoundTime
    {
        get { return FridgeFreezerInput.FridgeSinkSound.PlanarInSoundTime; }
    }

    /// <summary>
    /// Keeps the presentation busy for at least the given seconds from now.
    /// </summary>
    public void MarkBusy(float busyDuration)
    {
        mBusyTime = Mathf.Max(mBusyTime, busyDuration);
        mRequireBusyCheck = true;
    }

    public override bool isBusy
    {
        get
        {
            if (mBusyTime > 0f)
            {
                return true;
            }
            if (!mRequireBusyCheck)
            {
                return false;
            }
            return CheckBusy(true);
        }
    }

    /// <summary>
    /// True while any element is busy. Once none is, mRequireBusyCheck is cleared when
    /// updateRequireCheck is set, so later isBusy calls stop asking the elements.
    /// </summary>
    public virtual bool CheckBusy(bool updateRequireCheck = true)
    {
        foreach (HintPresentationElement e in mElements)
        {
            if (e.isBusy)
            {
                return true;
            }
        }
        if (updateRequireCheck)
        {
            mRequireBusyCheck = false;
        }
        return false;
    }

    public override TransitionState transitState
    {
        get { return mTransitState; }
        set
        {
            base.transitState = value;
            mRequireBusyCheck = true;
        }
    }

    public override void OnPresentationActivated()
    {
        mIsActivePreso = true;
        // The word's clue shown on the fridge is its active clue, so paging to another one keeps it;
        // the prompt has no owner and is the selected word's when paged to.
        PhraseWord word = this is PromptPresentation ? PhraseWord.SelectedWord : OwnerWord;
        if (word != null && SetToActiveHint)
        {
            word.Hints.ActivateHintResult(this);
        }
        base.OnPresentationActivated();
        new MessageHintPresentationActivated(this);
    }

    public override void OnPresentationDeactivated()
    {
        mIsActivePreso = false;
        base.OnPresentationDeactivated();
    }

    /// <summary>
    /// Waits until the presentation has finished moving, then switches its object off unless it
    /// has been made the active presentation again meanwhile.
    /// </summary>
    public IEnumerator InactivityDeactivate()
    {
        yield return null;
        while (isBusy || mTransitState != TransitionState.IDLE)
        {
            yield return null;
        }
        if (!mIsActivePreso)
        {
            gameObject.SetActive(false);
        }
    }

    protected virtual void Update()
    {
        if (mBusyTime > 0f)
        {
            mBusyTime = Mathf.Max(mBusyTime - Time.deltaTime, 0f);
        }

        if (mTransitState != TransitionState.IDLE && !isBusy)
        {
            TransitionState ended = mTransitState;
            mTransitState = TransitionState.IDLE;
            OnTransitionEnded(ended);
        }
    }
}
