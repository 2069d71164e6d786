/*
 * Runs one word puzzle as a Unity MonoBehaviour base class that subclasses override to change how
 * a puzzle starts, which clues each word offers and how a solve proceeds. InitializeFlow resets
 * the counters, registers eight message types and starts SetupPuzzle. That coroutine waits for the
 * freezer store resources, builds the phrase and its eligible word lists, then runs the prompt
 * introduction and the heart deal side by side. When PData holds loaded data and
 * PermitBeginFromLoad allows it, saved hints, clue types, selection and solved words are restored,
 * and CollectPlayerData writes those same fields back. StopFlow unregisters the messages and
 * deactivates the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 168

public abstract class GameFlow : MonoBehaviour, HintImageMagnet.TapChecker {
	/// <summary>
	/// Manager passed to InitializeFlow; _RequestNewGame, SetupPuzzle and SendWordSelected reach
	/// the phrase, chapter and next flow through it, so it must be set before any of them run.
	/// </summary>
	protected GameFlowManager	FlowMgr;
	/// <summary>
	/// Heart count and bank balance taken at InitializeFlow, before this puzzle deals any hearts;
	/// CollectPlayerData saves both so the puzzle's starting totals are kept.
	/// </summary>
	protected int				mPuzzleStartHearts;
	protected int				mPuzzleStartMoney;

	public int					PhraseIndex;
	public string				Category;
	public Transform[]			Tutorials;

	// Puzzle eligible words, clue count & types
	public int						EligibleWordCount = 18;
	/// <summary>
	/// Set as soon as EnableMiniCategories starts, so repeated heart messages during its short wait
	/// start no second coroutine.
	/// </summary>
	protected bool					mMiniPromptEnabled;
	/// <summary>
	/// Seconds added by Update from the moment mWorkingPuzzle is set; _PlayerGuess compares it with
	/// INCORRECT_TIME_SPACING and clears it only for flow types that skip the look-for-clues check.
	/// </summary>
	protected float					mLastIncorrectTime;

	public EquipmentOverride		Equipment;	// used to override player inventory

	public enum PUZZLE_INSTANCE {
		First,
		Replay
	}

	// If puzzle to start is there, then laoad at once, else postpone till player exits store
	protected StoryChapterPuzzle		mPuzzleToStart = null;
	/// <summary>
	/// Stays null until SetupPuzzle has finished its waits, so Update timing, AllowHeartDeposit,
	/// PlayInstance and GetWordHintCount all treat null as a puzzle not yet running.
	/// </summary>
	protected StoryChapterPuzzle		mWorkingPuzzle = null;

	/// <summary>
	/// PlayTime grows only while an unfinished phrase has a gameplay hint presentation active;
	/// GameTime grows on every frame once the puzzle is running.
	/// </summary>
	public float	PlayTime = 0f;
	public float	GameTime = 0f;
	
	/// <summary>
	/// Non-null only when the game began from loaded data (set in InitializeFlow); every restore
	/// path also checks PermitBeginFromLoad, and StopFlow clears it.
	/// </summary>
	public PlayerData	PData = null;
	protected ResultsCan[] CannedResults;

	/// <summary>
	/// Built in Start and used by SortPermittedHints and the canned result lookups, so Start must
	/// run before either.
	/// </summary>
	protected ChooseElimination			mHintTypeChooser;
	public int							CluesSearched;
	public int							IncorrectGuesses;

	protected ClueEquipmentType[]	mClues;
	protected PowerEquipmentType[]	mPowers;

	/// <summary>
	/// Created lazily by GetCommonClues or GetNormalClues and Reset at each call, so no choices
	/// carry over between words.
	/// </summary>
	private ChooseElimination		mClueChooser;

	/// <summary>
	/// Minimum seconds of mLastIncorrectTime needed before the look-for-clues tutorial may be
	/// launched on the second wrong guess.
	/// </summary>
	public static float INCORRECT_TIME_SPACING = 2f;

	public GameDifficulty Difficulty = GameDifficulty.SLEUTH;
	public bool OriginalSolve = true;					// Was the flow completed without loading (excluding within session restarting)

	/// <summary>
	/// False until a puzzle is running; after that it follows the puzzle's use_bank setting.
	/// </summary>
	public bool AllowHeartDeposit {
		get {
			if (mWorkingPuzzle == null) {
				return false;
			}
			return mWorkingPuzzle.use_bank;
		}
	}

	/// <summary>
	/// PuzzleIndex is compared plus one with FurthestPuzzle; for example PuzzleIndex 2 counts as a
	/// first play only when the furthest chapter is active and FurthestPuzzle is 3, otherwise it is
	/// a replay. With no running puzzle it reports First.
	/// </summary>
	public PUZZLE_INSTANCE PlayInstance {
		get {
			if (mWorkingPuzzle == null) {
				return PUZZLE_INSTANCE.First;
			}

			if (GameStateManager.GameFlow.OnFurthestChapter && (GameStateManager.GameFlow.FurthestPuzzle == (mWorkingPuzzle.PuzzleIndex + 1))) {
				return PUZZLE_INSTANCE.First;
			}

			return PUZZLE_INSTANCE.Replay;
		}
	}

	public bool FirstPlay {
		get {
			return (PlayInstance == PUZZLE_INSTANCE.First);
		}
	}

	public bool Replay {
		get {
			return (PlayInstance == PUZZLE_INSTANCE.Replay);
		}
	}

	/// <summary>
	/// Default answer for the TapChecker interface this class implements; subclasses override it to
	/// block taps.
	/// </summary>
	public virtual bool TapAllowed {
		get {
			return true;
		}
	}

	// Alert the flow that this word was solved so it can
	//		proceed as it wishes. Prompt, although not usually
	//		requested to solve, can be ok unless StandardFlow
	//		has already proceeded to the next word
	// Return true by default to let standard flows proceed
	public virtual bool GoToNextOnSolve(int wordIndexSolved) {
		return true;
	}

	// Some flows do not permit beginning from saved data
	//		Currently, only tutorial flows do not permit this
	public virtual bool PermitBeginFromLoad {
		get {
			return true;
		}
	}

	public virtual bool AddStoreButtonToLists {
		get {
			return true;
		}
	}

	public virtual bool AddPuzzleTitle {
		get {
			return true;
		}
	}

	/// <summary>
	/// Default successor flow; subclasses return a different flow from the manager.
	/// </summary>
	public virtual GameFlow GetNextGameFlow(GameFlowManager mgr) {
		return mgr.GetFlow("StandardFlow");
	}

	/// <summary>
	/// Sets up the chooser that SortPermittedHints and the canned result lookups rely on.
	/// </summary>
	public virtual void Start() {
		mHintTypeChooser = new ChooseElimination();
	}

	/// <summary>
	/// Timing runs only between SetupPuzzle assigning mWorkingPuzzle and the end of the flow; the
	/// selected word's own PlayTime follows the same rule as the flow's PlayTime.
	/// </summary>
	protected virtual void Update() {
		if (mWorkingPuzzle != null) {
			float dt = Time.deltaTime;

			PhraseObject phrase = PhraseObject.ActivePhrase;
			if ((phrase != null) && !phrase.IsComplete) {
				RootHintPresentation present = FridgeHintInput.HintListener.ActiveHint;
				if (present != null && present.isGameplayPresentation) {
					PlayTime += dt;

					PhraseWord pw = PhraseWord.SelectedWord;
					if (pw != null) {
						pw.PlayTime += dt;
					}
				}
			}

			mLastIncorrectTime += dt;
			GameTime += dt;
		}
	}

	/// <summary>
	/// Resets every per-puzzle counter, then starts SetupPuzzle as a coroutine, so the puzzle is
	/// not ready when this returns. Clearing mPuzzleToStart afterwards keeps _StoreViewChange from
	/// starting a second setup when the store closes.
	/// </summary>
	public virtual void InitializeFlow(GameFlowManager mgr, StoryChapter chapter, StoryChapterPuzzle puzzle) {
		gameObject.SetActive(true);
		Category = chapter.chptr_name;
		FlowMgr = mgr;
		PhraseIndex = puzzle.PuzzleIndex;
		mMiniPromptEnabled = false;
		mLastIncorrectTime = 0f;
		PlayTime = 0f;
		GameTime = 0f;
		OriginalSolve = true;

		ResetCannedResults();
		CluesSearched = 0;
		IncorrectGuesses = 0;

		// must be before SetupPuzzle due to existing hints having heart costs
		HeartManager.instance.GuessingAllowed = true;

		// A puzzle without words has no prompt, so the mini prompt left from an earlier puzzle stays off.
		FridgeHintInput.instance.HintIcon.MiniPromptEnabled = !puzzle.isEmpty;
		MagnetMaker.FridgePhrase.PhraseInput.DisableInput();

		// The same eight types are unregistered in StopFlow; a type added here must also be
		// removed there.
		Messenger.Register(typeof(MessageEndCurrentGame), gameObject);
		Messenger.Register(typeof(MessageRequestNewGame), gameObject);
		Messenger.Register(typeof(MessagePromptIntroduced), gameObject);
		Messenger.Register(typeof(MessageHeartsAdded), gameObject);
		Messenger.Register(typeof(MessageHeartsMerged), gameObject);
		Messenger.Register(typeof(MessageStoreViewChange), gameObject);
		Messenger.Register(typeof(MessagePlayerGuess), gameObject);
		Messenger.Register(typeof(MessageHintApplied), gameObject);

		if (ChapterManager.Resources != null) {
			// With chapter resources present, the current resource must be a puzzle whose
			// one-based PuzzleNumber equals the zero-based PhraseIndex plus one.
			Asserts.Assert(ChapterManager.Resources.CurResource.IsPuzzle);
			Asserts.Assert(PhraseIndex + 1 == ChapterManager.Resources.CurResource.PuzzleNumber);
		}

		// If we began by loading a game, then pointer GameStateManger.instance.PData to the advanced player data
		//		Also, mark that we are running off saved data
		if (GameStateManager.UseLoadedPuzzleData) {
			PData = GameStateManager.instance.PData;
		}
		else {
			PData = null;
		}

		// Read before AddHearts deals this puzzle's hearts.
		mPuzzleStartHearts = HeartManager.PersistentHeartCount;
		mPuzzleStartMoney = BankManager.MoneyBalance;

		Debug.Log(puzzle);
		StartCoroutine(SetupPuzzle(puzzle));

		mPuzzleToStart = null;
	}

	/// <summary>
	/// Undoes InitializeFlow's registrations and drops the loaded data, so a later puzzle on this
	/// flow does not restore old progress.
	/// </summary>
	public virtual void StopFlow(GameFlowManager mgr) {
		Messenger.Unregister(typeof(MessageEndCurrentGame), gameObject);
		Messenger.Unregister(typeof(MessageRequestNewGame), gameObject);
		Messenger.Unregister(typeof(MessagePromptIntroduced), gameObject);
		Messenger.Unregister(typeof(MessageHeartsAdded), gameObject);
		Messenger.Unregister(typeof(MessageHeartsMerged), gameObject);
		Messenger.Unregister(typeof(MessageStoreViewChange), gameObject);
		Messenger.Unregister(typeof(MessagePlayerGuess), gameObject);
		Messenger.Unregister(typeof(MessageHintApplied), gameObject);

		PData = null;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// StopFlow runs first, then the prompt presentation is cleared so that DoPromptIntroduction,
	/// which only builds a prompt when none exists, builds a fresh one for the next puzzle.
	/// </summary>
	protected virtual void _EndCurrentGame(MessageEndCurrentGame msg) {
		// Forcible kill off of prompt = good
		StopFlow(FlowMgr);
		PhraseObject.ActivePhrase.PromptClue.Presentation = null;
	}

	protected virtual void _RequestNewGame(MessageRequestNewGame msg) {
		// Forcible kill off of prompt = mandatory
		StopFlow(FlowMgr);
		PhraseObject.ActivePhrase.PromptClue.Presentation = null;

		// The next flow is set up with PhraseIndex one past this one; when the chapter has no
		// further puzzle, the manager moves on to the next chapter instead.
		if (msg.GoToNextPhrase) {
			StoryChapterPuzzle nextPuzzle = FlowMgr.GetNextPuzzleInChapter(FlowMgr.CurChapter.chptr_name, PhraseIndex);
			if (nextPuzzle != null) {
				GameFlow nextFlow = FlowMgr.GetFlow(nextPuzzle.flow);
				nextFlow.PhraseIndex = PhraseIndex+1;
				FlowMgr.SetupFlow(nextFlow);
			}
			else {
				FlowMgr.BeginNextChapter();
			}
		}
	}

	/// <summary>
	/// Input stays disabled from InitializeFlow until the prompt is introduced; SendWordSelected
	/// then picks the starting word.
	/// </summary>
	protected virtual void _PromptIntroduced(MessagePromptIntroduced msg) {
		MagnetMaker.FridgePhrase.PhraseInput.EnableInput();
		StartCoroutine(SendWordSelected());
	}

	protected virtual void _HeartsAdded(MessageHeartsAdded msg) {
		HandleMiniPromptSetup();
	}

	protected virtual void _HeartsMerged(MessageHeartsMerged msg) {
		HandleMiniPromptSetup();
	}

	/// <summary>
	/// Runs a setup deferred in mPuzzleToStart only when the store view closes; clearing the field
	/// afterwards stops a later close from running it again.
	/// </summary>
	protected virtual void _StoreViewChange(MessageStoreViewChange msg) {
		if (!msg.Viewing) {
			if (mPuzzleToStart != null) {
				StartCoroutine(SetupPuzzle(mPuzzleToStart));
			}

			mPuzzleToStart = null;

			AnalyticEvents.LogStoreExit(msg.ViewTime);
		}
	}

	protected virtual void HandleMiniPromptSetup() {
		if (!mMiniPromptEnabled) {
			StartCoroutine(EnableMiniCategories());
		}
	}

	/// <summary>
	/// A wrong guess raises IncorrectGuesses and is logged with the word's read index and play
	/// time. The look-for-clues tutorial is considered only on exactly the second wrong guess, and
	/// only if it was never shown and no clue was searched. For example, a second wrong guess 1.5 s
	/// in logs and skips it, and because the count then passes 2 it is not offered again this
	/// puzzle.
	/// </summary>
	protected virtual void _PlayerGuess(MessagePlayerGuess msg) {
		if (!msg.Correct) {
			IncorrectGuesses++;

			PhraseWord word = msg.Word;
			AnalyticEvents.LogIncorrectGuess(word.ReadIndex, word.PlayTime, msg.Guess);
			System.Type type = GetType();
			if ((IncorrectGuesses == 2) && !GameStateManager.LookForCluesShown && (CluesSearched == 0)) {
				if ((type == typeof(GameFlow)) ||
					(type == typeof(NewHintFlow))) {
					if (mLastIncorrectTime < INCORRECT_TIME_SPACING) {
						Debug.Log("Not showing LookForClues. Too little time " + mLastIncorrectTime);
					}
					else {
						LaunchLookForClues();
						GameStateManager.LookForCluesShown = true;
					}
				}
				else {
					mLastIncorrectTime = 0f;
				}
			}
		}
		else {
			PhraseWord word = msg.Word;
			// Reports at most three clue types for a solved word: only the first three results are
			// examined and PROMPT entries are skipped. Results [PROMPT, IMAGE, TWITTER] are logged
			// as IMAGE, WORD_TWITTER_SEARCH, NONE.
			HintType[] usedClues = new HintType[] {HintType.NONE, HintType.NONE, HintType.NONE};
			int last = Mathf.Min(word.Hints.Results.Count, 3);
			int found = 0;
			for (int i = 0 ; i < last ; ++i) {
				HintType ht = word.Hints.Results[i].HType;
				if (ht != HintType.PROMPT) {
					usedClues[found++] = ht;
				}
			}
			AnalyticEvents.LogWordSolved(word.ReadIndex, word.PlayTime, word.IncorrectGuesses, usedClues[0], usedClues[1], usedClues[2]);
		}
	}

	/// <summary>
	/// Hands the new tutorial instruction this flow as FlowParent.
	/// </summary>
	protected void LaunchLookForClues() {
		LookForCluesTutorialInstruction lfc = Instantiate(GameStateManager.GameFlow.LookForCluesPrefab) as LookForCluesTutorialInstruction;
		lfc.FlowParent = this;
	}

	/// <summary>
	/// Counts only newly bought clues that were not applied automatically; CluesSearched above zero
	/// blocks the look-for-clues tutorial in _PlayerGuess.
	/// </summary>
	protected virtual void _HintApplied(MessageHintApplied msg) {
		if (msg.IsNewPurchase && !msg.IsAutoClue) {
			CluesSearched++;

			AnalyticEvents.LogClueSearched(msg.Hint, msg.Word.ReadIndex, msg.Word.Hints.NonPromptCount);
		}
	}

	protected IEnumerator EnableMiniCategories() {
		mMiniPromptEnabled = true;
		yield return new WaitForSeconds(0.333f);
		FridgeHintInput.Icons.EnableCategories = true;
	}

	/// <summary>
	/// Waits one frame, plus a second when the phrase has no words yet, then waits until the phrase
	/// layout is on the board before it selects the starting word.
	/// </summary>
	protected virtual IEnumerator SendWordSelected() {
		yield return new WaitForEndOfFrame();
		PhraseObject phrase = FlowMgr.Phrase;
		if ((phrase.Words == null) || (phrase.Words.Length == 0)) {
			yield return new WaitForEndOfFrame();
		}

		while (!MagnetMaker.FridgePhrase.PhraseInput.Layout.OnBoard) {
			yield return new WaitForEndOfFrame();
		}
		int selectNdx = GetStartingSelectionIndex();
		new MessagePhraseWordSelected(phrase.Words[selectNdx]);

		// Runs beside the rest of this coroutine and waits on its own for the layout to be idle
		// before unveiling saved solved words.
		StartCoroutine(ApplyPuzzleDataSolved());

		FridgePhraseWord fpw = MagnetMaker.FridgePhrase.PhraseInput.GetCorrespondingWord(phrase.Words[selectNdx]);
		if (fpw != null) {
			fpw.NotifyAreaSelectionAndOutline();
		}
		else {
			// When the input has no word for the selection, the layout lookup is tried up to five
			// times before an error is logged.
			int i = 0;
			while ((i < 5) && (fpw == null)) {
				fpw = MagnetMaker.FridgePhrase.PhraseInput.Layout.GetAssociatedWord(phrase.Words[selectNdx]);
				++i;
			}
			if (fpw != null) {
				fpw.NotifyAreaSelectionAndOutline();
			}
			else {
				Debug.LogError("NULL first word!");
			}
		}

		yield return new WaitForSeconds(0.5f);
		
		// Send player to list with what's in it
		if (FreezerInputHandler.CurOrderName == "GameplayOrders") {
			FreezerInputHandler.OrderTo(FreezerEligibleWordList.NAME);
		}
		else {
			FreezerInputHandler.CurOrderName = "GameplayOrders";
		}

		yield return new WaitForSeconds(0.5f);

		PromptPresentation prompt = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
		if (prompt != null) {
			prompt.IntroDetective();
		}

		// A phrase already solved, for example one restored fully solved from save, sends
		// MessagePhraseSolved here; otherwise the heart manager checks whether the player has run
		// out of hearts.
		if (phrase.IsSolved()) {
			new MessagePhraseSolved(false) {Phrase = phrase}.Send();
		}
		else {
			HeartManager.instance.CheckForNoHearts();
		}
	}

	/// <summary>
	/// Uses the saved active word only with loaded data and a flow that allows it, and only when
	/// the index lies within the active phrase; saved index 5 on a four-word phrase falls back to
	/// 0.
	/// </summary>
	protected virtual int GetStartingSelectionIndex() {
		if ((PData != null) && (PhraseObject.ActivePhrase != null) && PermitBeginFromLoad) {
			PlayerData.PuzzleProgress progress = PData.ZProgress;
			if ((progress.ActiveWordIndex >= 0) && (progress.ActiveWordIndex < PhraseObject.ActivePhrase.Words.Length)) {
				return progress.ActiveWordIndex;
			}
		}
		return 0; 
	}

	/// <summary>
	/// True only when loaded data may be used and it marks the whole puzzle solved; AddHearts then
	/// skips dealing hearts.
	/// </summary>
	public bool IsPuzzleDataSolved() {
		if ((PData == null) || !PermitBeginFromLoad) {
			return false;
		}

		return PData.ZProgress.IsPuzzleSolved;
	}

	/// <summary>
	/// Store viewing is switched on only after the freezer resources exist.
	/// </summary>
	protected virtual IEnumerator ShowStore() {
		while (StoreManager.Freezer.ResourcesCreated != true) {
			yield return new WaitForEndOfFrame();
		}
		StoreManager.isViewing = true;
	}

	/// <summary>
	/// Steps run in a fixed order: permitted hints are updated, the coroutine waits for freezer
	/// resources, mWorkingPuzzle is set (which starts Update timing), equipment is captured, then
	/// the words are parsed and their lists built.
	/// </summary>
	protected virtual IEnumerator SetupPuzzle(StoryChapterPuzzle puzzle) {
		yield return new WaitForEndOfFrame();

		PhraseObject phrase = FlowMgr.Phrase;
		phrase.UpdatePermittedHints();

		while (StoreManager.Freezer.ResourcesCreated != true) {
			yield return new WaitForEndOfFrame();
		}

		mWorkingPuzzle = puzzle;

		// These must be captured here after equipment may have been overridden this flow
		mClues = ClueEquipment;
		mPowers = PowerEquipment;

		// Parse word strings into words, so we can ask for clues by type of word
		phrase.SetPuzzle(puzzle);

		PhraseWord[] ppword = phrase.Words;
		// A puzzle's ew_count above zero replaces the flow default; ew_count 0 keeps
		// EligibleWordCount (18), while 12 gives each word 12 eligible choices.
		int ewCount = EligibleWordCount;
		if (puzzle.ew_count > 0) {
			ewCount = puzzle.ew_count;
		}
		for (int i = 0; i < ppword.Length; ++i) {
			// Reads puzzle.pword at the phrase word's index, so the puzzle's word entries must
			// match the phrase words one for one.
			StoryChapterPuzzlePword pWord = puzzle.pword[i];
			WordSelectionSubset subset = RandomWordChooser.GetSubset(pWord.ew_algorithm, pWord);
			GameStateManager.instance.MakeListForWord(ppword[i], ewCount, GameStateManager.Capitalization.MATCH_WORD_CASE, subset, puzzle.pword[i].EligibleInclusionList);
		}

		FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		order.MakeSubsetAvailable(new string[] {FreezerWordHintList.NAME, FreezerEligibleWordList.NAME});

		// ActivePhrase is set before saved hints are restored, because PrepareExistingHints reads
		// it.
		PhraseObject.ActivePhrase = phrase;

		if (!puzzle.isEmpty) {
			new MessagePhraseWordsReady(phrase.Words, true, true);
		}

		if ((PData != null) && PermitBeginFromLoad) {
			PrepareExistingHints();
		}
		
		// Both coroutines wait one second on their own, so the prompt introduction and the heart
		// deal start at about the same time.
		StartCoroutine(DoPromptIntroduction());
		StartCoroutine(AddHearts());
	}

	/// <summary>
	/// The first pass gives every word its saved clue results; only then does the second pass
	/// activate each word's saved active clue, looked up by type and index among those results.
	/// Words missing from the save are skipped, and a missing result only logs a warning.
	/// </summary>
	protected virtual void PrepareExistingHints() {
		PhraseObject phrase = PhraseObject.ActivePhrase;
		if ((phrase.Words == null) || (phrase.Words.Length == 0)) {
			return;
		}

		// Give word hints existing results if loaded from save
		for (int i = 0 ; i < phrase.Words.Length ; ++i) {
			PhraseWord word = phrase.Words[i];
			PlayerData.ClueOption[] options = PData.ZProgress.GetClueOptions(word);
			word.Hints.ApplyPuzzleProgressClues(options);
		}

		// Iterate through words for showing their loaded hints
		for (int i = 0 ; i < phrase.Words.Length ; ++i) {
			PhraseWord word = phrase.Words[i];
			PlayerData.PuzzleWord pWord = PData.ZProgress.GetWord(word);
			if (pWord == null) {
				continue;
			}

			HintResult result = word.Hints.GetExistingResult(pWord.ActiveClueType, pWord.ActiveClueIndex);
			if (result != null) {
				word.Hints.ActivateHintResult(result);
			}
			else {
				Debug.LogWarning("No existing result for " + pWord.ActiveClueType + " " + pWord.ActiveClueIndex);
			}
		}
	}

	/// <summary>
	/// After a one-second wait, builds a prompt presentation only when none exists and the puzzle
	/// has words, then introduces it and makes it the active hint, which Update checks before
	/// counting PlayTime.
	/// </summary>
	protected virtual IEnumerator DoPromptIntroduction() {
		yield return new WaitForSeconds(1f);

		if ((PhraseObject.ActivePhrase.PromptClue.Presentation == null) &&
			(mWorkingPuzzle != null) && (mWorkingPuzzle.isEmpty == false)) {
			PhraseObject.ActivePhrase.CreatePromptPresentation();
		}

		PromptPresentation prompt = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
		if (prompt != null) {
			prompt.Prompt.IntroducePrompt();
			FridgeHintInput.HintListener.ActiveHint = prompt;
		}
	}

	/// <summary>
	/// Does nothing without loaded data that may be used. Otherwise it waits for the layout to be
	/// idle, stops with an error if the saved word count differs from the phrase's, and marks and
	/// unveils each word saved as solved.
	/// </summary>
	protected virtual IEnumerator ApplyPuzzleDataSolved() {
		FridgePhraseLayout layout = null;
		if ((PData != null) && PermitBeginFromLoad) {
			layout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
			while (layout.isBusy) {
				yield return new WaitForEndOfFrame();
			}
		}
		else {
			yield break;
		}
		PhraseObject po = PhraseObject.ActivePhrase;
		if ((po == null) || (po.Words == null)) {
			yield break;
		}
		PlayerData.PuzzleProgress pz = PData.ZProgress;

		if (pz.Words.Length != po.Words.Length) {
			Debug.LogError("Loaded puzzle data contains " + pz.Words.Length + " words while Active Phrase contains " + po.Words.Length);
			yield break;
		}

		for (int i = 0 ; i < po.Words.Length ; ++i) {
			if (pz.Words[i].Solved) {
				po.Words[i].IsSolved = true;
				layout.Words[i].PerformUnveiling(po.Words[i].VisibleText, null);
			}
		}
	}

	/// <summary>
	/// Hook for how many hearts AddHearts deals; by default the player's persistent count.
	/// </summary>
	protected virtual int GetStartingHeartCount() {
		return HeartManager.PersistentHeartCount;
	}

	/// <summary>
	/// A puzzle loaded as solved gets no new hearts and only the delayed bank intro. Otherwise,
	/// after one second, hearts are added one at a time, and SendHeartsOnAddDone is set only after
	/// the last.
	/// </summary>
	protected virtual IEnumerator AddHearts() {
		if (!IsPuzzleDataSolved()) {
			yield return new WaitForSeconds(1f);

			int heartCount = GetStartingHeartCount();
			for (int i = 0 ; i < heartCount ; ++i) {
				HeartManager.AddHeart(HeartManager.HeartEntrance.AUTO);
			}
			HeartManager.instance.SendHeartsOnAddDone = true;
		} else {
			HeartManager.instance.DelayedIntroBank();
		}
	}

	/// <summary>
	/// Tutorial instruction hooks; they do nothing in this class and are left for subclasses.
	/// </summary>
	public virtual void OnInstructionPanelOpen(TutorialMessage instr, int panelIndex) {

	}

	public virtual void OnInstructionPanelClose(TutorialMessage instr, int panelIndex) {
	}

	public virtual void OnInstructionComplete(TutorialMessage instr) {
	}

	/// <summary>
	/// Fills data.ZProgress from the active phrase. With no phrase or no words, RemainingCluePower
	/// is set to -1 and nothing else is written.
	/// </summary>
	public virtual void CollectPlayerData(PlayerData data) {
		PlayerData.PuzzleProgress	zp = data.ZProgress;

		PhraseObject phrasePtr = PhraseObject.ActivePhrase;
		if ((phrasePtr == null) || (phrasePtr.Words == null)) {
			Debug.LogWarning("No active phrase to CollectPlayerData");
			zp.RemainingCluePower = -1;
			return;
		}

		zp.RemainingCluePower = HeartManager.Clues.CurPower;
		zp.PuzzleStartHearts = mPuzzleStartHearts;
		zp.PuzzleStartBankBalance = mPuzzleStartMoney;

		zp.PuzzlePermitsBeginFromLoad = PermitBeginFromLoad;

		// remeber which word is active
		int		selectedWordIndex = 0;
		if (PhraseWord.SelectedWord != null) {
			selectedWordIndex = PhraseWord.SelectedWord.PhraseIndex;
		}

		int		wordCount = phrasePtr.Words.Length;
		PlayerData.PuzzleWord[]	words = new PlayerData.PuzzleWord[wordCount];

		// clueCount and choiceCount hold the previous word's lengths so the asserts can check that
		// every word saved has the same number of clues and of choices.
		int		clueCount = -1;
		int		choiceCount = -1;
		for (int i = 0 ; i < wordCount ; ++i) {
			PhraseWord word = phrasePtr.Words[i];
			PlayerData.PuzzleWord	savedWord = new PlayerData.PuzzleWord();
			words[i] = savedWord;

			savedWord.Solved = word.IsSolved;
			savedWord.Revealed = !word.ShouldAutoRequestClue;
			savedWord.ActiveClueType = word.Hints.ActiveDisplayHintType;
			savedWord.ActiveClueIndex = word.Hints.ActiveDisplayIndexOfType;

			// save the hints each word has
			if (word.PermittedHints != null) {
				if (clueCount >= 0) {
					Asserts.Assert(clueCount == word.PermittedHints.Length);	// All same length
				}

				clueCount = word.PermittedHints.Length;
				savedWord.Text = word.Text;
				savedWord.Clues = new PlayerData.ClueOption[clueCount];
				// Each clue is stored with its type, and its ordinal among earlier clues of the
				// same type picks the existing result. For permitted [IMAGE, TWITTER, IMAGE] the
				// ordinals are 0, 0, 1, so the second IMAGE looks up result index 1.
				for (int c = 0 ; c < clueCount ; ++c) {
					savedWord.Clues[c] = new PlayerData.ClueOption();
					savedWord.Clues[c].Type = word.PermittedHints[c].ClueT;
					int sameTypeCount = 0;
					for (int i2 = 0 ; i2 < c ; ++i2) {
						if (savedWord.Clues[i2].Type == savedWord.Clues[c].Type) {
							++sameTypeCount;
						}
					}
					HintResult result = word.Hints.GetExistingResult(savedWord.Clues[c].Type, sameTypeCount);
					savedWord.Clues[c].Purchased = (result != null);
					// Unbought clues are saved with LookupIndex -1 and DisplayType NONE.
					if (savedWord.Clues[c].Purchased) {
						savedWord.Clues[c].LookupIndex = result.XmlLookupIndex;
						savedWord.Clues[c].DisplayType = result.DisplayHType;
					}
					else {
						savedWord.Clues[c].LookupIndex = -1;
						savedWord.Clues[c].DisplayType = HintType.NONE;
					}
				}
			}
			else {
				savedWord.Clues = null;
			}

			if ((word.Eligible != null) && (word.Eligible.Eligible != null)) {
				if (choiceCount >= 0) {
					Asserts.Assert (choiceCount == word.Eligible.Eligible.Length);
				}

				choiceCount = word.Eligible.Eligible.Length;
				EligibleWordList.EligibleWord[] alts = word.Eligible.Eligible;
				savedWord.Choices = new PlayerData.WordChoice[choiceCount];
				for (int j = 0 ; j < choiceCount ; ++j) {
					savedWord.Choices[j] = new PlayerData.WordChoice();
					savedWord.Choices[j].W = alts[j].Word;
					savedWord.Choices[j].State = alts[j].State;
				}
			}
			else {
				savedWord.Choices = null;
			}
		}

		zp.Words = words;

		zp.ActiveWordIndex = selectedWordIndex;

		zp.IsComplete = phrasePtr.IsSolved();

		// With no active freezer list the literal name "NONE" is saved.
		FreezerScrollableList activeList = FreezerInputHandler.curList;
		if (activeList != null) {
			zp.ActiveFreezerListName = activeList.name;
		}
		else {
			zp.ActiveFreezerListName = "NONE";
		}

		if (wordCount > 0) {
			Asserts.Assert(selectedWordIndex < wordCount);
		}
	}

	/// <summary>
	/// Hook for subclasses; this class restores loaded data in SetupPuzzle, GeneratePermittedHints
	/// and the coroutines instead.
	/// </summary>
	public virtual void ApplyPlayerData(PlayerData data) {
	}

	/// <summary>
	/// With loaded data that may be used and a valid saved clue set, the saved types are kept as
	/// they are, so they are neither re-chosen nor sorted, keeping the saved order that
	/// CollectPlayerData's per-type ordinals depend on. Otherwise clues are chosen, the first clue
	/// is ensured and the list is sorted.
	/// </summary>
	public virtual void GeneratePermittedHints(PhraseWord pw, StoryChapterPuzzlePword pword) {
		if ((PData != null) && PermitBeginFromLoad) {
			if (GetExistingPermittedHints(pw, pword)) {
				return;
			}
		}

		pword.PuzzleFirstClue = pword.FirstClueType;

		if (pw.isCommon) {
			pw.PermittedHints = GetCommonClues(pword);
		}
		else {
			pw.PermittedHints = GetNormalClues(pword);
		}

		if (pword.PuzzleFirstClue != HintType.NONE) {
			EnsureFirstClue(pword, pw.PermittedHints);
		}

		SortPermittedHints(pw, pword);
	}

	/// <summary>
	/// Accepts saved clue options only when their count equals the puzzle's clue_count; a missing
	/// or wrong-length set logs an error and returns false, so fresh clues are generated.
	/// </summary>
	protected virtual bool GetExistingPermittedHints(PhraseWord pw, StoryChapterPuzzlePword pword) {
		if (mWorkingPuzzle == null) {
			Debug.LogWarning("No working puzzle for getting existing hints");
			return false;
		}
		int expected = mWorkingPuzzle.clue_count;
		PlayerData.ClueOption[] options = PData.ZProgress.GetClueOptions(pw);
		if (options == null) {
			Debug.LogError("No clues for " + pw.Text);
			return false;
		}
		if (options.Length != expected) {
			Debug.LogError("Wrong clue count for existing word actual=" + options.Length + " vs expected=" + expected);
			return false;
		}

		ClueEquipmentType[] permitted = new ClueEquipmentType[expected];
		for (int i = 0 ; i < expected ; ++i) {
			permitted[i] = HintFactory.GetEquipment(options[i].Type);
		}
		pw.PermittedHints = permitted;
		return true;
	}

	/// <summary>
	/// ORDERED sorts by AvailabilityIndex. Otherwise, when random value exceeds 1/n, slot 0 is
	/// swapped with an index mHintTypeChooser picks after 0 is removed from its choices; with 3
	/// hints that happens on a draw above 0.333. Either way the puzzle's first clue, or the common
	/// hint for a common word, then moves to the front.
	/// </summary>
	public virtual void SortPermittedHints(PhraseWord pw, StoryChapterPuzzlePword pword) {
		if (HintFactory.SortOrder == HintFactory.ClueSortOrder.ORDERED) {
			Array.Sort<ClueEquipmentType>(pw.PermittedHints, 
				delegate(ClueEquipmentType x, ClueEquipmentType y) {
					return x.AvailabilityIndex.CompareTo(y.AvailabilityIndex);
				}
			);
		}
		else if ((pw.PermittedHints != null) && (pw.PermittedHints.Length > 0)) {
			int numOfHints = pw.PermittedHints.Length;

			float chance = UnityEngine.Random.value;
			if (chance > (1f/numOfHints)) {
				mHintTypeChooser.Reset(numOfHints);
				mHintTypeChooser.RemoveChoice(0);
				int chosenHintTypeIndex;
				mHintTypeChooser.Choose(out chosenHintTypeIndex);

				Swap(pw.PermittedHints, 0, chosenHintTypeIndex);
			}
		}

		HintType first = HintType.NONE;
		if (pword != null) {
			first = pword.PuzzleFirstClue;
		}
		if ((first == HintType.NONE) && pw.isCommon) {
			first = HintType.WORD_COMMON_HINT;
		}
		if (first != HintType.NONE) {
			if (!PlaceInFront(pw.PermittedHints, first)) {
				if (pw.PermittedHints.Length > 0) {
					Debug.LogError(first + " not found to place in front on word " + pw.Text + "!");
					Debug.LogError(pw.PermittedHintNames);
				}
				else {
					Debug.Log("No permitted hints for " + pw.Text);
				}
			}
		}
	}

	/// <summary>
	/// Swaps the first clue of the given type into slot 0, sending the old front to the clue's
	/// former slot: [A, B, C] with C first becomes [C, B, A]. Returns false when no clue has that
	/// type.
	/// </summary>
	public static bool PlaceInFront(ClueEquipmentType[] clues, HintType first) {
		for (int i = 0; i < clues.Length; ++i) {
			if (clues[i].ClueT == first) {
				Swap(clues, 0, i);
				return true;
			}
		}
		return false;
	}

	public static void Swap(ClueEquipmentType[] clues, int a, int b) {
		ClueEquipmentType temp = clues[a];
		clues[a] = clues[b];
		clues[b] = temp;
	}

	/// <summary>
	/// Before a puzzle runs, this is the number of captured clues, or 0 when none; afterwards it is
	/// the puzzle's clue_count.
	/// </summary>
	public virtual int GetWordHintCount() {
		if (mWorkingPuzzle == null) {
			return (mClues == null) ?0 :mClues.Length;
		}
		return mWorkingPuzzle.clue_count;
	}

	public ClueEquipmentType[] Clues {
		get {
			return mClues;
		}
	}

	public PowerEquipmentType[] Powers {
		get {
			return mPowers;
		}
	}

	public bool IsClueEquipped(HintType clue) {
		if (mClues == null) {
			return false;
		}
		for (int i = 0 ; i < mClues.Length ; ++i) {
			if (mClues[i].ClueT == clue) {
				return true;
			}
		}
		return false;
	}

	public bool IsPowerEquipped(PowerType power) {
		if (mPowers == null) {
			return false;
		}
		foreach (PowerEquipmentType equip in mPowers) {
			if (equip.PowerT == power) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Zero when there is no manager or current puzzle, which makes GetCommonClues and
	/// GetNormalClues return empty arrays.
	/// </summary>
	public int PuzzleClueCount {
		get {
			if (FlowMgr == null) {
				return 0;
			}
			if (FlowMgr.CurPuzzle == null) {
				return 0;
			}
			return FlowMgr.CurPuzzle.clue_count;
		}
	}

	/// <summary>
	/// Returns the same array when it holds no WORD_COMMON_HINT, otherwise a new array without it;
	/// {IMAGE, COMMON, TWITTER} becomes {IMAGE, TWITTER}.
	/// </summary>
	private HintType[] PermittedWithoutCommonClue(HintType[] list) {
		if ((list == null) || (list.Length == 0)) {
			return list;
		}
		int commonCount = 0;
		foreach (HintType ht in list) {
			if (ht == HintType.WORD_COMMON_HINT) {
				++ commonCount;
			}
		}
		if (commonCount == 0) {
			return list;
		}
		Asserts.Assert(commonCount < 2);
		HintType[] retList = new HintType[list.Length-commonCount];
		int retNdx = 0;
		for (int i2 = 0; i2 < list.Length; ++i2) {
			if (list[i2] == HintType.WORD_COMMON_HINT) {
				continue;
			}
			retList[retNdx] = list[i2];
			++retNdx;
		}
		return retList;
	}

	/// <summary>
	/// Index of the first entry of type t, or -1 when the list is null or lacks it.
	/// </summary>
	private int ClueTypeIndex(HintType[] list, HintType t) {
		if (list == null) {
			return -1;
		}
		for (int i = 0 ; i < list.Length ; ++i) {
			if (list[i] == t) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// When the puzzle's first clue type is missing from the chosen clues, it overwrites the last
	/// slot: [IMAGE, TWITTER] with first clue COMMON becomes [IMAGE, COMMON].
	/// </summary>
	private void EnsureFirstClue(StoryChapterPuzzlePword pword, ClueEquipmentType[] clues) {
		if ((pword.PuzzleFirstClue == HintType.NONE) || (clues == null) || (clues.Length == 0)) {
			return;
		}
		for (int i2 = 0; i2 < clues.Length; ++i2) {
			if (clues[i2].ClueT == pword.PuzzleFirstClue) {
				return;
			}
		}
		Debug.Log("Ensuring first clue " + pword.solution + ": " + pword.PuzzleFirstClue);
		clues[clues.Length-1] = HintFactory.GetEquipment(pword.PuzzleFirstClue);
	}

    /// <summary>
    /// Slot 0 is always the common word hint. With AddTwitterToAll and room left, the
    /// WORD_TWITTER_SEARCH clue takes the next slot and is removed from the chooser; the remaining
    /// slots are filled from the permitted list without the common hint, falling back to the common
    /// hint alone when that list is empty.
    /// </summary>
    public ClueEquipmentType[] GetCommonClues(StoryChapterPuzzlePword pword) {
		int count = PuzzleClueCount;
		HintType[] permit = pword.PermittedClues;
		if (mClueChooser == null) {
			mClueChooser = new ChooseElimination();
		}
		ClueEquipmentType[] retVal = new ClueEquipmentType[count];

		if (count == 0) {
			return retVal;
		}

		int firstPick = 1;
		retVal[0] = HintFactory.GetEquipment(HintType.WORD_COMMON_HINT);

		HintType[] standardClues = PermittedWithoutCommonClue(permit);
		if ((standardClues == null) || (standardClues.Length == 0)) {
			standardClues = new HintType[] {HintType.WORD_COMMON_HINT};
		}
		mClueChooser.Reset(standardClues.Length);

		if (PlayAreaConstants.instance.AddTwitterToAll) {
			if (firstPick < retVal.Length) {
				int twitterNdx = ClueTypeIndex(standardClues, HintType.WORD_TWITTER_SEARCH);
				if (twitterNdx >= 0) {
					mClueChooser.RemoveChoice(twitterNdx);

					retVal[firstPick] = HintFactory.GetEquipment(standardClues[twitterNdx]);
					firstPick++;
				}
			}
		}

		for (int c = firstPick; c < retVal.Length; ++c) {
			int pick;
			mClueChooser.Choose(out pick);

			retVal[c] = HintFactory.GetEquipment(standardClues[pick]);
		}

        return (retVal);
    }

	/// <summary>
	/// Same as GetCommonClues except filling starts at slot 0 and an empty permitted list falls
	/// back to WORD_TWITTER_SEARCH alone.
	/// </summary>
	public ClueEquipmentType[] GetNormalClues(StoryChapterPuzzlePword pword) {
		int count = PuzzleClueCount;
		HintType[] permit = pword.PermittedClues;
		if (mClueChooser == null) {
			mClueChooser = new ChooseElimination();
		}
		ClueEquipmentType[] retVal = new ClueEquipmentType[count];

		if (count == 0) {
			return retVal;
		}

		int firstPick = 0;

		HintType[] standardClues = PermittedWithoutCommonClue(permit);
		if ((standardClues == null) || (standardClues.Length == 0)) {
			standardClues = new HintType[] {HintType.WORD_TWITTER_SEARCH};
		}
		mClueChooser.Reset(standardClues.Length);

		if (PlayAreaConstants.instance.AddTwitterToAll) {
			if (firstPick < retVal.Length) {
				int twitterNdx = ClueTypeIndex(standardClues, HintType.WORD_TWITTER_SEARCH);
				if (twitterNdx >= 0) {
					mClueChooser.RemoveChoice(twitterNdx);

					retVal[firstPick] = HintFactory.GetEquipment(standardClues[twitterNdx]);
					firstPick++;
				}
			}
		}

		for (int c = firstPick; c < retVal.Length; ++c) {
			int pick;
			mClueChooser.Choose(out pick);

			retVal[c] = HintFactory.GetEquipment(standardClues[pick]);
		}

        return (retVal);
    }
	
	/// <summary>
	/// Keeps the length of the captured clues. When none is the common hint, slot 0 becomes the
	/// common hint and copying starts at index 1, so [A, B, C] yields [COMMON, B, C]; otherwise the
	/// clues are copied unchanged.
	/// </summary>
	public ClueEquipmentType[] CommonClues {
		get {
			bool found = false;
			foreach (ClueEquipmentType clue in mClues) {
				if (clue.ClueT == HintType.WORD_COMMON_HINT) {
					found = true;
					break;
				}
			}

			ClueEquipmentType[] retList = new ClueEquipmentType[mClues.Length];

			int startNdx = 0;
			if (!found) {
				retList[0] = HintFactory.GetEquipment(HintType.WORD_COMMON_HINT);
				startNdx = 1;
			}
			for (int i = startNdx ; i < mClues.Length ; ++i) {
				retList[i] = mClues[i];
			}
			return retList;
		}
	}
	
	/// <summary>
	/// Drops the common hint from the captured clues; the length is reduced once, for the first
	/// common hint found.
	/// </summary>
	public ClueEquipmentType[] NormalClues {
		get {
			int count = mClues.Length;
			foreach (ClueEquipmentType clue in mClues) {
				if (clue.ClueT == HintType.WORD_COMMON_HINT) {
					--count;
					break;
				}
			}

			ClueEquipmentType[] retList = new ClueEquipmentType[count];

			int retNdx = 0;
			for (int i = 0 ; i < mClues.Length ; ++i) {
				if (mClues[i].ClueT != HintType.WORD_COMMON_HINT) {
					retList[retNdx] = mClues[i];
					++retNdx;
				}
			}
			return retList;
		}
	}

	/// <summary>
	/// OVERRIDE_NONE and OVERRIDE_POWER keep the player's equipped clues; any other usage takes the
	/// flow's override clues. SetupPuzzle reads this once per puzzle into mClues.
	/// </summary>
	protected virtual ClueEquipmentType[] ClueEquipment {
		get {
			if ((Equipment.Use == EquipmentOverride.Usage.OVERRIDE_NONE) ||
				(Equipment.Use == EquipmentOverride.Usage.OVERRIDE_POWER)) {
				return HintFactory.instance.PlayerEquippedClues;
			}
			else {
				return GetOverrideClues();
			}
		}
	}

	/// <summary>
	/// Each override sets its upgrade level on the object ShallowClone returns, not on the one
	/// GetEquipment returns; levels of zero or below are logged and raised to 1.
	/// </summary>
	protected virtual ClueEquipmentType[] GetOverrideClues() {
		int count = Equipment.ClueOverrides.Length;
		ClueEquipmentType[] retList = new ClueEquipmentType[count];

		for (int i = 0 ; i < count ; ++i) {
			retList[i] = HintFactory.GetEquipment(Equipment.ClueOverrides[i].Hint).ShallowClone() as ClueEquipmentType;
			retList[i].UpgradeLevel = Equipment.ClueOverrides[i].UpgradeLevel;
			if (retList[i].UpgradeLevel <= 0) {
				Debug.Log(string.Format("Illegal upgrade level {0} on clue {1} in flow {2}", 
										retList[i].UpgradeLevel,
										retList[i].ClueT,
										name)
				);
				retList[i].UpgradeLevel = 1;
			}
		}

		return retList;
	}

	/// <summary>
	/// Mirror of ClueEquipment: OVERRIDE_NONE and OVERRIDE_CLUE keep the player's equipped powers.
	/// </summary>
	protected virtual PowerEquipmentType[] PowerEquipment {
		get {
			if ((Equipment.Use == EquipmentOverride.Usage.OVERRIDE_NONE) ||
				(Equipment.Use == EquipmentOverride.Usage.OVERRIDE_CLUE)) {
				return PowerManager.instance.PlayerEquippedPowers;
			}
			else {
				return GetOverridePowers();
			}
		}
	}

	protected virtual PowerEquipmentType[] GetOverridePowers() {
		int count = Equipment.PowerOverrides.Length;
		PowerEquipmentType[] retList = new PowerEquipmentType[count];

		for (int i = 0 ; i < count ; ++i) {
			retList[i] = PowerManager.GetEquipment(Equipment.PowerOverrides[i].Power).ShallowClone() as PowerEquipmentType;
			retList[i].UpgradeLevel = Equipment.PowerOverrides[i].UpgradeLevel;
			if (retList[i].UpgradeLevel <= 0) {
				Debug.Log(string.Format("Illegal upgrade level {0} on power {1} in flow {2}", 
										retList[i].UpgradeLevel,
										retList[i].Power,
										name)
				);
				retList[i].UpgradeLevel = 1;
			}
		}

		return retList;
	}

	/// <summary>
	/// Called from InitializeFlow so canned results used in an earlier puzzle can be handed out
	/// again.
	/// </summary>
	private void ResetCannedResults() {
		if (CannedResults != null) {
			foreach (ResultsCan can in CannedResults) {
				can.Reset();
			}
		}
	}

	/// <summary>
	/// Image searches go to GetImageCannedResult. Other types ask the word for its own result
	/// first, then take the first unused flow result of that type whose target word is unset or
	/// equals the word's text, ignoring case.
	/// </summary>
	public ResultsCan GetCannedResult(HintType ht, PhraseWord word) {
		if (ht == HintType.WORD_IMAGE_SEARCH) {
			return GetImageCannedResult(word);
		}
		if (word != null) {
			ResultsCan word_can = word.GetCannedResult(ht, mHintTypeChooser);
			if (word_can != null) {
				return word_can;
			}
		}
		if (CannedResults != null) {
			foreach (ResultsCan can in CannedResults) {
				if (!can.Used && (can.HType == ht)) {
					if (can.TargetWord == null || string.Compare(can.TargetWord, word.Text, true) == 0) {
						return can;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Opposite order from GetCannedResult: flow-level image results are tried before the word's
	/// own.
	/// </summary>
	public ResultsCan GetImageCannedResult(PhraseWord word) {
		if (CannedResults != null) {
			foreach (ResultsCan can in CannedResults) {
				if (!can.Used && (can.HType == HintType.WORD_IMAGE_SEARCH)) {
					if (can.TargetWord == null || string.Compare(can.TargetWord, word.Text, true) == 0) {
						return can;
					}
				}
			}
		}
		if (word != null) {
			ResultsCan word_can = word.GetCannedResult(HintType.WORD_IMAGE_SEARCH, mHintTypeChooser);
			if (word_can != null) {
				return word_can;
			}
		}

		return null;
	}

	/// <summary>
	/// Marks the word's used results of this type unused, then any used flow result of the type
	/// that targets this word or no word; returns how many were released.
	/// </summary>
	public int UnuseCannedResult(HintType ht, PhraseWord word) {
		int applied = 0;
		List<ResultsCan> results = word.AllUsedResults(ht);
		foreach (ResultsCan result in results) {
			result.Used = false;
			++applied;
		}
		if (CannedResults != null) {
			foreach (ResultsCan can in CannedResults) {
				if (can.Used && (can.HType == ht)) {
					if (can.TargetWord == null || string.Compare(can.TargetWord, word.Text, true) == 0) {
						can.Used = false;
						++applied;
					}
				}
			}
		}
		
		return applied;
	}
}
