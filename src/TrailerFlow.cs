/*
 * Scripts a short guided puzzle on a two-word phrase, stepped by the panel callbacks of a
 * TrailerInstruction. Panel 0 zooms to the words while flares orbit both words. Closing it
 * introduces the prompt with a flare. Closing panel 1 selects the first word and applies a
 * Twitter-search hint whose first text magnet gets a flare. Flare1 and Flare2 hold at most two
 * orbit effects, and ClearFlares ends them before most new highlights. Timers advance or close the
 * instruction after InstructionShowTime, and the next flow is the one named SecondFlow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TrailerFlow : GameFlow
{
	public override GameFlow GetNextGameFlow(GameFlowManager mgr)
	{
		return mgr.GetFlow("SecondFlow");
	}

	/// <summary>
	/// The two orbiting highlight effects currently in use; ClearFlares ends both and sets them to
	/// null.
	/// </summary>
	public FlareOrbit Flare1 = null;
	public FlareOrbit Flare2 = null;

	public float InstructionShowTime = 4.0f;

	public float SecondCluePreTime = 3.0f;

	/// <summary>
	/// Set in LaunchTutorial. Several coroutines call into it without a null check, so they rely on
	/// the tutorial having launched.
	/// </summary>
	private TrailerInstruction mInstruction = null;

    /// <summary>
    /// Guards IntroducePrompt so the prompt introduction runs once per flow; InitializeFlow resets
    /// it.
    /// </summary>
    private bool mPromptIntrod = false;

	public CameraZooms Zooms = null;


    public Texture2D CannedImage;

    public override bool PermitBeginFromLoad
    {
        get
        {
            return false;
        }
    }

    public override bool AddStoreButtonToLists
    {
        get
        {
            return false;
        }
    }

    public override bool AddPuzzleTitle
    {
        get
        {
            return false;
        }
    }

    private void CreateCannedResults()
    {
        GameObject imgObj = new GameObject();
        JsonBingImageSearch bingImageSearch = imgObj.AddComponent<JsonBingImageSearch>();
        bingImageSearch.SourceImage = new DownloadedImage();
        bingImageSearch.SourceImage.Title = "Come Together New Work | JANE SAMPLE";
        bingImageSearch.SourceImage.DisplayUrl = "http://images.example/come-together-new-work.jpg";
        bingImageSearch.SourceImage.Image =
            CannedImage;

        // One image-search result with a zero value, built in Start before base.Start runs.
        CannedResults = new ResultsCan[1]
        {
            new CannedClueResult<JsonBingImageSearch>(HintType.WORD_IMAGE_SEARCH, bingImageSearch, 0f),
        };
    }


    public override void Start()
    {
        EligibleWordCount = 3;

        CreateCannedResults();

        base.Start();
    }

	public override bool TapAllowed
	{
		get
		{
			// Taps are blocked while the instruction exists; StopFlow clears it.
			return mInstruction == null;
		}
	}
	
	protected override void _PromptIntroduced(MessagePromptIntroduced msg)
	{
        // Only enables input; the first word is selected later, when instruction panel 1 closes.
        MagnetMaker.FridgePhrase.PhraseInput.EnableInput();
	}

	protected void LaunchTutorialOnWordIntro()
	{
		StartCoroutine(LaunchTutorial());
	}

	protected IEnumerator LaunchTutorial()
	{
		FridgePhraseLayout phraseLayout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
		// The trailer needs exactly two phrase words; otherwise it logs an error and no tutorial
		// appears.
		if (phraseLayout.Words == null || phraseLayout.Words.Length != 2)
		{
			Debug.LogError("Incorrect number of words in phrase!");
			yield break;
		}
		FridgePhraseWord w = phraseLayout.Words[0];
		while (!w.gameObject.activeInHierarchy)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.2f);

        Transform tx = Object.Instantiate(Tutorials[0]) as Transform;
		TutorialMessage instr = tx.GetComponent<TutorialMessage>();
		instr.FlowParent = this;

		// Tutorials[0] must carry a TrailerInstruction, because the next line uses the cast result
		// directly.
		mInstruction = instr as TrailerInstruction;
		mInstruction.TrailerParent = this;

		StartCoroutine(DoFlareToPhraseWords());
	}

	public override void OnInstructionPanelOpen(TutorialMessage instr, int panelIndex)
	{
		if (panelIndex == 0)
		{
			// Panel 0 zooms to the words on open. On close it zooms to the prompt and introduces
			// it; panel 1's close selects the first word and moves the flare to the clue.
			Zooms.PerformZoom("ZoomToWords");

		}
	}

	public override void OnInstructionPanelClose(TutorialMessage instr, int panelIndex)
	{
		if (panelIndex == 0)
		{
			Zooms.PerformZoom("ZoomToPrompt");
            IntroducePrompt();
		}
		else if (panelIndex == 1)
		{
			StartCoroutine(SendWordSelected());
			AddFlareToClue();
		}
	}

    public override void InitializeFlow(GameFlowManager mgr, StoryChapter chapter, StoryChapterPuzzle puzzle)
    {
        base.InitializeFlow(mgr, chapter, puzzle);
        Messenger.Register(typeof(MessageStampHit), gameObject);
        mPromptIntrod = false;
        // Clears any flares left over so a re-entered flow starts with none.
        ClearFlares();
    }

    public override void StopFlow(GameFlowManager mgr)
    {
        mInstruction = null;
        Messenger.Unregister(typeof(MessageStampHit), gameObject);

        base.StopFlow(mgr);
        ClearFlares();
    }



    /// <summary>
    /// Both timers wait InstructionShowTime (4 s by default), remove the flares, then advance or
    /// close the instruction.
    /// </summary>
    private IEnumerator DelayedNextPanel(float addedDelay)
    {
        yield return new WaitForSeconds(InstructionShowTime);
        ClearFlares();
        mInstruction.NextPanel(addedDelay);
    }

	private IEnumerator DelayedClosePanel()
	{
		yield return new WaitForSeconds(InstructionShowTime);
		ClearFlares();
		mInstruction.CloseCurrent();
	}

	/// <summary>
	/// Nulling the fields after EndOrbit means a second call does not end the same flares again.
	/// </summary>
	public void ClearFlares()
	{
		if (Flare1 != null)
		{
			Flare1.EndOrbit();
		}
		if (Flare2 != null)
		{
			Flare2.EndOrbit();
		}
		Flare1 = null;
		Flare2 = null;
	}

	public void AddFlareToPrompt()
	{
		StartCoroutine(DoFlareToPrompt());
	}

	private IEnumerator DoFlareToPrompt()
	{
		ClearFlares();

		// Polls each frame until the prompt box exists and is active, then waits 0.25 s before
		// attaching the flare.
		PromptBox pb = PhraseObject.PBox;
		while (pb == null)
		{
			yield return new WaitForEndOfFrame();
			pb = PhraseObject.PBox;
		}
		while (!pb.gameObject.activeInHierarchy)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.25f);

		Flare1 = PlayAreaConstants.Flares.NextFlare;
		// The orbit is slightly larger than the first bottom bar: a scale of (1,1,1) gives
		// (1.1,1.1,1.1).
		Flare1.BeginOrbit(pb.SubjectParent, pb.BottomBars[0].transform.localScale + new Vector3(0.1f, 0.1f, 0.1f));
		Flare1.BrightnessMultiplier = 0.65f;
		Flare1.OrbitSpeedMultiplier = 1.00f;
	}

	public void AddFlareToPhraseWords()
	{
		StartCoroutine(DoFlareToPhraseWords());
	}

	private IEnumerator DoFlareToPhraseWords()
	{
		// The close timer starts before the word checks, so the panel closes after
		// InstructionShowTime even if those checks fail.
		StartCoroutine(DelayedClosePanel());

		FridgePhraseLayout phraseLayout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
		if (phraseLayout.Words == null || phraseLayout.Words.Length != 2)
		{
			Debug.LogError("Incorrect number of words in phrase!");
			yield break;
		}
		FridgePhraseWord w = phraseLayout.Words[0];
		while (!w.gameObject.activeInHierarchy)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.2f);

		// Each flare is added only while panel 0 is still showing. If the panel advanced during
		// the 0.2 s or 0.4 s delays, that flare is skipped.
		if (mInstruction != null && mInstruction.CurPanelIndex == 0)
		{
			Flare1 = PlayAreaConstants.Flares.NextFlare;
			Flare1.BeginOrbit(w.transform, w.magnetSize);
			Flare1.BrightnessMultiplier = 0.50f;
			Flare1.OrbitSpeedMultiplier = 0.50f;
		}

		yield return new WaitForSeconds(0.4f);

		if (mInstruction != null && mInstruction.CurPanelIndex == 0)
		{
			Flare2 = PlayAreaConstants.Flares.NextFlare;
			w = phraseLayout.Words[1];
			Flare2.BeginOrbit(w.transform, w.magnetSize);
			Flare2.BrightnessMultiplier = 0.50f;
			Flare2.OrbitSpeedMultiplier = 0.50f;
		}
	}

	public void AddFlareToClue()
	{
		StartCoroutine(DoFlareToClue());
	}

	private IEnumerator DoFlareToClue()
	{
		ClearFlares();
        // Creating the message applies a Twitter-search hint to the first phrase word.
        new MessageHintApplied(PhraseObject.ActivePhrase.Words[0], HintType.WORD_TWITTER_SEARCH, true, 0, false);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Zooms.PerformZoom("ClueZoom");

        RootHintPresentation preso = FridgeHintInput.HintListener.ActiveHint;
        // Waits until the active hint exists and is not the prompt, then until it stops animating,
        // before reading its elements.
        while (preso == null || preso.HType == HintType.PROMPT)
        {
            yield return new WaitForEndOfFrame();
            preso = FridgeHintInput.HintListener.ActiveHint;
        }
        while (preso.isBusy)
        {
            yield return new WaitForEndOfFrame();
        }

		bool found = false;

        TwitterHintPresentation thp = preso as TwitterHintPresentation;
		// The hint applied above must present as a Twitter hint.
		Asserts.Assert(thp != null);

		HintTextBox bodyBox = thp.GetBodyBox();
		
		
		List<HintPresentationElement> pe = bodyBox.AllElements;
		// The first HintTextMagnet in the body gets Flare1; other elements are logged and skipped.
		// If none is found, a warning is logged and Flare1 stays unset.
		foreach (HintPresentationElement hpe in pe)
		{
			HintTextMagnet htm = hpe as HintTextMagnet;
			if (htm != null)
			{
				Flare1 = PlayAreaConstants.Flares.NextFlare;
				Flare1.BeginOrbit(htm.transform, htm.magnetSize);
				Flare1.BrightnessMultiplier = 0.50f;
				Flare1.OrbitSpeedMultiplier = 0.50f;
				found = true;
				break;
			}
			else
			{
                Debug.LogWarning(hpe);
			}
		}
		if (!found)
		{
			Debug.LogWarning("Failed to find");
		}

		FridgePhraseLayout phraseLayout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
		if (phraseLayout.Words == null || phraseLayout.Words.Length != 2)
		{
			Debug.LogError("Incorrect number of words in phrase!");
			yield break;
		}
		FridgePhraseWord w = phraseLayout.Words[0];
		yield return new WaitForSeconds(0.4f);

		// After 0.4 s, Flare2 orbits the first phrase word, linking the clue to the word it helps.
		Flare2 = PlayAreaConstants.Flares.NextFlare;
		Flare2.BeginOrbit(w.transform, w.magnetSize);
		Flare2.BrightnessMultiplier = 0.50f;
		Flare2.OrbitSpeedMultiplier = 0.50f;

		// Closes the panel after InstructionShowTime while the list bounces for the same time.
		StartCoroutine(DelayedClosePanel());
        mInstruction.DoBounceList(InstructionShowTime);
	}

	 


    protected override IEnumerator SetupPuzzle(StoryChapterPuzzle puzzle)
    {
        yield return new WaitForEndOfFrame();

		PhraseObject phrase = FlowMgr.Phrase;
		phrase.UpdatePermittedHints();

        while (!StoreManager.Freezer.ResourcesCreated)
        {
            yield return new WaitForEndOfFrame();
        }
        
        mWorkingPuzzle = puzzle;
        
        mClues = ClueEquipment;
        mPowers = PowerEquipment;
        
        phrase.SetPuzzle(puzzle);
        
        PhraseWord[] pw = phrase.Words;
        int ewCount = EligibleWordCount;
        if (puzzle.ew_count > 0)
        {
            ewCount = puzzle.ew_count;
        }
        for (int i = 0; i < pw.Length; ++i)
        {
            
            StoryChapterPuzzlePword pWord = puzzle.pword[i];
            WordSelectionSubset subset = RandomWordChooser.GetSubset(pWord.ew_algorithm, pWord);

            GameStateManager.instance.MakeListForWord(pw[i], ewCount,
                GameStateManager.Capitalization.MATCH_WORD_CASE, subset,
                puzzle.pword[i].EligibleInclusionList);
        }

        PhraseObject.ActivePhrase = phrase;

        // The words-ready message is sent here and the tutorial is launched directly; no heart
        // wait precedes it.
        new MessagePhraseWordsReady(phrase.Words, true, true);

        FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        order.MakeSubsetAvailable(FreezerWordHintList.NAME, FreezerEligibleWordList.NAME);

        LaunchTutorialOnWordIntro();
	}

	public void IntroducePrompt()
	{
		if (!mPromptIntrod)
		{
			mPromptIntrod = true;
			StartCoroutine(DoPromptIntroduction());
		}
	}

	protected override IEnumerator DoPromptIntroduction()
    {
		ClearFlares();

        // The prompt presentation is created lazily, and only for a non-empty puzzle.
        if (PhraseObject.ActivePhrase.PromptClue.Presentation == null && mWorkingPuzzle != null && !mWorkingPuzzle.isEmpty)
        {
            PhraseObject.ActivePhrase.CreatePromptPresentation();
        }
        PromptPresentation prompt = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
        if (prompt != null)
        {
			prompt.Prompt.IntroducePrompt();
			FridgeHintInput.HintListener.ActiveHint = prompt;
        }

		// Advances the instruction, flares the prompt, then advances again InstructionShowTime
		// later with a 0.75 added delay.
		mInstruction.NextPanel(0.25f);
		AddFlareToPrompt();
		StartCoroutine(DelayedNextPanel(0.75f));
		yield break;
    }

	protected override IEnumerator SendWordSelected()
	{
		PhraseObject phrase = FlowMgr.Phrase;
		if (phrase.Words == null || phrase.Words.Length == 0)
		{
			yield return new WaitForEndOfFrame();
		}

		new MessagePhraseWordSelected(phrase.Words[0]);

		// Polls each frame until the fridge magnet for the first word exists, then outlines it.
		FridgePhraseWord fpw = MagnetMaker.FridgePhrase.PhraseInput.GetCorrespondingWord(phrase.Words[0]);
		while (fpw == null)
		{
			yield return new WaitForEndOfFrame();
			fpw = MagnetMaker.FridgePhrase.PhraseInput.GetCorrespondingWord(phrase.Words[0]);
		}
		if (fpw != null)
		{
			fpw.NotifyAreaSelectionAndOutline();
		}
	}

    protected override IEnumerator AddHearts()
    {
        // All starting hearts are added at once with the AUTO entrance before the done flag is
        // set.
        int heartCount = GetStartingHeartCount();
        for (int i = 0; i < heartCount; ++i)
        {
            HeartManager.AddHeart(HeartManager.HeartEntrance.AUTO);
        }
        HeartManager.instance.SendHeartsOnAddDone = true;
        yield break;
    }





    private IEnumerator CallForExtraClue()
    {
		// After SecondCluePreTime the hint list scrolls to item 1 and the instruction advances.
		// The coroutine waits 1 s, then for the notice to become active and finish sinking, then
		// flares it.
		yield return new WaitForSeconds(SecondCluePreTime);

		FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);

		FreezerScrollableList list = FreezerInputHandler.CurOrder.GetList(FreezerWordHintList.NAME);
        list.FirstScrollApplied = true; // don't bring back fridge
		list.ScrollTo<FreezerHintNotice>(1);
		FreezerHintNotice notice = list.GetItem<FreezerHintNotice>(1);
 


        mInstruction.NextPanel(0);
		yield return new WaitForSeconds(1.0f);

		while (!notice.gameObject.activeInHierarchy)
		{
			yield return new WaitForEndOfFrame();
		}
		while (notice.SinkAnim.IsBusy)
		{
			yield return new WaitForEndOfFrame();
		}

		Flare1 = PlayAreaConstants.Flares.NextFlare;
		Flare1.BeginOrbit(notice.Magnet.transform, notice.magnetSize);
		Flare1.BrightnessMultiplier = 0.65f;
		Flare1.OrbitSpeedMultiplier = 1.00f;
    }

    protected override void _PlayerGuess(MessagePlayerGuess msg)
    {
        base._PlayerGuess(msg);
        // Only a wrong guess on a word after the first calls for the extra clue.
        if (!msg.Correct && PhraseWord.SelectedWord.PhraseIndex > 0)
        {
            StartCoroutine(CallForExtraClue());
        }
    }




    private IEnumerator SuppressClueUrl()
    {
        // Waits 0.5 s and a frame so the image hint has become the active presentation before
        // hiding its URL.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForEndOfFrame();

        RootHintPresentation rhp = FridgeHintInput.HintListener.ActiveHint;
        if (rhp == null || rhp.HType != HintType.WORD_IMAGE_SEARCH)
        {
            Debug.LogWarning("SuppressClueUrl invalid ActiveHint");
            yield break;
        }

        ImageHintPresentation ihp = rhp as ImageHintPresentation;
        Asserts.Assert(ihp != null);

        ihp.PreventUrl = true;
    }

    protected override void _HintApplied(MessageHintApplied msg)
    {
        base._HintApplied(msg);

        if (msg.Hint == HintType.WORD_IMAGE_SEARCH)
        {
            // An image-search hint ends the flares, advances the instruction and hides the clue's
            // URL.
            ClearFlares();
            mInstruction.NextPanel();

            StartCoroutine(SuppressClueUrl());
        }
    }




	private IEnumerator ZoomPuzzleSolved()
	{
		// A 0.95 s delay after the stamp hit before zooming to the solved view.
		yield return new WaitForSeconds(0.95f);
		Zooms.PerformZoom("PuzzleSolved");
	}

	private void _StampHit(MessageStampHit msg)
	{
		StartCoroutine(ZoomPuzzleSolved());
	}

}
