/*
 * Shows a scrollable list of hint notices for the selected phrase word, and lets the player buy or
 * switch to a hint by holding a notice. When the list activates or the selected word changes,
 * UpdateHintLabels binds the list to that word. UpdateNoticeTypes then gives each notice a
 * permitted hint type and its index among same-typed notices, and existing hint results mark
 * notices purchased. Scroll positions are saved on the owning PhraseWord when the list is
 * deactivated, scrolled or left for another word, and restored when that word returns.
 * MakeOverride and RemoveOverride temporarily disable the word lists in the gameplay order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreezerWordHintList : FreezerScrollableList
{
	/// <summary>
	/// The word whose hints are currently shown; null until the list is bound.
	/// </summary>
	public PhraseWord OwnerWord;
	/// <summary>
	/// Parallel to Notices: the hint type assigned to each notice index, or NONE when unassigned.
	/// </summary>
	public HintType[] NoticeTypes;

	public FreezerHintNotice[] Notices;

	/// <summary>
	/// While true, Update does not rebind the list to a newly selected word.
	/// </summary>
	public bool SuspendUpdate = false; // owner can suspend update clobbering
	/// <summary>
	/// Returning true claims the purchase, and reportPurchaseMade then becomes HandleHintPurchase's
	/// result.
	/// </summary>
	public delegate bool CluePurchaseIntercept(FreezerHintNotice notice, out bool reportPurchaseMade);
	public CluePurchaseIntercept ClueIntercept;

	private bool mOverride = false;
	private bool mPhraseWordsAvailable;
	private bool mEligibleWordsAvailable;

	/// <summary>
	/// Set when an owned list is activated and cleared by OnResultsReceived; OnVisitStore plays its
	/// transition only while this is set.
	/// </summary>
	protected bool mAwaitingResults = false;

	#region Initialization

	/// <summary>
	/// Hides the base NAME; Awake uses it as the GameObject name.
	/// </summary>
	public static new string NAME = "WordHints";

	protected void Awake()
	{
		base.name = NAME;
	}

	protected override void Start()
	{
		base.Start();

		// Every assigned type starts as NONE.
		for (int i = 0; i < NoticeTypes.Length; i++)
		{
			NoticeTypes[i] = HintType.NONE;
		}

		// Each message type here has a matching underscore-prefixed handler in the Event Responses
		// region.
		Messenger.Register(typeof(MessagePhraseWordSelected), base.gameObject);
		Messenger.Register(typeof(MessageHeartUsed), gameObject);
		Messenger.Register(typeof(MessageBounceCostHearts), gameObject);
		Messenger.Register(typeof(MessageFridgeTapClear), gameObject);
		Messenger.Register(typeof(MessageHintApplied), gameObject);
	}

	#endregion Initialization

	#region Update, Activation, Display

	protected override void Update()
	{
		// Rebinds only when the selected word differs and the list is idle, active and not
		// suspended. The previous owner's positions are saved first, so returning to that word
		// restores its scroll.
		if (OwnerWord != PhraseWord.SelectedWord && !SuspendUpdate && !isBusy && isActive)
		{
			if (OwnerWord != null)
			{
				FreezerInputHandler.instance.CaptureSpringRestoration(this);
				OwnerWord.Hints_RestorePositionSet = true;
				OwnerWord.Hints_SpringRestorePosition = this.SpringRestorePosition;
				OwnerWord.Hints_FreezerRestorePosition = this.FreezerRestorePosition;
			}

			// UpdateHintLabels replaces OwnerWord, so the save above must come before this call.
			UpdateHintLabels(PhraseWord.SelectedWord, false);
		}
		base.Update();
	}

	public override void DeactivateAllChildren()
	{
		base.DeactivateAllChildren(); // deactivate labels, etc
	}

	public override void ActivateAllChildren()
	{
		base.ActivateAllChildren();
		// ClearList sets Notices to null, so activation can happen with no notices.
		if (Notices == null)
		{
			return;
		}
		foreach (var notice in Notices)
		{
			notice.ClearBorder();
		}
	}

	/// <summary>
	/// After this, Notices is null, which the message handlers check for.
	/// </summary>
	public override void ClearList()
	{
		base.ClearList();
		OwnerWord = null;

		Notices = null;
		NoticeTypes = null;
		PlayerScrollDistance = 0;
	}

	public override void OnScrollToComplete()
	{
		// Positions go to the selected word, which may differ from OwnerWord.
		PhraseWord pw = PhraseWord.SelectedWord;
		if (pw != null)
		{
			pw.Hints_RestorePositionSet = true;
			pw.Hints_SpringRestorePosition = SpringRestorePosition;
			pw.Hints_FreezerRestorePosition = FreezerRestorePosition;
		}
	}

	/// <summary>
	/// Binds to the selected word outside the mouse house flow. For a different word, it rebinds
	/// and takes that word's saved scroll positions, or asks for a fresh first scroll if none were
	/// saved. For the same word, it only refreshes the notice types.
	/// </summary>
	public override void OnListActivated()
	{
		if (OwnerWord == null)
		{
			// Can only use selected word if we're not in mouse house
			GameFlow flow = GameStateManager.GameFlow.CurFlow;
			if (flow.GetType() != typeof(MouseHouseFlow))
			{
				OwnerWord = PhraseWord.SelectedWord;
			}
		}
		if (OwnerWord != null)
		{
			mAwaitingResults = true;

			if (OwnerWord != PhraseWord.SelectedWord)
			{
				UpdateHintLabels(PhraseWord.SelectedWord, true);
				if (PhraseWord.SelectedWord != null && PhraseWord.SelectedWord.Hints_RestorePositionSet)
				{
					FirstScrollApplied = true;
					SpringRestorePosition = PhraseWord.SelectedWord.Hints_SpringRestorePosition;
					FreezerRestorePosition = PhraseWord.SelectedWord.Hints_FreezerRestorePosition;
				}
				else
				{
					FirstScrollApplied = false;
				}
			}
			else
			{
				UpdateNoticeTypes(OwnerWord, true);
			}
		}

		// Base activation lays out and activates labels, so the notices must be updated first.
		base.OnListActivated();  // after update call, since this activates labels and layout
	}

	public override void OnListDeactivated()
	{
		if (OwnerWord != null)
		{
			OwnerWord.Hints_RestorePositionSet = true;
			OwnerWord.Hints_SpringRestorePosition = SpringRestorePosition;
			OwnerWord.Hints_FreezerRestorePosition = FreezerRestorePosition;
		}
	}

	/// <summary>
	/// Keeps the owner's saved spring depth in step, so a later restore uses the latest z.
	/// </summary>
	protected override void SetSpringPosition(float z)
	{
		base.SetSpringPosition(z);

		if (OwnerWord != null)
		{
			OwnerWord.Hints_SpringRestorePosition.z = z;
		}
	}

	#endregion Update, Activation, Display

	#region Override

	public bool IsOverride { get { return this.mOverride; } }

	/// <summary>
	/// Saves whether the eligible and phrase word lists are available, disables both, then enters
	/// input override. The mOverride guard stops a second call from overwriting the saved values
	/// with false.
	/// </summary>
	public void MakeOverride()
	{
		if (mOverride)
		{
			return;
		}
		FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		mEligibleWordsAvailable = order.GetList(FreezerEligibleWordList.NAME).Available;
		mPhraseWordsAvailable = order.GetList(FreezerPhraseWordList.NAME).Available;
		order.GetList(FreezerEligibleWordList.NAME).Available = false;
		order.GetList(FreezerPhraseWordList.NAME).Available = false;
		mOverride = true;
		FridgeFreezerInput.MakeOverride(FreezerInputHandler.instance, null);
	}

	/// <summary>
	/// Restores the saved availability; does nothing unless MakeOverride ran.
	/// </summary>
	public void RemoveOverride()
	{
		if (!mOverride)
		{
			return;
		}
		FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		order.GetList(FreezerEligibleWordList.NAME).Available = mEligibleWordsAvailable;
		order.GetList(FreezerPhraseWordList.NAME).Available = mPhraseWordsAvailable;
		mOverride = false;
		FridgeFreezerInput.RemoveOverride(FreezerInputHandler.instance);
	}

	#endregion Override

	#region Generating Hints

	/// <summary>
	/// For notice index ndx, the type comes from pw.PermittedType(ndx), and its index of type
	/// counts earlier notices already set to that type. For types A, A, B the counts are 0, 1, 0.
	/// </summary>
	private void UpdateNoticeTypes(PhraseWord pw, bool onActivation)
	{
		if (pw == null)
		{
			return;
		}

		bool asynchSetup = false; // asynchronous setup

		for (int ndx = 0; ndx < Notices.Length; ndx++)
		{
			FreezerHintNotice notice = Notices[ndx];

			HintType ht = pw.PermittedType(ndx);

			// Tally how many of this type we've had so far
			int countOfThisType = 0;
			for (int i = 0; i < ndx; i++)
			{
				if (Notices[i].HType == ht)
				{
					++countOfThisType;
				}
			}

			if (notice != null)
			{
				// Earlier notices were already set in this pass, so their HType reflects the new
				// types when counted.
				asynchSetup |= notice.SetToType(pw, ht, countOfThisType, onActivation);
			}

			NoticeTypes[ndx] = ht;
		}

		// Update NoticeTypes to be same lengths as permittedTypes
		for (int ndx = pw.PermittedHints.Length; ndx < NoticeTypes.Length; ndx++)
		{
			UnityEngine.Debug.Log("Setting " + ndx + " to none");
			NoticeTypes[ndx] = HintType.NONE;
		}

		// If any notice reported asynchronous setup, the list is marked busy for the notice flip
		// time.
		if (asynchSetup)
		{ // Do the little slide so we won't see them swap
			this.MarkBusy(MagnetMaker.Freezer.HintNoticeFlipTime);
		}
	}

	// can have more notices than permitted types
	private void UpdateHintLabels(PhraseWord pw, bool onActivation)
	{
		// The same owner means there is nothing to rebind, and a null word is rejected with
		// OwnerWord left unchanged.
		if (pw == OwnerWord)
		{
			return;
		}

		if (pw == null)
		{
			Debug.LogError("Unable to Setup WordHintList with null phrase word");
			return;
		}
		// Set before UpdateNoticeTypes so later checks see the new owner.
		OwnerWord = pw;

		UpdateNoticeTypes(pw, onActivation);

		for (int ndx = 0; ndx < Notices.Length; ndx++)
		{
			FreezerHintNotice notice = Notices[ndx];

			HintResult hint = null;

			// With a clue override, the first existing result of the type is used whatever the
			// notice's index.
			if (pw.HasClueOverride)
			{
				// We don't care about the index on a web page.
				hint = pw.Hints.GetFirstExistingResult(notice.HType);
			}
			else
			{
				hint = pw.Hints.GetExistingResult(notice.HType, notice.IndexOfType);
			}

			UpdateHintNotice(notice, hint);
		}

	}

	/// <summary>
	/// Builds nHints notices and lists only them, with labels hidden, offset by zOffset, scrolled
	/// to zero and left inactive.
	/// </summary>
	public void LayoutForMouseHouse(int nHints, float zOffset)
	{
		CreateHints(nHints);
		FreezerScrollItem[] fsi = new FreezerScrollItem[Notices.Length];
		int ndx = 0;
		for (int i = 0; i < Notices.Length; i++)
		{
			fsi[ndx] = Notices[i];
			Notices[i].ShowLabels = false;
			++ndx;
		}
		SetupList(fsi, null, zOffset);
		mFirstScrollApplied = true;
		SetToZero();
		DeactivateAllChildren();
	}

	/// <summary>
	/// Assigns types directly without a phrase word, so types needs at least as many entries as
	/// Notices. When descriptions has an entry for a notice, it replaces the first laid-out
	/// description line.
	/// </summary>
	public void UpdateHintLabels(HintType[] types, string[] descriptions)
	{
		for (int ndx = 0; ndx < Notices.Length; ndx++)
		{
			FreezerHintNotice notice = Notices[ndx];

			HintType ht = types[ndx];

			// Tally how many of this type we've had so far
			int countOfThisType = 0;
			for (int i = 0; i < ndx; i++)
			{
				if (Notices[i].HType == ht)
				{
					++countOfThisType;
				}
			}

			if (notice != null)
			{
				notice.SetToType(null, ht, countOfThisType, true);
			}

			if (notice.LaidOutDescription != null && notice.LaidOutDescription.Length > 0 && descriptions != null && ndx < descriptions.Length)
			{
				notice.LaidOutDescription[0] = descriptions[ndx];
				notice.ResetNoticeText();
			}

			NoticeTypes[ndx] = ht;
		}
		mFirstScrollApplied = true;
		SetToZero();
	}

	/// <summary>
	/// Costs map one to one onto Notices by index.
	/// </summary>
	public void SetNoticeCosts(int[] cost)
	{
		Asserts.Assert(cost.Length == Notices.Length);
		for (int i = 0; i < Notices.Length; i++)
		{
			Notices[i].Cost = cost[i];
		}
	}

	private void OnSelectWordsTapped(object o)
	{
		FreezerInputHandler.OrderTo(FreezerPhraseWordList.NAME);
	}

	private void OnSolveTapped(object o)
	{
		FreezerInputHandler.OrderTo(FreezerEligibleWordList.NAME);
	}

	/// <summary>
	/// While results are awaited, it picks a random side, slides the phrase layout out that way and
	/// opens the store after a delay. The wait flag is cleared either way.
	/// </summary>
	private void OnVisitStore(object o)
	{
		if (mAwaitingResults)
		{
			SinkDir exit = MathUtils.RandBool ? SinkDir.SINK_RIGHT : SinkDir.SINK_LEFT;
			FridgePhraseLayout layout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
			layout.TransitionOut(exit == SinkDir.SINK_LEFT ? SinkAnimation.MovementMode.LEFT : SinkAnimation.MovementMode.RIGHT);
			StartCoroutine(DoStoreVisit(exit));
		}
		OnResultsReceived();
	}

	IEnumerator DoStoreVisit(SinkDir sink)
	{
		// Waits a quarter of the freezer sink's transit-out time, so the store opens while the
		// phrase is still leaving.
		yield return new WaitForSeconds(FridgeFreezerInput.FreezerSink.TransitOutTime * 0.25f);

		StoreManager.viewSink = sink;
		StoreManager.isViewing = true;
	}

	private void OnResultsReceived()
	{
		mAwaitingResults = false;
	}

	#endregion Generating Hints

	#region Event Responses

	/// <summary>
	/// Unpurchased notices go through HandleHintPurchase, while purchased ones just switch lists. A
	/// MessageHintApplied is created only when handled is true.
	/// </summary>
	public override void OnHoldComplete(object param)
	{
		base.OnHoldComplete(param);
		FreezerHintNotice notice = param as FreezerHintNotice;
		if (notice == null)
		{
			Debug.LogError("Passed non-FreezerHintNotice input parameter");
			return;
		}
		Asserts.Assert(notice);

		bool handled = true; // assume success
		bool isClueOrBought = false;
		if (!notice.Purchased)
		{
			isClueOrBought = true;
			handled = HandleHintPurchase(notice);
		}
		else
		{ // commit to switch job
			SwitchToHint(notice);
		}

		if (handled)
		{
			if (OwnerWord.StoryWord == null)
			{
				new MessageHintApplied(OwnerWord, notice.HType, isClueOrBought, notice.IndexOfType, false);
			}
			else
			{
				// For story words with a clue override, the index sent is the notice's position
				// among the hint notices in mItems, skipping magnets and the instruction item.
				// With items Store, Solve, instruction, A, B, notice B gives 1.
				int indexMod = notice.IndexOfType;
				if (OwnerWord.HasClueOverride)
				{
					int hintIndex = 0;
					for (int i = 0; i < mItems.Length; i++)
					{
						FreezerHintNotice hint = mItems[i] as FreezerHintNotice;
						if (hint != null)
						{
							if (notice == hint)
							{
								indexMod = hintIndex;
								break;
							}
							++hintIndex;
						}
					}
				}

				new MessageHintApplied(OwnerWord, notice.HType, OwnerWord.StoryWord.OverrideClue, isClueOrBought, indexMod, false);
			}
		}
	}

	/// <summary>
	/// Notices are created and laid out once, the first time a word is selected while the list has
	/// no items.
	/// </summary>
	private void _PhraseWordSelected(MessagePhraseWordSelected msg)
	{
		if (this.Items == null)
		{
			this.CreateHints();
			this.LayoutHints();
		}
	}

	private void _HeartUsed(MessageHeartUsed msg)
	{
		if (Notices == null)
		{
			return;
		}

		for (int i = 0; i < Notices.Length; i++)
		{
			Notices[i].UpdateAffordability();
		}
	}

	private void _BounceCostHearts(MessageBounceCostHearts msg)
	{
		if (Notices == null)
		{
			return;
		}

		for (int i = 0; i < Notices.Length; i++)
		{
			Notices[i].BounceCluePower(false);
		}
	}

	private void _FridgeTapClear(MessageFridgeTapClear msg)
	{
		if (Notices != null)
		{
			foreach (FreezerHintNotice notice in Notices)
			{
				if (notice != null)
				{
					notice.ClearInstructions();
				}
			}
		}
	}

	/// <summary>
	/// Only auto clues mark notices purchased. The scan stops at the first inactive notice or at
	/// the first notice matching type and index.
	/// </summary>
	private void _HintApplied(MessageHintApplied msg)
	{
		if (!msg.IsAutoClue || Notices == null)
		{
			return;
		}

		foreach (FreezerHintNotice notice in Notices)
		{
			if (!notice.gameObject.activeInHierarchy)
			{
				break;
			}
			if (notice.HType == msg.Hint && notice.IndexOfType == msg.IndexOfType)
			{
				if (!notice.Purchased)
				{
					notice.Purchased = true;
				}
				break;
			}
		}
	}

	#endregion Event Responses

	#region Data Initialization / Layout

	/// <summary>
	/// A negative count takes the current flow's word hint count. Every notice is instantiated from
	/// the web search hint prefab, and SetToType later sets the type it shows.
	/// </summary>
	private void CreateHints(int nHints = -1)
	{
		if (nHints < 0)
		{
			nHints = GameStateManager.GameFlow.CurFlow.GetWordHintCount();
		}

		NoticeTypes = new HintType[nHints];
		for (int i = 0; i < nHints; i++)
		{
			NoticeTypes[i] = HintType.NONE;
		}

		Notices = new FreezerHintNotice[NoticeTypes.Length];
		for (int ndx = 0; ndx < NoticeTypes.Length; ndx++)
		{
			Transform n = UnityEngine.Object.Instantiate(MagnetMaker.HintPrefab(HintType.WORD_WEB_SEARCH)) as Transform;
			Notices[ndx] = n.GetComponent<FreezerHintNotice>();
		}
	}

	private void LayoutHints()
	{
		Transform parentTx = this.transform;

		// Setup some visuals
		FreezerInstructionItem instruct = UnityEngine.Object.Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
		instruct.SetupInstructions(new string[] { "Look for clues on the", "internet" }, parentTx, MagnetMaker.Freezer.InstructionTextScale);

		// Add a magnet to get to the store, if the game flow permits
		bool storeButton = true;
		GameFlow flow = GameStateManager.GameFlow.CurFlow;
		if (flow != null)
		{
			storeButton = flow.AddStoreButtonToLists;
		}

		// Add the appropriate next menu option(s)
		FreezerPlainMagnet[] magnets;
		FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		// Navigation magnets are added only when the eligible word list is available.
		if (order.GetList(FreezerEligibleWordList.NAME).Available)
		{
			if (storeButton)
			{
				magnets = FreezerPlainMagnet.CreateInstances(new string[] { "Store", "Solve" }, MagnetMaker.Freezer.RedMagnet, parentTx);
				magnets[0].OnMagnetTap = OnVisitStore;
				magnets[1].OnMagnetTap = OnSolveTapped;
			}
			else
			{
				magnets = FreezerPlainMagnet.CreateInstances(new string[] { "Solve" }, MagnetMaker.Freezer.RedMagnet, parentTx);
				magnets[0].OnMagnetTap = OnSolveTapped;
			}
		}
		else
		{
			magnets = new FreezerPlainMagnet[0];
		}

		// Combine with the word hint notices
		FreezerScrollItem[] fsi = new FreezerScrollItem[Notices.Length + 1 + magnets.Length];
		int mag = 0;
		for (; mag < magnets.Length; mag++)
		{
			fsi[mag] = magnets[mag];
		}
		fsi[mag++] = instruct;
		int i = 0;
		while (i < Notices.Length)
		{
			fsi[mag] = Notices[i];
			++i;
			++mag;
		}

		// Set up the lists
		this.SetupList(fsi, null, 0);
		SetToScrollToTop();

		DeactivateAllChildren(); // reset any non-zero drift
	}

	/// <summary>
	/// With no result the notice reads as not purchased; otherwise it follows the result's inUse.
	/// </summary>
	private void UpdateHintNotice(FreezerHintNotice notice, HintResult hint)
	{
		if (hint == null)
		{
			notice.Purchased = false;
			return;
		}

		notice.Purchased = hint.inUse;
	}

	#endregion Data Initialization / Layout

	#region Data Model Calls

	/// <summary>
	/// The intercept gets the first chance, and if it returns true its reported outcome is final.
	/// Otherwise an affordable notice is marked purchased, plays the purchase sound and switches
	/// lists after a delay. An unaffordable one bounces and returns false.
	/// </summary>
	private bool HandleHintPurchase(FreezerHintNotice notice)
	{
		// offer first chance to intercept the purchase.
		if (ClueIntercept != null)
		{
			bool reportPurchaseMade = false;
			if (ClueIntercept(notice, out reportPurchaseMade))
			{
				// no more to do here, purchase made or failed.
				return reportPurchaseMade;
			}
		}


		if (OwnerWord == null)
		{
			Debug.LogError("Cannot purchase hint with null owner word");
			return false;
		}

		if (notice.IsAffordable)
		{
			Debug.Log(string.Format("Purchasing hint of type {0} for word \"{1}\"", notice.HType, OwnerWord.Text));

			notice.Purchased = true;
			AudioMixer.Play("CluePurchase");

			// Do this in a delayed switch op, so awaiting responders can finish their work
			StartCoroutine(DelayedListSwitch());
			return true;
		}
		else
		{
			notice.BounceCluePower(true);
			return false;
		}
	}

	private IEnumerator DelayedListSwitch()
	{
		// About a third of a second passes before ordering the eligible word list.
		yield return new WaitForSeconds(0.333f);
		FreezerInputHandler.OrderTo(FreezerEligibleWordList.NAME);
	}

	/// <summary>
	/// The notice is not used; holding a purchased hint always goes to the eligible word list.
	/// </summary>
	private void SwitchToHint(FreezerHintNotice notice)
	{
		FreezerInputHandler.OrderTo(FreezerEligibleWordList.NAME);
	}

	#endregion Data Model Calls
}
