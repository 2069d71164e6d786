/*
 * A freezer list item that wraps a coloured word magnet and ties it to an EligibleWord entry.
 * Assigning that entry grays culled and wrong-guessed words and removes their input, makes other
 * words tappable, and shows an X or check mark for guesses. Taps and holds report completion to
 * the parent list's notifier only when the word is guessable and guesses are allowed, with a
 * double-tap instruction step when required. Solved and wrong-answer animations run as coroutines
 * guarded by a busy flag, which also sets RequireEwBusyCheck on the parent list. CreateInstances
 * builds the magnets through MagnetMaker and reparents each one under a new instance of this
 * prefab.
 */
using UnityEngine;
using System.Collections;

public class FreezerEligibleWord : FreezerBorderedItem 
{
    public Vector3 InstructionStartPos;
    public Vector3 InstructionEndPos;

    /// <summary>
    /// AllowTap gates Tap only; BeginHold does not check it.
    /// </summary>
    public bool AllowTap = true;

    protected bool mBusy = false;

    public bool isBusy { get { return mBusy; } }

    /// <summary>
    /// If this is set before Magnet exists, the colour and mark update is skipped, so
    /// UpdateMagnetColorPermanence must be called once Magnet is assigned.
    /// </summary>
    private EligibleWordList.EligibleWord mAssociatedWord = null;

    public EligibleWordList.EligibleWord AssociatedWord
    {
        get { return mAssociatedWord; }
        set
        {
            mAssociatedWord = value;
            if (null == Magnet) return;

            UpdateMagnetColorPermanence();
        }
    }

    public void UpdateMagnetColorPermanence()
    {
        // With no word, permanence and interactivity are left as they are, but the guess mark is
        // still updated.
        if (null != mAssociatedWord)
        {
            switch (mAssociatedWord.State)
            {
                case EligibleWordList.PlayState.CULLED:
                case EligibleWordList.PlayState.GUESSED_WRONG:
                    Magnet.Permanence = ColorPermanence.GRAY;
                    FridgeFreezerInput.RemoveInteractivity(this);
                    break;
                default:
                    Magnet.Permanence = ColorPermanence.MUTABLE;
                    FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
                    break;
            }
        }
        UpdateGuessMadeMark();
    }

    public void UpdateGuessMadeMark()
    {
        // With no word, any existing mark is destroyed and nothing new is made.
        if (null == mAssociatedWord && GuessMadeMark)
        {
            Destroy(GuessMadeMark.gameObject);
            GuessMadeMark = null;
            return;
        }

        if (null != mAssociatedWord)
        {
            switch (mAssociatedWord.State)
            {
                case EligibleWordList.PlayState.GUESSED_WRONG:
                    CreateXMark();
                    return;

                case EligibleWordList.PlayState.GUESSED_RIGHT:
                    CreateCheckMark();
                    return;

                default:
                    DestroyGuessMark();
                    return;
            }
        }
    }

	// Use this for initialization
	protected override void Awake()
    {
        base.Awake();
	}

    protected override void Start()
    {
        base.Start();
        
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        return ;
    }

    public override float ItemSpacing
    {
        get { return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.MagnetSpacingSh); }
    }
    
	protected override void OnEnable ()
	{
		base.OnEnable ();
	}
	
    protected override void OnDisable()
    {
        base.OnDisable();
    }

	public override bool RequireDoubleTap {get { return FridgeFreezerInput.RequireEwDoubleTap; }}
    
    public override bool BeginHold(FingerHoldNotifier notifier)
    {
        // A hold starts only for a guessable word while guesses are allowed; false tells the
        // caller no hold began.
        if(AssociatedWord.isGuessable && HeartManager.GuessAllowed)
        {
            base.BeginHold(notifier);
            return true;
        }

		return false;
    }
    
	public override void EndHold(FingerHoldNotifier notifier, bool fingerDown)
	{
		base.EndHold(notifier,fingerDown);
	}

	public override void ReceiveTap(int fingerIndex, Vector2 fingerPos)
	{
		// A tap is acted on only when the input system reports this item as the override, and
		// ParentList is used as the notifier.
		if (FridgeFreezerInput.IsOverride(this))
		{
			Tap(ParentList);
		}
	}

	public override bool Tap(FingerHoldNotifier notifier)
	{
		if (AssociatedWord.isGuessable && AllowTap && HeartManager.GuessAllowed)
		{
            // Completion happens at once when the instructions were already tapped or no double
            // tap is required; otherwise the tap goes to base.Tap.
            if(mInstructionsTapped || !RequireDoubleTap)
            {
                if (ScrollTapAllowed && transitState != TransitionState.TRANSIT_OUT) 
                {
                    MagnetTextContents magCont = MagController.textContents;
                    if (null != magCont)
                    {
                        mBorderFilled = true;
                        if (null == notifier)
                        {
                            Debug.LogWarning("No notifier");
                        }
                        else
                        {
                            notifier.OnHoldComplete(this);
                        }
					Tx.localScale = Vector3.one;	// back to normal scale.
                        ClearInstructions();
                    }
                }
            }
            else
            {
                base.Tap(notifier);
            }

			// Tap returns false in every case, even after the notifier has been told the hold
			// completed.
			return false;
		}
		else
		{
			return false;
		}
	}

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
		if (null == Magnet) return;

        // Without a BoxCollider, the collider is left untouched.
        mCollider = collider as BoxCollider;
        if (null == mCollider) return;

		float width = Magnet.magnetWidth;
		float depth = Magnet.magnetDepth;
		float height = Magnet.magnetHeight;

        float trueSpacing = ItemSpacing;

        // The collider covers the magnet and extends its last axis by one item spacing, so a
        // magnet 1.0 high with spacing 0.2 gets 1.2.
        mCollider.size = new Vector3(width, depth, height + trueSpacing);
		
	}

	public override void OnBorderFilled()
	{
        // Without a hold notifier there is nobody to report to, so the border is only deactivated.
        if (null == mHoldNotifier)
        {
            DeactivateBorder();
            return;
        }

        MagnetTextContents magCont = MagController.textContents;

        if(null != magCont)
        {
            mBorderFilled = true;

            mHoldNotifier.OnHoldComplete(this);
            TapResponse.ApplyTapResponse(gameObject);
            ClearInstructions();
            ClearFlare();
            DeactivateBorder();
        }
	}

    private void MarkBusy()
    {
        mBusy = true;
        // The parent must be a FreezerEligibleWordList; otherwise an error is logged, but mBusy
        // stays set.
        FreezerEligibleWordList phraseList = ParentList as FreezerEligibleWordList;
        if (null == phraseList)
        {
            Debug.LogError("No parent list");
            return;
        }

        phraseList.RequireEwBusyCheck = true;
    }

    public void WordSolvedAnimation()
    {
        // While busy, a second animation request is ignored rather than overlapping the running
        // one.
        if (isBusy)
        {
            Debug.LogWarning("Already busy");
            return;
        }

        MarkBusy();
        StartCoroutine(DoSolvedAnimation());
    }

    IEnumerator DoSolvedAnimation()
    {
        yield return new WaitForSeconds(MagnetMaker.Freezer.SolvedAnimationDelay);

        float bounceHeight = MagnetMaker.Freezer.WordSolvedBounceHeight;
		float t = 0f;

		Vector3 p = Tx.localPosition;

        // The bounce moves toward the camera, with x doubled before normalising so the motion
        // leans sideways more.
        Vector3 dir = PlayAreaConstants.instance.Cam.transform.localPosition - p;
        dir.x *= 2;
        dir.Normalize();

		while(t < MagnetMaker.Freezer.WordSolvedBounceTime)
		{
			t += Time.deltaTime;
			
            // timeRef rises 0→1 over the first half and falls back to 0, and the height follows
            // its square root; at a quarter of the time timeRef is 0.5, giving about 0.71 of
            // bounceHeight.
            float timeRef = Mathf.Min(t / MagnetMaker.Freezer.WordSolvedBounceTime, 1);
            timeRef *= 2;
            if (timeRef > 1)
            {
                timeRef = 2 - timeRef;
            }

            float h = bounceHeight * Mathf.Sqrt(timeRef);
            Tx.localPosition = p + dir * h;
			
            yield return new WaitForEndOfFrame();
		}

		// The last frame clamps timeRef to 0, so the word ends back at p before busy is cleared.
		mBusy = false;
    }

    public void WrongAnswerAnimation()
    {
        if (isBusy)
        {
            Debug.LogWarning("Already busy");
            return;
        }

        MarkBusy();
        StartCoroutine(DoWrongAnswerAnimation());
    }

    IEnumerator DoWrongAnswerAnimation()
    {
        yield return new WaitForSeconds(MagnetMaker.Freezer.WrongAnswerAnimationDelay);

        float r = MagnetMaker.Freezer.WrongAnswerTwistDegrees;
        float t = 0f;

        Vector3 p = Tx.localEulerAngles;

        while (t < MagnetMaker.Freezer.WrongAnswerTwistTime)
        {
            t += Time.deltaTime;
            float ts = Mathf.Min(t / MagnetMaker.Freezer.WrongAnswerTwistTime, 1);
            // One full sine cycle twists the word about y, with amplitude scaled 0.5→1→0.5; at a
            // quarter of the time theta is π/2, coeff is 0.75 and rot is −0.75r.
            float theta = ts * Mathf.PI * 2;

            float timeRef = Mathf.Min(t / MagnetMaker.Freezer.WrongAnswerTwistTime, 1);
            timeRef *= 2;
            if (timeRef > 1)
            {
                timeRef = 2 - timeRef;
            }
            float coeff = Mathf.Lerp(0.5f, 1, timeRef);
            float rot = Mathf.Sin(theta) * -r * coeff;
            
            Tx.localEulerAngles = p + new Vector3(0, rot, 0);
            
            yield return new WaitForEndOfFrame();
        }

        // At the end theta is 2π, so the sine is 0 and the angles return to p before busy is
        // cleared.
        mBusy = false;
    }

    public string text
	{
		get
		{
			MagnetTextContents magCont = MagController.textContents;
			// Returns null when the controller has no text contents; the setter quietly does
			// nothing in that case.
			return (null != magCont) ? magCont.text : null;
		}

		set
		{
			MagnetTextContents magCont = MagController.textContents;
			if (null != magCont)
			{
				magCont.text = value;
			}
		}
	}
	
	public ColorPermanence Permanence
	{
		get { return Magnet.Permanence; }
		set { Magnet.Permanence = value; }
	}
    
    static public FreezerEligibleWord CreateInstance(string word, ColoredMagnet cm, FreezerEligibleWordList parentList)
    {
        return CreateInstances(new string[] {word}, cm, parentList)[0];
    }

    static public FreezerEligibleWord[] CreateInstances(string[] words, ColoredMagnet cm, FreezerEligibleWordList parentList, Transform parentTx = null)
    {
        var instances = new FreezerEligibleWord[words.Length];

        var creationParms = new MagnetCreationParams[words.Length];
        var N = words.Length;

        for (var i = 0; i < N; ++i)
        {
            ColoredMagnet color = cm;
            // With no colour given, words cycle through the palette by index; with 3 colours, the
            // fifth word (i = 4) gets Colors[1].
            if (null == color)
            {
                var index = i % MagnetMaker.Freezer.Colors.Length;
                color = MagnetMaker.Freezer.Colors[index];
            }

            creationParms[i] = new MagnetCreationParams(
                color, MagnetMaker.Freezer.MagnetTextScale, TextAnchor.LowerRight,
                MagnetMaker.SansBlack, parentTx);
        }

        var magnetControllers = MagnetMaker.Make(words, creationParms);
        for (var i = 0; i < N; ++i)
        {
            // The magnet's own collider is removed; the wrapper's BoxCollider, sized in
            // SetupCollider, takes its place.
            Object.Destroy(magnetControllers[i].collider);
            
            var mine = Object.Instantiate(MagnetMaker.Freezer.EligibleWordPrefab) as FreezerEligibleWord;
            mine.ParentList = parentList;
            magnetControllers[i].transform.parent = mine.transform;
            // Magnet must be read from Geometry before Geometry is replaced by the wrapper below.
            mine.Magnet = magnetControllers[i].Geometry as ColoredMagnet;
            mine.mBounds.size = mine.Magnet.magnetSize;
            mine.mBoundsInitialized = true;
            magnetControllers[i].Geometry = mine;
            instances[i] = mine;
        }

        return instances;
    }
}
