/*
 * Shows the candidate words for the currently selected PhraseWord as a scrollable column of
 * magnets. The column starts with an instruction item, preceded by Store and Clues buttons when
 * the hint list is available. Update and OnListActivated compare OwnerWord with
 * PhraseWord.SelectedWord and call SetupListWords. That call either rebuilds every item, or, when
 * the word count is unchanged, reuses the magnets and swaps their text mid-flip through
 * InitiateWordUpdate and UpdateOwnerWord. Scroll positions are saved onto the outgoing PhraseWord
 * and restored from the incoming one. A held magnet is judged by OnHoldComplete and JudgeGuess,
 * which update word states and the owner's guess count.
 */
using System;
using UnityEngine;

public class FreezerEligibleWordList : FreezerScrollableList
{
	public static string NAME = "EligibleWords";
	
	public PhraseWord OwnerWord;
	
	/// <summary>
	/// Parallel to pw.Eligible.Eligible: index i shows words[i], which ScrollToSolved and
	/// UpdateOwnerWord rely on. It is null before the first setup and after ClearList, which makes
	/// the next SetupListWords rebuild instead of reuse.
	/// </summary>
	protected FreezerEligibleWord[] EligibleMagnets;
	
	public Transform WordParent;
	
	/// <summary>
	/// Peak lift of WordParent during the word-change flip, set to 55% of the first magnet's height
	/// in SetupListWords.
	/// </summary>
	private float mBounceHeight;

	/// <summary>
	/// While true, Update leaves the list alone even if the selected word changes; activation and
	/// deactivation both reset it to false.
	/// </summary>
	protected bool mSkipListUpdate;
	
	/// <summary>
	/// Opt-in flag that makes isBusy also scan the magnets; isBusy clears it once no magnet reports
	/// busy.
	/// </summary>
	protected bool mRequiresEwBusyCheck;
	
	// When we just buy a word, or use a reveal token of some kind, we add time to the turn clock, but we don't
	// want the player to be able to immediately guess again, so make some function do this using preventTapAllowance.
	protected bool mPreventTapAllowance;
	
	/// <summary>
	/// Set on activation and cleared by the first Store tap, so at most one store visit starts per
	/// activation.
	/// </summary>
	protected bool mAwaitingResults;
	
	public bool SkipUpdate {
		get { return mSkipListUpdate; }
		set { mSkipListUpdate = value; }
	}

	public bool RequireEwBusyCheck {
		get { return mRequiresEwBusyCheck; }
		set { mRequiresEwBusyCheck = value; }
	}
	
	/// <summary>
	/// Example: with the flag set and one magnet still animating, this returns true and keeps the
	/// flag; on the first call where no magnet is busy the flag is stored as false, and later calls
	/// skip the scan until it is set again.
	/// </summary>
	public override bool isBusy {
		get {
			bool baseBusy = base.isBusy;
			if (baseBusy) {
				return true;
			}
			
			if (mRequiresEwBusyCheck) {
				mRequiresEwBusyCheck = CheckEwBusy();
				return mRequiresEwBusyCheck;
			}
			
			return false;
		}
	}
	
	protected bool CheckEwBusy()
	{
		if (EligibleMagnets == null) return false;
		
		foreach (FreezerEligibleWord eligMag in EligibleMagnets) {
			if (eligMag.isBusy) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool PreventTapAllowance {
		get {
			return mPreventTapAllowance;
		}
		set {
			mPreventTapAllowance = value;
		}
	}
	                                                                         
	protected void Awake()
	{                                                                            
		name = NAME;
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		
		Messenger.Register(typeof(MessagePhraseWordSelected), gameObject);
		Messenger.Register(typeof(MessageFridgeTapClear), gameObject);
	}
	
	private void ValidateWords()
	{
		if (EligibleMagnets == null) return;
		
		for (int i = 0; i < EligibleMagnets.Length; ++i) {
			if (EligibleMagnets[i].MagController == null) {
				Debug.Log(i + " Aaahh!!!");
			}
		}
	}
	
	/// <summary>
	/// Sets AllowTap on every current magnet; it does nothing before the first setup or after
	/// ClearList.
	/// </summary>
	public void AllowTaps()
	{
		if (EligibleMagnets == null) return;
		
		foreach (FreezerEligibleWord curMagnet in EligibleMagnets) {
			curMagnet.AllowTap = true;
		}
	}
	
	public void PreventTaps()
	{
		if (EligibleMagnets == null) return;
		
		foreach (FreezerEligibleWord curMagnet in EligibleMagnets) {
			curMagnet.AllowTap = false;
		}
	}

	/// <summary>
	/// Rebuilds only when the selection has moved and the list is idle, active and not skipping;
	/// the old owner's scroll state is captured first so that word can reopen where it was.
	/// </summary>
	protected override void Update ()
	{
		if (OwnerWord != PhraseWord.SelectedWord) {
			if (!isBusy && isActive && !SkipUpdate) {
				// Store the current scroll position before we update
				if (OwnerWord != null) {
					FreezerInputHandler.instance.CaptureSpringRestoration(this);
				
					OwnerWord.EligibleWord_RestorePositionsSet = true;
					OwnerWord.EligibleWord_SpringRestorePosition = SpringRestorePosition;
					OwnerWord.EligibleWord_FreezerRestorePosition = FreezerRestorePosition;
				}
				SetupListWords(PhraseWord.SelectedWord, false);
			}
		}
		
		base.Update();
	}
	
	/// <summary>
	/// Dropping OwnerWord and EligibleMagnets means the next SetupListWords, even for the same
	/// word, does a full rebuild rather than the flip update.
	/// </summary>
	public override void ClearList()
	{
		base.ClearList();
		
		OwnerWord = null;
		EligibleMagnets = null;

		PlayerScrollDistance = 0.0f;
	}
	
	// It's important to only have one child of WordParent, aside from the main SetupList children,
	// because the call to DestroyAllChildren() will undo the child-parent relationship of any of
	// the existing items.
	private void MakeWordParent()
	{
		WordParent = new GameObject().transform;
		WordParent.name = "WordParent";
		WordParent.parent = transform;
		WordParent.localPosition = Vector3.zero;
		WordParent.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Records the finished scroll on the selected word, which OnListActivated and
	/// InitiateWordUpdate later read back.
	/// </summary>
	public override void OnScrollToComplete()
	{
		PhraseWord pw = PhraseWord.SelectedWord;
		if (pw != null) {
			pw.EligibleWord_RestorePositionsSet = true;
			pw.EligibleWord_SpringRestorePosition = SpringRestorePosition;
			pw.EligibleWord_FreezerRestorePosition = FreezerRestorePosition;
		}
	}
	
	/// <summary>
	/// Sets up with onActivation true, so a word changed while the list was hidden is applied at
	/// once, with no flip animation or text delay.
	/// </summary>
	public override void OnListActivated()
	{
		mAwaitingResults = true;
		
		// Need to do this here because we can do a page turn in the background.
		if (OwnerWord != PhraseWord.SelectedWord) {
			PhraseWord pw = PhraseWord.SelectedWord;
			SetupListWords(pw, true);
	
			// SetupListWords logs and returns on a null word, so pw is checked for null here
			// before it is read.
			if (pw != null && pw.EligibleWord_RestorePositionsSet) {
				FirstScrollApplied = true;
				SpringRestorePosition = pw.EligibleWord_SpringRestorePosition;
				FreezerRestorePosition = pw.EligibleWord_FreezerRestorePosition;
			} else {
				FirstScrollApplied = false;
			}
		}
	
		// When PreventTapAllowance is set, activation leaves each magnet's AllowTap unchanged.
		if (!PreventTapAllowance) {
			AllowTaps();
		}
		
		SkipUpdate = false;
		base.OnListActivated();
	}
	
	public override void OnListDeactivated()
	{
		// Store the current scroll position so if we change words, it gets carried over to the next word
		if (OwnerWord != null) {
			OwnerWord.EligibleWord_RestorePositionsSet = true;
			OwnerWord.EligibleWord_SpringRestorePosition = SpringRestorePosition;
			OwnerWord.EligibleWord_FreezerRestorePosition = FreezerRestorePosition;
		}
		
		SkipUpdate = false;
	}
	
	protected override void SetSpringPosition (float z)
	{
		base.SetSpringPosition (z);
	}
	
	/// <summary>
	/// The param must be the held FreezerEligibleWord; without persistent hearts the guess is
	/// refused with a denied sound and the heart interrupt instead of being judged.
	/// </summary>
	public override void OnHoldComplete (object param)
	{
		base.OnHoldComplete (param);
		
		FreezerEligibleWord word = param as FreezerEligibleWord;
		if (word == null) {
			Debug.LogError("Passed non-string input parameter");
			return;
		}
		
		if (HeartManager.HasPersistentHearts) {
			JudgeGuess (word);
		} else {
			AudioMixer.Play("ActionDenied");
			HeartManager.instance.DoNoHeartInterrupt();
		}
	}
	                                                   
	/// <summary>
	/// A wrong guess grays the magnet, marks its word GUESSED_WRONG and adds one to
	/// IncorrectGuesses; a right one marks it GUESSED_RIGHT and solves the owner.
	/// MessagePlayerGuess is created before any of these state changes.
	/// </summary>
	private void JudgeGuess(FreezerEligibleWord word)
	{                                                                    
		string textData = word.text;
		bool correctGuess = OwnerWord.PerfectMatch(textData);
		new MessagePlayerGuess(correctGuess, textData, OwnerWord);
		
		Debug.Log ( String.Format("Guessing \"{0}\" ({1})", textData, correctGuess ? "Correct" : "Incorrect"));
		
		if (!correctGuess) {
			word.WrongAnswerAnimation();
			word.Permanence = ColorPermanence.GRAY;
			word.AssociatedWord.State = EligibleWordList.PlayState.GUESSED_WRONG;
			OwnerWord.IncorrectGuesses += 1;
			AudioMixer.Play("WrongAnswer");
		} else {
			word.WordSolvedAnimation();
			word.AssociatedWord.State = EligibleWordList.PlayState.GUESSED_RIGHT;

			OwnerWord.MarkSolved();
		}
	
		// Only the Solved and Culled words stay active after a Guess.
		foreach (FreezerEligibleWord curWord in EligibleMagnets) {
			// On a correct guess, every other word whose FlexibleState is true becomes CULLED;
			// each magnet, the guessed one included, then gets a delayed border deactivation and a
			// color refresh for its new state.
			if (correctGuess && curWord != word && curWord.AssociatedWord.FlexibleState) {
				curWord.AssociatedWord.State = EligibleWordList.PlayState.CULLED;
			}
			curWord.DelayedDeactivateBorder();
			curWord.UpdateMagnetColorPermanence();
		}
	}
	
	/// <summary>
	/// Builds the list right away only when no magnets exist yet; once built, word changes are left
	/// to Update and OnListActivated.
	/// </summary>
	private void _PhraseWordSelected(MessagePhraseWordSelected msg)
	{
		if (EligibleMagnets == null) {
			SetupListWords(msg.Word, true);
		}
	}
	
	/// <summary>
	/// Clears instructions on every magnet; does nothing before the first setup.
	/// </summary>
	private void _FridgeTapClear(MessageFridgeTapClear msg)
	{
		if (EligibleMagnets != null) {
			foreach (FreezerEligibleWord eligMag in EligibleMagnets) {
				eligMag.ClearInstructions();
			}
		}
	}
	
	private void OnSelectWordsTapped(object o)
	{
		FreezerInputHandler.OrderTo(FreezerPhraseWordList.NAME);
	}
	
	/// <summary>
	/// Only a tap while mAwaitingResults is set starts the transition; OnResultsReceived clears the
	/// flag on every call, so later taps do nothing until OnListActivated sets it again.
	/// </summary>
	private void OnVisitStore(object o)
	{
		if (mAwaitingResults) {
			// A random side is chosen; the phrase input leaves with the movement mode whose value
			// is 1 minus the sink's, and DoStoreVisit hands the same sink to StoreManager.
			SinkDir sink = MathUtils.RandBool ? SinkDir.SINK_LEFT : SinkDir.SINK_RIGHT;

			MagnetMaker.FridgePhrase.PhraseInput.Layout.TransitionOut((SinkAnimation.MovementMode) (1 - (int) sink));
			StartCoroutine(DoStoreVisit(sink));
		}
		
		OnResultsReceived();
	}
	
	private System.Collections.IEnumerator DoStoreVisit(SinkDir sink)
	{
		// Opens the store a quarter of the way through the freezer sink's transit-out time, e.g.
		// after 0.25 s when that time is 1 s.
		yield return new WaitForSeconds(FridgeFreezerInput.FreezerSink.TransitOutTime * 0.25f);
		StoreManager.viewSink = sink;
		StoreManager.isViewing = true;
	}
		
	private void OnResultsReceived()
	{
		mAwaitingResults = false;
	}
	
	
	private void OnPurchaseHintsTapped(object o)
	{
		FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
	}
	
	/// <summary>
	/// Example: moving from a word with 6 candidates to another with 6 reuses the magnets through
	/// InitiateWordUpdate, and OwnerWord only changes when UpdateOwnerWord runs; moving to one with
	/// 5 destroys all children and builds new items.
	/// </summary>
	public void SetupListWords(PhraseWord pw, bool onActivation)
	{
		if (pw == OwnerWord) return;
		
		if (pw == null || pw.Eligible == null) {
			Debug.LogError("Unable to Setup FreezerEligibleWordList with null eligible words");
			return;
		}
		
		EligibleWordList.EligibleWord[] words = pw.Eligible.Eligible;
		
		if (EligibleMagnets != null && EligibleMagnets.Length == words.Length) {
			InitiateWordUpdate(pw, onActivation);
			return;
		} 
		
		DestroyAllChildren();
		MakeWordParent();

		OwnerWord = pw;
		Transform thisTx = transform;
		
		string[] eligStrings = new string[words.Length];
		for (int i = 0; i < words.Length; ++i) {
			eligStrings[i] = words[i];
		}
		
		// Read before EligibleMagnets is replaced: only the first build deactivates all children
		// at the end.
		bool isInit = EligibleMagnets == null;
		
		// The Store button is shown by default when there is no current GameFlow, and a flow can
		// turn it off; neither button appears unless the hint list is available in the gameplay
		// order.
		bool addStoreButton = true;
		GameFlow gf = GameStateManager.GameFlow.CurFlow;
		if (gf != null) {
			addStoreButton = gf.AddStoreButtonToLists;
		}
		
		FreezerPlainMagnet[] leftTopMagnets;
		FreezerOrder gameOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		
		if (gameOrder.GetList(FreezerWordHintList.NAME).Available) {
			if (addStoreButton) {
				leftTopMagnets = FreezerPlainMagnet.CreateInstances( new string[] {"Store", "Clues"}, MagnetMaker.Freezer.RedMagnet, thisTx);
				leftTopMagnets[0].OnMagnetTap = OnVisitStore;
				leftTopMagnets[1].OnMagnetTap = OnPurchaseHintsTapped;	
			} else {
				leftTopMagnets = FreezerPlainMagnet.CreateInstances( new string[] {"Clues"}, MagnetMaker.Freezer.RedMagnet, thisTx);
				leftTopMagnets[0].OnMagnetTap = OnPurchaseHintsTapped;	
			}
			
		} else {
			leftTopMagnets = new FreezerPlainMagnet[0];
		}
		
		//instantiate the instruction item and the actual magnet words
		FreezerInstructionItem instMagnet = Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
		instMagnet.SetupInstructions(new string[]{"Solve", "the mystery word"}, thisTx, MagnetMaker.Freezer.InstructionTextScale);
		
		EligibleMagnets = FreezerEligibleWord.CreateInstances (eligStrings, MagnetMaker.Freezer.Colors[pw.PhraseIndex], this, thisTx);
		
		// Item order is top buttons, instruction, then words; the +1 is the instruction. Example:
		// Store, Clues and 5 words give 8 slots, with 0–1 for the buttons, 2 for the instruction
		// and 3–7 for the words.
		FreezerScrollItem[] leftMagnets = new FreezerScrollItem[leftTopMagnets.Length + EligibleMagnets.Length + 1];
		
		int curNdx = 0;
		
		for (; curNdx < leftTopMagnets.Length; ++curNdx) {
			leftMagnets[curNdx] = leftTopMagnets[curNdx];
		}
		
		leftMagnets[curNdx] = instMagnet;
		++curNdx;
		
		for (int i = 0, eligCount = 0; i < EligibleMagnets.Length; ++i, ++curNdx, ++eligCount) {
			leftMagnets[curNdx] = EligibleMagnets[i];
			// Parenting only the words under WordParent lets BounceWordParent lift them together
			// while the buttons and instruction stay put.
			EligibleMagnets[i].transform.parent = WordParent;
			EligibleMagnets[i].AssociatedWord = words[i];
			EligibleMagnets[i].UpdateGuessMadeMark();
		}

		mBounceHeight = EligibleMagnets[0].magnetHeight * 0.55f;
		
		SetupList(leftMagnets, null, 0.0f);
		SetToScrollToTop();
				
		if (isInit) {
			DeactivateAllChildren();
		}
	}
	
	private void InitiateWordUpdate(PhraseWord pw, bool onActivation)
	{
		// With onActivation false the text swap waits half the flip time, the midpoint of the 360°
		// turn; e.g. a 0.6 s flip swaps at 0.3 s.
		float delay = onActivation ? 0.0f : MagnetMaker.TextMagParams.ChangeWordFlipTime * 0.5f;

		StartCoroutine(UpdateOwnerWord(delay));

		if (!onActivation) {	
			float realFlipTime = MagnetMaker.TextMagParams.ChangeWordFlipTime;
			
			foreach (FreezerEligibleWord eligMag in EligibleMagnets) {
				iTween.RotateAdd(eligMag.gameObject, 
					iTween.Hash("x", 360, "time", realFlipTime, "space", Space.Self, 
					"easeType", iTween.EaseType.easeInOutQuad));
				
				eligMag.ClearInstructions();
				eligMag.WithdrawInstructions();
				eligMag.DeactivateBorder();
			}
			
			AudioMixer.Play("TileFlip", realFlipTime * 0.1f);
			
			// Drives BounceWordParent with s going from 0 to 1 over the flip time.
			iTween.ValueTo(WordParent.gameObject,
				iTween.Hash("from", 0, "to", 1, "time", realFlipTime, "easetype", iTween.EaseType.linear,
				"onupdate", "BounceWordParent", "onupdatetarget", gameObject));
			
			// Marks busy for the whole flip, so Update cannot start another change while it runs.
			Asserts.Assert(!isBusy);                                                      
			MarkBusy(realFlipTime);
		}
		
		// Only for an active, unsolved word outside activation: scroll to the saved spring z if
		// one was recorded, otherwise call ScrollTo with 0.
		if (!onActivation && isActive && 
			!pw.IsSolved) {
			

			if (pw.EligibleWord_RestorePositionsSet) {
				CompleteScrollTo(pw.EligibleWord_SpringRestorePosition.z);
			} else {
				this.ScrollTo<FreezerEligibleWord>(0);
			}
		}

	}
	
	/// <summary>
	/// Turns the 0–1 tween value into a rise and fall: s is doubled, folded at 1, then
	/// square-rooted. With mBounceHeight 1, s=0.25 gives 0.5 and height about 0.71; s=0.5 gives the
	/// peak of 1; s=1 returns to 0.
	/// </summary>
	private void BounceWordParent(float s)
	{
		s *= 2.0f;
		if (s > 1.0f) {
			s = 2.0f - s;
		}
		float height = mBounceHeight * Mathf.Sqrt(s);
		WordParent.localPosition = new Vector3(0.0f, height, 0.0f);
	}
	
	/// <summary>
	/// Word states are read by the same index as EligibleMagnets. With no solved word it scrolls to
	/// top only if no restored scroll was applied, and with no selected word it always goes to top.
	/// </summary>
	public void ScrollToSolved()
	{
		PhraseWord words = PhraseWord.SelectedWord;
		if (words == null) {
			SetToScrollToTop();
			return;
		}
		
		EligibleWordList.EligibleWord[] ewords = words.Eligible.Eligible;
		
		for (int i = 0; i < EligibleMagnets.Length; ++i) {
			if (ewords[i].State == EligibleWordList.PlayState.GUESSED_RIGHT) {
				CompleteScrollTo(EligibleMagnets[i]);
				return;
			}
		}
		
		if (!FirstScrollApplied) {
			SetToScrollToTop();
		}
	}
	
	/// <summary>
	/// Uses PhraseWord.SelectedWord as it is after the delay, not the word passed to
	/// InitiateWordUpdate, and waits frame by frame for the first magnet's MagController before
	/// writing any text.
	/// </summary>
	private System.Collections.IEnumerator UpdateOwnerWord(float delay)
	{
		if (delay > 0.0f) {
			yield return new WaitForSeconds(delay);
		}
		
		PhraseWord pw = PhraseWord.SelectedWord;
		OwnerWord = pw;
		
		EligibleWordList.EligibleWord[] ew = pw.Eligible.Eligible;
		
		if (EligibleMagnets.Length > 0) {
			while(EligibleMagnets[0].MagController == null) {
				yield return new WaitForEndOfFrame();
			}
		}

		for (int i = 0; i < EligibleMagnets.Length; ++i) {
			if (EligibleMagnets[i].MagController != null) {
				EligibleMagnets[i].MagController.textContents.text = ew[i].Word;
			} else {
				Debug.LogError("EligibleMagnets told to UpdateOwnerWord before MagController properly initialized!");
			}
		}
		
		// Meshes come from the color entry at the new word's PhraseIndex, so reused magnets take
		// on that phrase's colors.
		int ndx = pw.PhraseIndex;
		Mesh colorMesh = MagnetMaker.Freezer.Colors[ndx].ColorMeshAsset;
		Mesh grayMesh = MagnetMaker.Freezer.Colors[ndx].GrayscaleMeshAsset;
		for (int i = 0; i < EligibleMagnets.Length; ++i) {
			ColoredMagnet cm = EligibleMagnets[i].Magnet as ColoredMagnet;
			cm.ColorMeshAsset = colorMesh;
			cm.GrayscaleMeshAsset = grayMesh;
			
			EligibleMagnets[i].AssociatedWord = ew[i];
			EligibleMagnets[i].UpdateMagnetColorPermanence();
			cm.UpdateMesh();
			
			EligibleMagnets[i].UpdateGuessMadeMark();
			
			// Each solved word triggers CompleteScrollTo, so with several the last one issues the
			// final scroll.
			if (ew[i].State == EligibleWordList.PlayState.GUESSED_RIGHT) {
				CompleteScrollTo(EligibleMagnets[i]);
			}
		}
	}
}
