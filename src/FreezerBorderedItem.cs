/*
 * Base behaviour for freezer items that a finger can tap or hold. A first tap marks the item as
 * tapped and broadcasts MessageFreezerItemPicked, so other registered items drop their own tapped
 * state; a second tap picks the word through the holder's notifier. A hold instead starts a timer
 * in Update that lights the outline border and speeds up the flare until the outline time is
 * reached, and then OnBorderFilled picks the word. Instructions are a prefab instance that iTween
 * slides between two local positions while the item is tapped or held; it is destroyed once
 * withdrawn. Subclasses supply the outline transform, its size and the instruction positions.
 */
using UnityEngine;
using System.Collections;

public abstract class FreezerBorderedItem : FreezerInterfaceItem,
  MagnetBorderListener
{
    protected bool mTapPermitted = true;
    /// <summary>
    /// Set only between BeginHold and EndHold; Update uses its presence to decide whether the
    /// border should be lit.
    /// </summary>
    protected FingerHoldNotifier mHoldNotifier;
    protected Transform mInstructions;
    protected MagnetOutlineBorder mBorder;
    protected bool mBorderSetup;
    /// <summary>
    /// Set once a hold completes; while true, Update no longer switches off an active border after
    /// the finger lifts.
    /// </summary>
    protected bool mBorderFilled = false;
    public Transform InstructionsPrefab;
    protected Vector3 mInstructionsStartPos;
    protected Vector3 mInstructionsEndPos;
    /// <summary>
    /// True after a first tap, until another item is picked, tap permission is revoked or the
    /// instructions are cleared; it also counts as showing instructions.
    /// </summary>
    protected bool mInstructionsTapped;
    protected bool mInstructionsShowing;
    /// <summary>
    /// True while the instructions move toward, or rest at, the end position; Update compares it
    /// with showInstructions to choose between presenting and withdrawing.
    /// </summary>
    protected bool mInstructionsPresented;
    protected bool mShowBorder = false;
    protected FlareOrbit mFlare;
    public bool ContinueAttract;
    /// <summary>
    /// Seconds the current hold has lasted; it grows only while mShowBorder is set and is reset by
    /// BeginHold, EndHold and DeactivateBorder.
    /// </summary>
    protected float mHoldTime = 0.0f;
    /// <summary>
    /// Lets ActivateBorder cancel a pending PrvDelayedDeactivateBorder.
    /// </summary>
    protected bool mDoDeactivate = false;
    /// <summary>
    /// Keeps RunAttractLoop from being started twice; the loop is started and stopped by name.
    /// </summary>
    protected bool mAttracting = false;
    private float mAttractTime;
    private float mAttractSize;

    public static float DEFAULT_INSTRUCTIONS_TIME = 0.15f;
    public float InstructionsShowTime = 0.2f;
    public float InstructionsWithdrawTime = 0.15f;
    /// <summary>
    /// True while an iTween move of the instructions runs, so a new move stops the old one first.
    /// </summary>
    private bool mInstructionsInTransit;
    protected iTween.EaseType MoveEase = iTween.EaseType.linear;

    public bool TapPermitted
    {
        get { return mTapPermitted; }
        set
        {
            // Revoking tap permission also drops a pending first tap.
            if (!value) mInstructionsTapped = false;
            mTapPermitted = value;
        }
    }

    /// <summary>
    /// Resets all hold, border and instruction state, so a re-enabled item starts untapped with no
    /// leftover instructions instance.
    /// </summary>
    protected virtual void OnEnable()
    {
        ForceClearInstructions();
        if (mBorder)
        {
            mBorder.Clear();
        }
        mHoldTime = 0.0f;
        mShowBorder = false;
        mBorderFilled = false;
        mAttracting = false;
    }

    protected virtual void OnDisable()
    {
        ForceClearInstructions();
    }

    public virtual bool RequireDoubleTap
    {
        get { return FridgeFreezerInput.RequireDoubleTap; }
    }

    public MagnetOutlineBorder Border { get { return mBorder; } }

    // Clear the magnetOutlineBorder, so it can be used to create a new one.
    public void ClearBorder()
    {
        if (mBorder != null)
        {
            mBorder.Clear();
        }
    }

    public override void OnTransitionOutBegin(SinkAnimation sink)
    {
        // DelayedDeactivateBorder switches the outline off after 0.2 s and also resets the hold
        // timer; the instructions are cleared first, so Update does not present them again while
        // they slide back.
        if (mBorder && mBorder.OutlineActive)
        {
            StartCoroutine(DelayedDeactivateBorder(0.2f));
        }
        if (mInstructions != null)
        {
            ClearInstructions();
            WithdrawInstructions();
        }
        ClearFlare();
    }


    #region Flare and attract
    public bool HasFlare { get { return mFlare != null; } }

    public FlareOrbit GetFlare() { return mFlare; }

    /// <summary>
    /// Takes the next flare from the shared pool only when none is held, and starts the attract
    /// loop at most once.
    /// </summary>
    public virtual void AcquireFlare()
    {
        if (mFlare == null)
        {
            mFlare = PlayAreaConstants.Flares.NextFlare;
            mFlare.BeginOrbit(mController);
        }
        if (!mAttracting)
        {
            mAttracting = true;
            StartCoroutine("RunAttractLoop");
        }
    }

    public virtual void ClearFlare()
    {
        if (mFlare)
        {
            mFlare.EndOrbit();
            mFlare = null;
        }
        ContinueAttract = false;
        StopAttractLoop();
    }

    /// <summary>
    /// StopCoroutine by name only affects coroutines started by name, which is how both are started
    /// here; resetting the scale undoes a bounce that was cut off midway.
    /// </summary>
    protected void StopAttractLoop()
    {
        if (mAttracting)
        {
            mAttracting = false;
            StopCoroutine("RunAttractLoop");
            StopCoroutine("DoAttractBounce");
            Tx.localScale = Vector3.one;
        }
    }

    public virtual void BounceMagnet()
    {
        Vector3 magScale = Magnet.transform.localScale;
        iTween.PunchScale(Magnet.transform.gameObject,
          iTween.Hash("amount", magScale * BounceScale,
            "time", MagnetMaker.FridgeHint.FridgeHintBounceTime));

    }

    public virtual float BounceScale
    {
        get { return 0.125f; }
    }

    /// <summary>
    /// Unlike PrvDelayedDeactivateBorder this cannot be cancelled, and it also resets the hold
    /// timer through DeactivateBorder.
    /// </summary>
    protected IEnumerator DelayedDeactivateBorder(float delay)
    {
        yield return new WaitForSeconds(delay);
        DeactivateBorder();
    }

    /// <summary>
    /// The first wait is at least 0.5 s: a delay of 0.2 gives 0.5 s and a delay of 0.4 gives 0.8 s.
    /// Bounces then repeat, separated by the delay, while the item stays tapped or ContinueAttract
    /// is set.
    /// </summary>
    protected IEnumerator RunAttractLoop()
    {
        float delay = MagnetMaker.FridgeHint.InstructionBounceDelay;
        mAttractTime = MagnetMaker.FridgeHint.FridgeInstructionBounceTime;
        mAttractSize = MagnetMaker.Freezer.AttractBounceSize;
        yield return new WaitForSeconds(Mathf.Max(0.5f, delay * 2.0f));
        while (IsTapped() || ContinueAttract)
        {
            yield return StartCoroutine("DoAttractBounce");
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Scales up to the attract size and back down again.
    /// </summary>
    protected virtual IEnumerator DoAttractBounce()
    {
        float t = 0.0f;
        Transform tx = transform;
        Vector3 scale = Vector3.one;
        while (t <= mAttractTime)
        {
            t += Time.deltaTime;
            float s = t / mAttractTime;   // 0 to 1.
            if (s >= 1.0f) break;
            // Mirrored into a triangle: with mAttractTime 0.4, t 0.1 gives s 0.25 and then 0.5,
            // and t 0.3 gives s 0.75 and then 0.5; the loop exits before s reaches 1, and the
            // scale is set back to one afterwards.
            if (s < 0.5f) s *= 2;
            else s = 1 - (s - 0.5f) * 2.0f;
            // s goes from 0 to 1 and back again.
            float a = MathUtils.EaseInOutQuad(s, 1f, mAttractSize);
            tx.localScale = scale * a;
            yield return new WaitForEndOfFrame();
        }
        tx.localScale = scale;
    }
    #endregion Flare and attract

    #region Instructions and hints

    /// <summary>
    /// Show or Hide the instructions.
    /// </summary>
    public bool showInstructions
    {
        // A tapped item counts as showing, so a first tap alone brings the instructions in.
        get { return mInstructionsShowing || mInstructionsTapped; }
        set { mInstructionsShowing = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        // Instruction positions are ready before any Update can create or move the instructions.
        CalculateInstructionPositions();
    }

    protected override void Start()
    {
        base.Start();
        // SetupOutlineBorder sets mBorderSetup, so when it has already run, SetupBorder is
        // skipped.
        if (!mBorderSetup)
        {
            SetupBorder();
        }
    }

    /// <summary>
    /// Reuses an outline border found among the children, or creates one under the outline
    /// transform sized from GetOutlineSize; either way, outlining takes the freezer list's
    /// TimeToOutline and clearing takes half of that.
    /// </summary>
    protected void SetupOutlineBorder()
    {
        mBorder = GetComponentInChildren<MagnetOutlineBorder>();
        if (mBorder == null)
        {
            mBorder = MagnetOutlineBorder.Factory(GetOutlineObjectTransform(), true);
            mBorder.transform.localPosition = Vector3.zero;
            Vector2 size = GetOutlineSize();
            mBorder.OverrideWidth = size.x;
            mBorder.OverrideHeight = size.y;
            mBorder.AnimateOnComplete = false;
        }
        mBorder.TimeToOutline = MagnetMaker.Freezer._List.TimeToOutline;
        mBorder.TimeToClear = mBorder.TimeToOutline * 0.5f;
        mBorder.Listener = this;
        mBorderSetup = true;
        Messenger.Register(typeof(MessageFreezerItemPicked), gameObject);
        // A border found with its lead active is cleared before use.
        if (mBorder != null && mBorder.LeadActive) mBorder.Clear();
    }

    /// <summary>
    /// Get the transform that contains the size of the border, and the border itself
    /// effectively.
    /// </summary>
    public abstract Transform GetOutlineObjectTransform();

    public abstract Vector2 GetOutlineSize();

    protected virtual void Update()
    {
        if (mShowBorder) mHoldTime += Time.deltaTime;
        // Because && binds tighter than ||, PresentInstructions runs on every frame while
        // mHoldTime is positive, not only once; each call restarts the move with a time scaled to
        // the distance that remains.
        if (showInstructions && !mInstructionsPresented
          || mHoldTime > 0)
        {
            PresentInstructions();
        }
        else if (mInstructionsPresented && !showInstructions
          && mHoldTime <= 0)
        {
            WithdrawInstructions();
        }

        // While held, the border is lit; once the finger lifts, a border that is not filled is
        // switched off at once.
        if (mHoldNotifier != null && mShowBorder)
        {
            if (!BorderActive())
            {
                ActivateBorder();
            }
        }
        else if (mHoldNotifier == null && BorderActive() && !mBorderFilled)
        {
            DeactivateBorder();
        }
        if (mShowBorder)
        {
            MagnetPuzzleController pc = MagnetMaker.Freezer._List;
            float tto = pc.TimeToOutline;
            if (mHoldTime >= tto)
            {
                OnBorderFilled();
            }
            else if (mFlare)
            {
                // Example with TimeToOutline 1.0 and a hold of 0.5 s: f is 0.5, the brightness
                // multiplier is 1.5 and the orbit speed multiplier is 3.5.
                float f = mHoldTime / tto;
                mFlare.BrightnessMultiplier = Mathf.Lerp(1, 2, f);
                mFlare.OrbitSpeedMultiplier = Mathf.Lerp(1, 6, f);
            }
        }
    }

    /// <summary>
    /// Immediate variant of ClearInstructions: it also resets the transit and presented state and
    /// destroys the instance without animating it back.
    /// </summary>
    public void ForceClearInstructions()
    {
        ClearFlare();
        mInstructionsTapped = false;
        mInstructionsShowing = false;
        mInstructionsInTransit = false;
        mInstructionsPresented = false;
        mShowBorder = false;
        KillInstructions();
    }

    /// <summary>
    /// Only removes the reasons to show; once no hold is running, Update withdraws the instance on
    /// a later frame.
    /// </summary>
    public void ClearInstructions()
    {
        ClearFlare();
        mInstructionsTapped = false;
        mInstructionsShowing = false;
        mShowBorder = false;
    }

    protected void PresentInstructions()
    {
        AcquireFlare();

        mInstructionsPresented = true;
        // The flare and the presented flag apply even when instructions are globally off; only the
        // moving instance depends on that setting.
        if (PlayAreaConstants.ShowInstructions)
        {

            if (mInstructionsInTransit && mInstructions != null)
            {
                iTween.Stop(mInstructions.gameObject);
            }
            mInstructionsInTransit = true;
            if (mInstructions == null)
            {
                MakeInstructions();
            }
            float time;
            {
                // Make time proportional to current distance.
                float dist = (mInstructionsEndPos - mInstructionsStartPos).magnitude;
                // Duration scales with the distance still to travel: with a full span of 2 and 1
                // left, the ratio 0.5 gives Lerp(0.02, 0.2, 0.5) = 0.11 s for an
                // InstructionsShowTime of 0.2, and the floor is a tenth of the full time.
                time = (mInstructionsEndPos - mInstructions.localPosition).magnitude / dist;
                time = Mathf.Min(time, 1.0f);
                time = Mathf.Lerp(0.1f * InstructionsShowTime,
                  InstructionsShowTime, time);
            }
            mInstructionsPresented = true;
            iTween.MoveTo(mInstructions.gameObject,
              iTween.Hash("position", mInstructionsEndPos,
                "time", time,
                "easetype", MoveEase,
                "oncomplete", "OnInstructionPresentComplete", "oncompletetarget", gameObject,
                "islocal", true));
        }
    }

    public void WithdrawInstructions()
    {
        ClearFlare();

        // The presented flag is cleared before the early return, so a withdraw with nothing to
        // move still resets the state.
        bool wasPresented = mInstructionsPresented;
        mInstructionsPresented = false;
        if (PlayAreaConstants.ShowInstructions)
        {
            if (mInstructions == null || !wasPresented) return;
            if (mInstructionsInTransit)
            {
                iTween.Stop(mInstructions.gameObject);
            }
            mInstructionsInTransit = true;
            Asserts.Assert(mInstructions != null);
            float time;
            {
                // Make time proportional to current distance.
                float dist = (mInstructionsEndPos - mInstructionsStartPos).magnitude;
                // Same scaling as in PresentInstructions, measured from the start position and
                // applied to InstructionsWithdrawTime.
                time = (mInstructions.localPosition - mInstructionsStartPos).magnitude / dist;
                time = Mathf.Min(time, 1.0f);
                time = Mathf.Lerp(0.1f * InstructionsWithdrawTime,
                  InstructionsWithdrawTime, time);
            }
            mInstructionsPresented = false;
            iTween.MoveTo(mInstructions.gameObject,
              iTween.Hash("position", mInstructionsStartPos,
                "time", time,
                "easetype", MoveEase,
                "oncomplete", "OnInstructionWithdrawlComplete", "oncompletetarget", gameObject,
                "islocal", true));
        }
    }

    private void OnInstructionPresentComplete()
    {
        mInstructionsInTransit = false;
    }

    /// <summary>
    /// The instance is destroyed only after it has slid back, and the next present creates a new
    /// one.
    /// </summary>
    private void OnInstructionWithdrawlComplete()
    {
        mInstructionsInTransit = false;
        Asserts.Assert(mInstructions != null);
        KillInstructions();
    }

    private void MakeInstructions()
    {
        // The instance is placed at the start position under the outline transform;
        // PresentInstructions moves it to the end position.
        mInstructions = Instantiate(InstructionsPrefab) as Transform;
        mInstructions.parent = GetOutlineObjectTransform();  // Underneath the OutlineBorder.
        mInstructions.localPosition = mInstructionsStartPos;
        mInstructions.localRotation = Quaternion.identity;
    }

    private void KillInstructions()
    {
        if (mInstructions != null)
        {
            Destroy(mInstructions.gameObject);
            mInstructions = null;
        }
    }

    private void _FreezerItemPicked(MessageFreezerItemPicked item)
    {
        // A message about this item itself is ignored, so its own broadcast does not undo its own
        // tap.
        if (!ReferenceEquals(item.Picked, this))
        {
            mInstructionsTapped = false; // Clear it if really we aren't tapped.
        }
    }

    public abstract void CalculateInstructionPositions();
    #endregion Instructions and hints

    #region Border / outline handling
    // Put a border around the magnet with the text.
    protected virtual void SetupBorder()
    {
        Messenger.Register(typeof(MessageFreezerItemPicked), gameObject);
    }

    // Called when the outline is complete, and the word's hold time is done.
    public virtual void OnBorderFilled()
    {
        TextMesh tm = GetComponentInChildren<TextMesh>();
        if (tm != null)
        {
            // Pick them word.
            PhraseWord pw = new PhraseWord();
            pw.Text = tm.text;
            Asserts.Assert(mHoldNotifier != null);
            mHoldNotifier.OnHoldComplete(pw);
            ClearInstructions();
            ClearFlare();
            DeactivateBorder();
        }
        mBorderFilled = true;
    }

    public void OnBorderCleared()
    {
    }

    public void ActivateBorder()
    {
        if (mBorder)
        {
            // Clearing mDoDeactivate cancels a deactivation that DelayedDeactivateBorder has
            // scheduled.
            mDoDeactivate = false;
            mBorder.OutlineActive = true;
        }
    }

    public void DeactivateBorder()
    {
        if (mBorder)
        {
            mBorder.OutlineActive = false;
            mShowBorder = false;
            mHoldTime = 0.0f;
            if (mFlare) mFlare.ResetMultipliers();
        }
    }

    public bool BorderActive()
    {
        return mBorder != null && mBorder.OutlineActive;
    }

    /// <summary>
    /// Cancellable 0.25 s deactivation: if ActivateBorder runs during the wait, the outline stays
    /// on. Unlike DeactivateBorder, it leaves the hold timer untouched.
    /// </summary>
    public void DelayedDeactivateBorder()
    {
        if (mBorder && mBorder.OutlineActive)
        {
            StartCoroutine(PrvDelayedDeactivateBorder(0.25f));
        }
    }

    private IEnumerator PrvDelayedDeactivateBorder(float delay)
    {
        mDoDeactivate = true;
        yield return new WaitForSeconds(delay);
        if (mDoDeactivate)
        {
            mBorder.OutlineActive = false;
        }
    }
    #endregion Border / outline handling

    #region FingerHoldable
    /// <summary>
    /// Always accepts the hold; Update then counts mHoldTime from zero and lights the border.
    /// </summary>
    public override bool BeginHold(FingerHoldNotifier notifier)
    {
        mHoldNotifier = notifier;
        mShowBorder = true;
        mHoldTime = 0.0f;
        return true;
    }

    /// <summary>
    /// Ends the hold whether or not the finger is still down and drops the timer and the flare
    /// boost; Update then switches off a border that is not filled.
    /// </summary>
    public override void EndHold(FingerHoldNotifier notifier, bool fingerDown)
    {
        mHoldNotifier = null;
        mShowBorder = false;

        mHoldTime = 0.0f;
        if (mFlare) mFlare.ResetMultipliers();
    }

    public override bool Tap(FingerHoldNotifier notifier)
    {
        // A first tap needs permission, but a second tap on an item that is already tapped is
        // honoured regardless.
        if (!mInstructionsTapped && !TapPermitted)
        {
            return false;   // Can't tap.
        }
        // Really, a tap and hold ought to apply a bonus to the score, kinda like
        // what you get for tapping on the words.
        if (mInstructionsTapped)
        {
            // Don't break the tap and hold chain.
            TextMesh tm = GetComponentInChildren<TextMesh>();
            // Without a TextMesh, the second tap falls through, and the toggle below untaps the
            // item.
            if (tm != null)
            {
                // Pick them word.
                PhraseWord pw = new PhraseWord();
                pw.Text = tm.text;
                Asserts.Assert(notifier != null);
                notifier.OnHoldComplete(pw);
                ClearInstructions();
                return true;
            }

        }

        // An untapped, permitted item becomes tapped; any other case leaves it untapped.
        mInstructionsTapped = !mInstructionsTapped && TapPermitted;

        // Other items need to clear their instructions (makes it easier to "pick" something).
        if (mInstructionsTapped)
        {
            new MessageFreezerItemPicked(this); // Notify others.
        }

        return true;
    }

    public override bool IsTapped()
    {
        return mInstructionsTapped;
    }

    #endregion FingerHoldable
}
