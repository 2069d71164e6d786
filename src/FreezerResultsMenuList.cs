/*
 * Drives the end-of-puzzle menu: a victory or defeat heading followed by tappable magnets for
 * continuing, visiting the shop and returning to the categories. CreateMenuItems builds every item
 * once and hides it. LayoutMenu then picks the items that fit the current puzzle and result, and
 * passes them to the base class's SetupList. Each button handler acts only while mAwaitingResults
 * is set and then clears it, so only the first tap after a layout or activation starts a
 * transition. While the list is idle, a coroutine repeatedly flares a few magnets to draw the eye.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FreezerResultsMenuList : FreezerScrollableList {

	public static string NAME = "ResultsMenu";

	public static string VICTORY_TEXT = "Puzzle Solved!";
	public static string DEFEAT_TEXT = "Puzzle Unsolved";
	private string VISIT_STORE_TEXT = "Visit Shop";

	protected FreezerInstructionItem VictoryInstruction;
	protected FreezerInstructionItem DefeatInstruction;

	protected FreezerPlainMagnet ContinueMagnet;
	protected FreezerPlainMagnet NextPuzzleMagnet;
	protected FreezerPlainMagnet StoreMagnet;
	protected FreezerPlainMagnet MenuMagnet;

	protected Transform[] AllTx;

	/// <summary>
	/// Set by OnListActivated and LayoutMenu and cleared by OnResultsReceived, which every tap
	/// handler calls whether or not it acted.
	/// </summary>
	protected bool mAwaitingResults = false;

	/// <summary>
	/// Starts true so the first activation builds the layout; LayoutMenu clears it and
	/// _EndCurrentGame sets it again.
	/// </summary>
	protected bool mRequiresLayout = true;
	/// <summary>
	/// With forceNow false the layout waits until the next OnListActivated; with true it is rebuilt
	/// at once.
	/// </summary>
	public void RequestRelayout(bool forceNow) {
		mRequiresLayout = true;
		if (forceNow) {
			LayoutMenu();
		}
	}

	public FreezerPlainMagnet GetStoreMagnet() {
		return StoreMagnet;
	}

	public bool CascadeBounces = true;
	public bool DoFlares = true;
	public bool DoCascade { get { return CascadeBounces || DoFlares; } }


	/// <summary>
	/// Waits WordBounceDelay, then runs rounds for as long as both flags are on, the list is not
	/// busy and Items exists. Each round flares up to two magnets, starting 0.1 s apart, then waits
	/// FridgeHintBounceTime plus the delay.
	/// </summary>
	IEnumerator DoResultsCascade() {
		float delay = MagnetMaker.FridgeHint.WordBounceDelay;

		yield return new WaitForSeconds(delay);
		while (CascadeBounces && DoFlares && !isBusy && Items != null) {
			int stop = 2;
			int cur = 0;
			for (int i = 0; Items != null && i < Items.Length && cur < stop; ++i) {
				MonoBehaviour mb = Items[i] as MonoBehaviour;
				if (mb != null) {
					FreezerPlainMagnet fbi = mb.GetComponent<FreezerPlainMagnet>();
					// Magnets whose text starts with "Chap", such as "Chapter Select", are skipped
					// and do not count toward the two per round.
					if (fbi != null && !fbi.text.StartsWith("Chap")) {
						if (DoFlares) {
							StartCoroutine(RunFlare(fbi));
						}
						++cur;
						yield return new WaitForSeconds(0.1f);
					}
				}
			}

			yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime + delay);
		}
	}

	/// <summary>
	/// Slows the orbit to 0.01 of its speed and clears the flare after 40% of FridgeHintBounceTime,
	/// so it ends before the next round starts.
	/// </summary>
	IEnumerator RunFlare(FreezerPlainMagnet item) {
		item.AcquireFlare();
		FlareOrbit o = item.GetFlare();
		if (o != null) {
			o.OrbitSpeedMultiplier = 0.01f;
		}

		yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime * 0.4f);
		item.ClearFlare();
	}

	protected void Awake() {
		name = NAME;

		Available = false;
	}

	protected override void Start() {
		base.Start();
		Messenger.Register(typeof(MessageEndCurrentGame), gameObject);
	}

	protected override void Update() {
		base.Update();
	}

	/// <summary>
	/// Unlike the base version this does not destroy children, so the items made once in
	/// CreateMenuItems survive every relayout; only the list state is reset.
	/// </summary>
	public override void ClearList() {
		mItems = null; mFirstScrollApplied = false; mBusyTime = 0.0f; PlayerScrollDistance = 0f;
	}

	public override void OnListActivated() {
		// VictoryInstruction doubles as the marker that CreateMenuItems has already run.
		if (VictoryInstruction == null) {
			CreateMenuItems();
		}

		mAwaitingResults = true;

		if (mRequiresLayout) {
			LayoutMenu();
		}
		if (DoCascade) {
			StartCoroutine(DoResultsCascade());
		}
		base.OnListActivated();

	}

	public override void OnListDeactivated() {

		base.OnListDeactivated();

	}

	protected override void SetSpringPosition(float z) {
		base.SetSpringPosition(z);
	}

	/// <summary>
	/// Turns on only the heading that matches the result, the store magnet when the puzzle uses the
	/// store, one of Continue or Next Puzzle, and always the menu magnet, instead of every child.
	/// </summary>
	public override void ActivateAllChildren() {
		StoryChapterPuzzle sp = GameStateManager.GameFlow.CurPuzzle;
		bool useStore = false;
		if (sp == null) {
		} else {
			useStore = sp.use_store;
		}

		bool victory = false;
		if (PhraseObject.ActivePhrase != null) {
			victory = PhraseObject.ActivePhrase.IsSolved();
		} else {
			Debug.LogError("No current phrase when laying out FreezerResultsMenu!");
		}

		if (victory) {
			GameObjectUtils.SetActiveRecursively(VictoryInstruction.gameObject, true);
		} else {
			GameObjectUtils.SetActiveRecursively(DefeatInstruction.gameObject, true);
		}

		if (useStore) {
			GameObjectUtils.SetActiveRecursively(StoreMagnet.gameObject, true);
		}

		if (ChapterManager.isNextStory) {
			GameObjectUtils.SetActiveRecursively(ContinueMagnet.gameObject, true);
		} else {
			GameObjectUtils.SetActiveRecursively(NextPuzzleMagnet.gameObject, true);
		}

		GameObjectUtils.SetActiveRecursively(MenuMagnet.gameObject, true);
	}

	public override void OnHoldComplete(object param) {
		base.OnHoldComplete(param);
	}

	public void CreateMenuItems() {
		Transform t = transform;
		// Instructions on win/loss
		VictoryInstruction = Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
		VictoryInstruction.SetupInstructions(VICTORY_TEXT, t, MagnetMaker.Freezer.MagnetTextScale);
		VictoryInstruction.name = "victory_instruct";

		DefeatInstruction = Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
		DefeatInstruction.SetupInstructions(DEFEAT_TEXT, t, MagnetMaker.Freezer.MagnetTextScale);
		DefeatInstruction.name = "defeat_instruct";

		// The order of these texts fixes the indices assigned below: 0 Continue, 1 Store, 2 Menu,
		// 3 Next Puzzle.
		FreezerPlainMagnet[] magnets = FreezerPlainMagnet.CreateInstances(new string[] { "Continue Story", VISIT_STORE_TEXT, "Chapter Select", "Next Puzzle" },
			MagnetMaker.SansBlack,
			MagnetMaker.Freezer.MagnetTextScale,
			MagnetMaker.Freezer.RedMagnet,
			t);
		ContinueMagnet	= magnets[0];
		StoreMagnet		= magnets[1];
		MenuMagnet		= magnets[2];
		NextPuzzleMagnet = magnets[3];

		ContinueMagnet.transform.parent = t;
		ContinueMagnet.OnMagnetTap = OnContinueStory;

		NextPuzzleMagnet.transform.parent = t;
		// Continue Story and Next Puzzle share one handler; DoPuzzleCompletion chooses the path
		// from ChapterManager.isNextStory.
		NextPuzzleMagnet.OnMagnetTap = OnContinueStory;

		StoreMagnet.OnMagnetTap = OnVisitStore;
		StoreMagnet.transform.parent = t;

		MenuMagnet.OnMagnetTap = OnMenuPressed;
		MenuMagnet.transform.parent = t;

		MenuMagnet.ExtraSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.MenuSpacingSh)* 1.25f;

		// Every item starts hidden; ActivateAllChildren and LayoutMenu decide later which ones are
		// shown.
		VictoryInstruction.gameObject.SetActive(false);
		DefeatInstruction.gameObject.SetActive(false);
		ContinueMagnet.gameObject.SetActive(false);
		NextPuzzleMagnet.gameObject.SetActive(false);
		StoreMagnet.gameObject.SetActive(false);
		MenuMagnet.gameObject.SetActive(false);


		AllTx = new Transform[6];
		AllTx[0] = VictoryInstruction.transform;
		AllTx[1] = DefeatInstruction.transform;
		AllTx[2] = ContinueMagnet.transform;
		AllTx[3] = StoreMagnet.transform;
		AllTx[4] = MenuMagnet.transform;
		AllTx[5] = NextPuzzleMagnet.transform;
	}

	/// <summary>
	/// Builds the item array in a fixed order: the result heading, then Continue or Next Puzzle,
	/// then Store if used, then Menu. For example, a victory with the store and no next story gives
	/// [VictoryInstruction, NextPuzzleMagnet, StoreMagnet, MenuMagnet].
	/// </summary>
	public void LayoutMenu() {
		StoryChapterPuzzle sp = GameStateManager.GameFlow.CurPuzzle;
		bool useStore = false;
		if (sp == null) {
			Debug.LogError("No puzzle when laying out FreezerResultsMenu!");
		} else {
			useStore = sp.use_store;
		}
		// Three slots without the store and four with it, which matches how many items are filled
		// in below.
		int arrLen = useStore ? 4 : 3;

		bool victory = false;
		if (PhraseObject.ActivePhrase != null) {
			victory = PhraseObject.ActivePhrase.IsSolved();
		} else {
			Debug.LogError("No current phrase when laying out FreezerResultsMenu!");
		}


		ClearList();

		bool continuePuzzle = ChapterManager.isNextStory;

		FreezerScrollItem[] menuItems = new FreezerScrollItem[arrLen];
		int curInd = 0;

		// The unused heading is hidden explicitly because it stays a child of the list even when
		// it is left out of the array.
		menuItems[curInd] = victory ? VictoryInstruction : DefeatInstruction;
		++curInd;
		(victory ? DefeatInstruction : VictoryInstruction).gameObject.SetActive(false);

		menuItems[curInd] = continuePuzzle ? ContinueMagnet : NextPuzzleMagnet;
		++curInd;

		if (useStore) {
			// Shows the count of affordable items, e.g. "Visit Shop (3)" when three can be bought.
			StoreMagnet.MagController.textContents.SetText(VISIT_STORE_TEXT + " (" + StoreManager.AffordableItems + ")");
			menuItems[curInd] = StoreMagnet;
			++curInd;

		} else {
			StoreMagnet.gameObject.SetActive(false);
		}

		menuItems[curInd] = MenuMagnet; ++curInd;

		mAwaitingResults = true;
		SetupList(menuItems);
		mFirstScrollApplied = true;
		mRequiresLayout = false;

		foreach(FreezerScrollItem item in mItems) {
			item.CompleteItemSetup();
		}

		// Index 1 counts only items that carry a FreezerPlainMagnet component, so it selects the
		// second such item rather than the second array slot.
		ScrollTo<FreezerPlainMagnet>(1);
	}

	private void OnResultsReceived() {
		mAwaitingResults = false;
	}

	/// <summary>
	/// When it acts, it clears input orders, suspends hints, moves the phrase layout out vertically
	/// and moves the store bank out before starting the timed completion.
	/// </summary>
	void OnContinueStory(object o) {
		if (mAwaitingResults) {
			FreezerInputHandler.OrderClear();

			FridgeHintListener fhl = FridgeHintInput.HintListener;
			fhl.RequestClearAndSuspend(true);

			MagnetMaker.FridgePhrase.PhraseInput.Layout.TransitionOut(SinkAnimation.MovementMode.VERTICAL);

			BankManager.instance.TransitOutStoreBank();

			StartCoroutine(DoPuzzleCompletion());

		}
		OnResultsReceived();
	}

	/// <summary>
	/// For a next story, ContinueStoryPressed is created first, then ContinueStory after 15% of
	/// TransitOutTime and EndCurrentGame after the remaining 85%. Otherwise EndCurrentGame comes
	/// after the full time and ContinueStory one frame later.
	/// </summary>
	IEnumerator DoPuzzleCompletion() {
		MessageContinueStoryPressed a = new MessageContinueStoryPressed();
		if (ChapterManager.isNextStory) {
			yield return new WaitForSeconds(FridgeFreezerInput.FreezerSink.TransitOutTime * 0.15f);
			MessageContinueStory b = new MessageContinueStory();
			yield return new WaitForSeconds(FridgeFreezerInput.FreezerSink.TransitOutTime * 0.85f);
			MessageEndCurrentGame c = new MessageEndCurrentGame();
		} else {
			yield return new WaitForSeconds(FridgeFreezerInput.FreezerSink.TransitOutTime);
			MessageEndCurrentGame c = new MessageEndCurrentGame();
			yield return new WaitForEndOfFrame();
			MessageContinueStory b = new MessageContinueStory();
		}
	}

	void OnVisitStore(object o) {
		if (mAwaitingResults) {
			// A left sink pairs with a vertical transition and a right sink with a horizontal one.
			SinkDir sink = MathUtils.RandBool ? SinkDir.SINK_RIGHT : SinkDir.SINK_LEFT;
			MagnetMaker.FridgePhrase.PhraseInput.Layout.TransitionOut(sink == SinkDir.SINK_LEFT ? SinkAnimation.MovementMode.VERTICAL : SinkAnimation.MovementMode.HORIZONTAL);

			StartCoroutine(DoStoreVisit(sink));
		}
		OnResultsReceived();
	}

	/// <summary>
	/// The store view fields are set after a quarter of TransitOutTime, once the phrase transition
	/// is under way.
	/// </summary>
	IEnumerator DoStoreVisit(SinkDir sink) {
		yield return new WaitForSeconds(FridgeFreezerInput.FreezerSink.TransitOutTime * 0.25f);
		StoreManager.viewSink = sink;
		StoreManager.isViewing = true;
	}

	void OnMenuPressed(object o) {
		if (mAwaitingResults) {
			DoCategories();
		}
		OnResultsReceived();
	}

	/// <summary>
	/// The category list is made available within the "GameplayOrders" order before the handler is
	/// ordered to it.
	/// </summary>
	void DoCategories() {
		FreezerOrder mainOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		mainOrder.MakeSubsetAvailable(new string[] { FreezerPuzzleCategoryList.NAME });
		FreezerInputHandler.OrderTo(FreezerPuzzleCategoryList.NAME);
	}

	/// <summary>
	/// Marks the layout as stale so the next OnListActivated rebuilds it for the next puzzle.
	/// </summary>
	void _EndCurrentGame(MessageEndCurrentGame msg) {
		mRequiresLayout = true;
	}
}
