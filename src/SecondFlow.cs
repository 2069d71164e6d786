/*
 * Runs a tutorial puzzle flow. SetupPuzzle builds eligible-word lists for each phrase word,
 * exposes only the eligible-word and word-hint lists, introduces the prompt and spawns the first
 * tutorial message. Closing tutorial panel 0 auto-requests a clue and bumps the current freezer
 * list, and closing panel 1 releases the store flare and saves preferences. The first hint
 * presentation after initialization shows a full-screen new-clue image and clears the tutorial's
 * button override, and the next flow is always "ThirdFlow".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SecondFlow : GameFlow
{
	public Texture2D NewClueTex;
	public float NewClueShowTime;
    /// <summary>
    /// Distance and wait times passed to FreezerListBump, with SubsequentWaitTime applied to later
    /// bumps.
    /// </summary>
    public float BumpDistance = 0.25f;
    public float BumpWaitTime = 15f;
    public float SubsequentWaitTime = 20f;

    public override bool PermitBeginFromLoad { get { return false; } }
    public override bool AddStoreButtonToLists { get { return false; } }
	private bool mClueShown;
	public bool BumpRepeat;
	
	private TutorialMessage mTutorial;

	public override void Start()
	{
		// Set before base.Start runs. A puzzle's ew_count above zero overrides it in SetupPuzzle.
		EligibleWordCount = 6;
		base.Start();
	}
	public override GameFlow GetNextGameFlow(GameFlowManager mgr)
	{
		return mgr.GetFlow(@"ThirdFlow");
	}
	protected override void _PromptIntroduced(MessagePromptIntroduced msg)
	{
		MagnetMaker.FridgePhrase.PhraseInput.EnableInput();
		StartCoroutine(SendWordSelected());
	}
	public override void OnInstructionPanelClose(TutorialMessage instr, int panelIndex)
	{
		if (panelIndex == 0)
		{
			StartCoroutine(LaunchClueRequest());
			var list = FreezerInputHandler.CurOrder.curList;
			if (list)
			{
				FreezerListBump bump = FreezerListBump.Bump(list, BumpDistance, BumpWaitTime, BumpRepeat);
				bump.SubsequentBumpWaitTime = SubsequentWaitTime;
			}
		}
		else if (panelIndex == 1)
		{
			var store = BankManager.instance.StoreBank;
			store.ReleaseFlare();
			GameStateManager.SavePlayerPrefs();
		}
	}
	/// <summary>
	/// Waits frame by frame for a selected word and a current order, then auto-requests a clue
	/// unless the word already has a Twitter-search result at index 0.
	/// </summary>
	private IEnumerator LaunchClueRequest()
	{
		while (PhraseWord.SelectedWord == null)
			yield return new WaitForEndOfFrame();
		while (FreezerInputHandler.CurOrder == null)
			yield return new WaitForEndOfFrame();
		if (PhraseWord.SelectedWord.Hints.HasResult(HintType.WORD_TWITTER_SEARCH, 0))
			yield break;
		PhraseWord.SelectedWord.AutoRequestClue();
	}
	public void AddFlareToStore()
	{
		StartCoroutine(AddFlareToStoreButton());
	}
	private IEnumerator AddFlareToStoreButton()
	{
		yield return new WaitForSeconds(1f);
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		var scrollableList = order.GetList(FreezerResultsMenuList.NAME) as FreezerResultsMenuList;
		if (scrollableList == null)
		{
			Asserts.Assert(false);
			yield break;
		}
		var mag = scrollableList.GetStoreMagnet();
		while (mag == null)
		{
			yield return new WaitForEndOfFrame();
			mag = scrollableList.GetStoreMagnet();
		}
		while (mag.SinkAnim.IsBusy)
			yield return new WaitForEndOfFrame();
	}
	/// <summary>
	/// Waits one frame, then until the freezer resources exist, before configuring the phrase.
	/// puzzle.pword is indexed per phrase word, so it needs at least as many entries as
	/// phrase.Words.
	/// </summary>
	protected override IEnumerator SetupPuzzle(StoryChapterPuzzle puzzle)
	{
		yield return new WaitForEndOfFrame();
		PhraseObject phrase = FlowMgr.Phrase;
		phrase.UpdatePermittedHints();
		while (!StoreManager.Freezer.ResourcesCreated)
			yield return new WaitForEndOfFrame();
		mWorkingPuzzle = puzzle;
		mClues = ClueEquipment;
		mPowers = PowerEquipment;
		phrase.SetPuzzle(puzzle);
		PhraseWord[] words = phrase.Words;
		int ewCount = EligibleWordCount;
		if (puzzle.ew_count > 0)
			ewCount = puzzle.ew_count;
		for (int i = 0; i < words.Length; ++i)
		{
			StoryChapterPuzzlePword pWord = puzzle.pword[i];
			var subset = RandomWordChooser.GetSubset(pWord.ew_algorithm, pWord);
			GameStateManager.instance.MakeListForWord(words[i],
													  ewCount,
													  GameStateManager.Capitalization.MATCH_WORD_CASE,
													  subset,
													  pWord.EligibleInclusionList);
		}
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		order.MakeSubsetAvailable(new string[] { FreezerEligibleWordList.NAME, FreezerWordHintList.NAME });
		PhraseObject.ActivePhrase = phrase;
		// The words-ready message is constructed only for non-empty puzzles.
		if (!puzzle.isEmpty)
			new MessagePhraseWordsReady(phrase.Words, true, true);
		StartCoroutine(DoPromptIntroduction());
		HeartManager.instance.DisableDefeat = true;
        StartCoroutine(LaunchTutorialMessage());
	}
    /// <summary>
    /// Waits until the first phrase word is active in the hierarchy, plus 0.75 s, then instantiates
    /// the first tutorial. It keeps a reference so the hint handler can clear its button override.
    /// </summary>
    IEnumerator LaunchTutorialMessage()
    {
		FridgePhraseLayout phraseLayout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
		
		if (phraseLayout.Words == null)
		{
            Debug.LogError("Incorrect number of words in phrase!");
			yield break;
		}
		
		FridgePhraseWord w = phraseLayout.Words[0];

		while (!w.gameObject.activeInHierarchy)
			yield return new WaitForEndOfFrame();
		
        yield return new WaitForSeconds(0.75f);
        Transform tx = Instantiate(Tutorials[0]) as Transform;
        TutorialMessage instr = tx.GetComponent<TutorialMessage>();
        instr.FlowParent = this;
		mTutorial = instr;
    }
	public override void InitializeFlow(GameFlowManager mgr, StoryChapter chapter, StoryChapterPuzzle puzzle)
	{
		base.InitializeFlow(mgr, chapter, puzzle);
		mClueShown = false;
		Messenger.Register(typeof(MessageHintPresentationChangeExam), gameObject);
	}
	public override void StopFlow(GameFlowManager mgr)
	{
		Messenger.Unregister(typeof(MessageHintApplied), gameObject);
		Messenger.Unregister(typeof(MessageHintPresentationChangeExam), gameObject);
		base.StopFlow(mgr);
	}
	private void _HintPresentationChangeExam( MessageHintPresentationChangeExam msg )
	{
		HintChangeRequest req = msg.Req;
		if (req == null)
			return;
		// Only the first presentation after InitializeFlow gets the intro image.
		if (!mClueShown)
		{
			mClueShown = true;
			IntroNewClueDisplay(req.ToShow, req.IndexOfType);
			Asserts.Assert(mTutorial != null);
			mTutorial.ClearButtonOverride();
		}
	}
	protected override void _StoreViewChange( MessageStoreViewChange msg )
	{
		base._StoreViewChange(msg);
	}
	private void IntroNewClueDisplay( HintType expectedType, int indexOfType )
	{
		TemporaryImagePresentation tipp = TemporaryImagePresentation.GetInstance(NewClueTex, NewClueShowTime, PhraseWord.SelectedWord, expectedType, indexOfType, HintTypeUtils.GetName(expectedType), /*fullscreen:*/ true);
		FridgeHintInput.HintListener.RequestOverride(tipp, SinkDir.SINK_LEFT);
	}
}
