/*
 * Concrete bordered item for one word magnet: a tap, or a completed hold, runs the OnMagnetTap
 * callback instead of picking a PhraseWord, and when double taps are required the first tap only
 * marks the item and broadcasts MessageFreezerItemPicked. Sink transition events are passed on to
 * an optional SinkRelistener after the base handling. The static factories build word magnets
 * through MagnetMaker and wrap each one in an instance of the freezer's bordered text prefab.
 */
using UnityEngine;

public class FreezerBorderedTextMagnet : FreezerBorderedItem
{
    /// <summary>
    /// When set, a tap that runs the callback also plays the tap bounce.
    /// </summary>
    public bool ApplyTapBounce = true;
    /// <summary>
    /// These two are copied into the base instruction positions by CalculateInstructionPositions,
    /// which the base Awake calls.
    /// </summary>
    public Vector3 InstructionStartPos;
    public Vector3 InstructionEndPos;
    /// <summary>
    /// Invoked with OnMagnetTapParams when a tap takes effect; it may be null.
    /// </summary>
    public FreezerPlainMagnet.OnPlainMagnetTap OnMagnetTap;
    public object OnMagnetTapParams;
    /// <summary>
    /// Receives each sink transition call after this item's own handling; it may be null.
    /// </summary>
    public Sinkable SinkRelistener;

    /// <summary>
    /// -3.4028234663852886e+38 indicates unspecified.
    /// </summary>
    public float OverrideSpacing = float.MinValue;
    #region Coroutines, Unity Events
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override float ItemSpacing
    {
        get
        {
            // float.MinValue marks the value as unset; any other value, zero included, replaces
            // the configured spacing.
            if (OverrideSpacing != float.MinValue)
            { return OverrideSpacing; }
            return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.MagnetSpacingSh);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    public override void OnTransitionInBegin(SinkAnimation sink)
    {
        base.OnTransitionInBegin(sink);
        if (SinkRelistener != null) SinkRelistener.OnTransitionInBegin(sink);
    }

    /// <summary>
    /// Called at end of transition-in.
    /// </summary>
    public override void OnTransitionInComplete(SinkAnimation sink)
    {
        base.OnTransitionInComplete(sink);
        if (SinkRelistener != null) SinkRelistener.OnTransitionInComplete(sink);
    }

    /// <summary>
    /// Call before transitioning out.
    /// </summary>
    public override void OnTransitionOutBegin(SinkAnimation sink)
    {
        base.OnTransitionOutBegin(sink);

        if (SinkRelistener != null) SinkRelistener.OnTransitionOutBegin(sink);
    }

    public override void OnTransitionOutComplete(SinkAnimation sink)
    {
        base.OnTransitionOutComplete(sink);

        if (SinkRelistener != null) SinkRelistener.OnTransitionOutComplete(sink);
    }

    public void DoFlareAcquire()
    {
        AcquireFlare();
    }
    #endregion // Coroutines, Unity Events

    #region FingerHoldable

    public override bool BeginHold(FingerHoldNotifier notifier)
    {
        base.BeginHold(notifier);
        return true;
    }

    public override void EndHold(FingerHoldNotifier notifier, bool fingerDown)
    {
        base.EndHold(notifier, fingerDown);
    }

    public void BounceWord()
    {
        Vector3 magScale = Magnet.transform.localScale;
        iTween.PunchScale(Magnet.transform.gameObject,
          iTween.Hash("amount", magScale * 0.125f,
            "time", MagnetMaker.FridgeHint.FridgeHintBounceTime));
    }

    public override bool Tap(FingerHoldNotifier notifier)
    {
        // A first tap needs permission, while a tap on an item that is already tapped runs the
        // callback regardless. Without RequireDoubleTap, the first permitted tap runs the callback
        // at once.
        if (!mInstructionsTapped && !TapPermitted)
        {
            return false;   // Can't tap.
        }
        // Really, a tap and hold ought to apply a bonus to the score, kinda like
        // what you get for tapping on the words.
        if (mInstructionsTapped || !RequireDoubleTap)
        {
            // Put on the fridge!
            if (OnMagnetTap != null)
            {
                OnMagnetTap(OnMagnetTapParams);
            }
            if (ApplyTapBounce) TapResponse.ApplyTapResponse(gameObject);  // Bounce.
            ClearInstructions();

            return true;
        }

        // Reached only when a double tap is required and the item is not yet tapped, so this first
        // tap marks the item and tells the others.
        mInstructionsTapped = !mInstructionsTapped && TapPermitted;

        // Other items need to clear their instructions (makes it easier to "pick" something).
        if (mInstructionsTapped || !RequireDoubleTap)
        {
            new MessageFreezerItemPicked(this); // Notify others.
        }
        return true;
    }
    #endregion // FingerHoldable

    /// <summary>
    /// Get the transform that contains the size of the border, and the border itself
    /// effectively.
    /// </summary>
    public override Transform GetOutlineObjectTransform()
    {
        return Tx;
    }

    public override Vector2 GetOutlineSize()
    {
        return new Vector2(Magnet.magnetSize.x, Magnet.magnetSize.z);
    }

    public override void CalculateInstructionPositions()
    {
        mInstructionsStartPos = InstructionStartPos;
        mInstructionsEndPos = InstructionEndPos;
    }

    protected override void SetupCollider()
    {
        // Put a collider on their.
        if (Magnet == null) return;
        mCollider = collider as BoxCollider;
        if (mCollider == null) return;
        {
            float mw = Magnet.magnetWidth;
            float md = Magnet.magnetDepth;
            float mh = Magnet.magnetHeight;
            float spacing = ItemSpacing;
            // The third axis is the height plus the item spacing: a height of 1.0 and a spacing of
            // 0.2 give 1.2.
            mCollider.size = new Vector3(mw, md, mh + spacing);
        }

    }

    // Called when the outline is complete, and the word's hold time is done.
    public override void OnBorderFilled()
    {
        // With no holder there is no one to report to, so only the border is switched off.
        if (mHoldNotifier == null)
        {
            DeactivateBorder();

        }
        else
        {
            // Forcing the tapped flag makes Tap(null) take the callback branch; if taps are not
            // permitted, the flag stays false and Tap returns false without calling back.
            if (RequireDoubleTap && !mInstructionsTapped) mInstructionsTapped = TapPermitted;
            Tap(null);
            mBorderFilled = true;
            // Unlike the base class, the holder receives this item rather than a PhraseWord.
            mHoldNotifier.OnHoldComplete(this);
            TapResponse.ApplyTapResponse(gameObject);
            ClearInstructions();
            ClearFlare();
            DeactivateBorder();
        }
    }
    #region Magnet / text gets and sets

    /// <summary>
    /// Reads null, and ignores writes, when the controller has no text contents.
    /// </summary>
    public string text { get { MagnetTextContents mtc = MagController.textContents;
                  return ((mtc != null) ? mtc.text : null); } set {
                      MagnetTextContents mtc = MagController.textContents;
                      if (mtc != null) mtc.text = value;
        } }

    public ColorPermanence Permanence { get { return Magnet.Permanence; }
        set { Magnet.Permanence = value; } }

    #endregion // Magnet / text gets and sets

    // ============================================================
    // Statics

    public static FreezerBorderedTextMagnet CreateInstance(string word, ColoredMagnet cm,
      Transform textPrefab)
    {
        return CreateInstances(new string[] { word }, cm, textPrefab, null)[0];
    }
    /// <summary>
    /// Create an array of new FreezerBorderedTextMagnets.
    /// </summary>
    /// <param name="words"></param>
    /// <param name="cm">Magnet that provides color. Should be null to pick from defaults list.</param>
    /// <param name="textPrefab">Prefab to use to make the text. Should be either
    /// FreezerSansBoldBlack or FreezerSansBoldWhite.</param>
    public static FreezerBorderedTextMagnet[] CreateInstances(string[] words, ColoredMagnet cm,
      Transform textPrefab, Transform parentTx = null)
    {
        FreezerBorderedTextMagnet[] ret = new FreezerBorderedTextMagnet[words.Length];
        MagnetCreationParams[] cp = new MagnetCreationParams[words.Length];
        int wlen = words.Length;
        for (int i = 0; i < wlen; ++i)
        {
            // Without a shared color, colors cycle through the freezer list: with 3 colors, 5
            // words get entries 0, 1, 2, 0 and 1.
            ColoredMagnet c = cm;
            if (c == null)
            {
                int pick = i % MagnetMaker.Freezer.Colors.Length;
                c = MagnetMaker.Freezer.Colors[pick];
            }

            cp[i] = new MagnetCreationParams(c, MagnetMaker.Freezer.MagnetTextScale,
              TextAnchor.LowerRight, textPrefab);
        }
        MagnetController[] mcs = MagnetMaker.Make(words, cp);
        for (int i = 0; i < wlen; ++i)
        {
            // The collider of the generated magnet is destroyed before the magnet goes under the
            // wrapper.
            Destroy(mcs[i].collider);
            FreezerBorderedTextMagnet z = Instantiate(MagnetMaker
              .Freezer.BorderedTextPrefab) as FreezerBorderedTextMagnet;

            mcs[i].transform.parent = z.transform;
            // A null parentTx, which CreateInstance passes, leaves the wrapper at the scene root.
            z.transform.parent = parentTx;
            z.Magnet = mcs[i].Geometry as ColoredMagnet;
            // Bounds are taken from the magnet size and flagged as initialized.
            z.mBounds.size = z.Magnet.magnetSize;
            z.mBoundsInitialized = true;
            // After this swap, the controller's Geometry is the wrapper, while the wrapper's
            // Magnet keeps the original colored magnet.
            mcs[i].Geometry = z;
            ret[i] = z;
        }

        return ret;
    }
}
