/*
 * Builds the chapter-select menu: a Back magnet, a heading, then one magnet per chapter name from
 * GameFlow. The current chapter is scrolled to and later check-marked. The layout is built on
 * first activation, and freezer swipes are listened for only while the list is active. Tapping a
 * chapter parses the number after the last space in its name, stores it zero-based in the chapter
 * puzzle list and orders to that list. Back, or any swipe, makes the results menu available and
 * orders to it.
 */
using UnityEngine;

using System.Collections;

// Lists puzzle chapters; the player can swipe left to return to the previous 
// menu, or tap a chapter to view the puzzles contained therein.
public class FreezerPuzzleCategoryList : FreezerScrollableList
{
    public static string NAME = "PuzzleCategories";
    protected TextMesh[] MagnetText;
	protected FreezerPlainMagnet BackMagnet;
	protected FreezerPlainMagnet[] CategoryMagnets;

    public static string INSTRUCTION_TEXT = "Select a chapter";

    protected void Awake()
    {
        name = NAME;
        Available = false;
    }
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	public override void ClearList()
	{
		base.ClearList();
		CategoryMagnets = null;
		MagnetText = null;
		PlayerScrollDistance = 0f;
	}
	
	// Some lists need to be customized when they become active
	public override void OnListActivated()
	{
		if (CategoryMagnets == null)
			LayoutCategories(GameStateManager.GameFlow.ChapterNames);
		
		// Registered on each activation and unregistered on deactivation, so swipes act only while
		// this list is shown.
		Messenger.Register(typeof(MessageFreezerSwiped), this.gameObject);
		
		base.OnListActivated();
	}

	// Clean up when this list is switched to
	public override void OnListDeactivated()
	{
		base.OnListDeactivated();
		Messenger.Unregister(typeof(MessageFreezerSwiped), this.gameObject);
	}
	
	protected override void SetSpringPosition (float z)
	{
		base.SetSpringPosition (z);
	}
	
	// Player held an item for a sufficient time.
	public override void OnHoldComplete(System.Object param)
	{
		base.OnHoldComplete(param);
		
		FreezerEligibleWord eligibleWord = param as FreezerEligibleWord;
		if (eligibleWord == null)
		{
			Debug.LogError("Passed non-string input parameter");
			return;
		}
	}
	
	public void LayoutCategories(string[] categoryNames)
	{
		DestroyAllChildren();

		Transform parent = transform;

		string[] labels = categoryNames;
		
		// True when MagnetText is null, meaning a first layout or one after ClearList; only then
		// are chapters limited, children deactivated and the check mark scheduled.
		bool deleteListAfter = (MagnetText == null);
		
		FreezerInstructionItem instructions = Object.Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
		instructions.SetupInstructions("Chapters", parent, MagnetMaker.Freezer.MenuTextScale);
		
		BackMagnet = FreezerPlainMagnet.CreateInstances(new string[] {"Back"}, MagnetMaker.SansBlack, MagnetMaker.Freezer.MagnetTextScale, MagnetMaker.Freezer.RedMagnet, parent)[0];
		BackMagnet.transform.parent = parent;
		BackMagnet.OnMagnetTap = OnBackTapped;
		
		CategoryMagnets = FreezerPlainMagnet.CreateInstances(labels, MagnetMaker.SansBlack, MagnetMaker.Freezer.MagnetTextScale, MagnetMaker.Freezer.RedMagnet, parent);
		MagnetText = new TextMesh[CategoryMagnets.Length];

        // Two extra slots: Back at 0, the heading at 1, and chapter k2 at k2 + 2.
        FreezerScrollItem[] items = new FreezerScrollItem[CategoryMagnets.Length + 2];
        
		int k = 0;
		items[k] = BackMagnet;
		k++;
		items[k] = instructions;
		k++;

        string curChapter = GameStateManager.GameFlow.CurChapter.chptr_name;
        int curIndex = -1;

		int k2 = 0;
		int k4 = 0;
		while (k2 < CategoryMagnets.Length)
		{
			items[k] = CategoryMagnets[k2];
			MagnetText[k4] = CategoryMagnets[k2].GetComponentInChildren<TextMesh>();
			
			// Stick them all together
			CategoryMagnets[k2].transform.parent = parent;
			
			// Listen for tap events on magnets
			CategoryMagnets[k2].OnMagnetTap = OnCategoryTapped;
			// The full chapter name becomes the tap parameter, and OnCategoryTapped parses its
			// trailing number.
			CategoryMagnets[k2].OnMagnetTapParams = categoryNames[k2];

            // Exact, case-sensitive match; if names repeat, the last match wins.
            if (string.Equals(labels[k2], curChapter))
                curIndex = k2;

			k2++;
			k++;
			k4++;
		}
		
		SetupList(items, null, 0f);

        // E.g. the current chapter third in the list (curIndex 2) passes 3 to ScrollTo; with no
        // match the list rewinds instead.
        if (curIndex >= 0)
        {
            // Scroll selection item to the current word
            ScrollTo<FreezerPlainMagnet>(curIndex + 1);
            mFirstScrollApplied = true;
        }
        else
        {
            // Rewind to top; we don't know which one needs to be selected
            SetToScrollToTop();
        }

        if (deleteListAfter)
        {
            if (GameStateManager.GameFlow.LimitChapterSelect)
                LimitChapters();
            
            DeactivateAllChildren();

            // curIndex of -1 reaches the coroutine too, and its bounds check then marks nothing.
            StartCoroutine(CheckCurrentCategory(curIndex));
            return;

        }
	}

    System.Collections.IEnumerator CheckCurrentCategory(int magIndex)
    {

        // Waits for the freezer's transit-in time, then rechecks bounds because CategoryMagnets
        // may have been cleared meanwhile.
        yield return new WaitForSeconds(FridgeFreezerInput.FreezerSink.TransitInTime);
        if (CategoryMagnets != null && magIndex >= 0 && magIndex < CategoryMagnets.Length)
            CategoryMagnets[magIndex].CreateCheckMark();
    }

    protected void LimitChapters()
    {
        // FurthestChapter is used as a zero-based start; e.g. 2 with five chapters grays indices
        // 2, 3 and 4, and a value at or past the count grays nothing.
        int endChapter = GameStateManager.GameFlow.FurthestChapter;

        // disable all chapters from the "FurthestChapter" index onward
        for (int k = endChapter; k < CategoryMagnets.Length; ++k)
        {
            CategoryMagnets[k].Magnet.Permanence = ColorPermanence.GRAY;
            // Clearing the handler as well as PermitPlayerTap leaves a grayed chapter with no tap
            // action.
            CategoryMagnets[k].OnMagnetTap = null;
            CategoryMagnets[k].PermitPlayerTap = false;
        }
    }

    private void OnBackTapped(object o)
    {
        DoBack(SinkDir.SINK_RANDOM);
    }

    private void DoBack(SinkDir dir)
    {
        // Makes the results menu available in GameplayOrders before ordering to it.
        FreezerOrder gameplayOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        gameplayOrder.MakeSubsetAvailable(new string[] { FreezerResultsMenuList.NAME });
        FreezerInputHandler.OrderTo(FreezerResultsMenuList.NAME, dir);
    }

    private void OnCategoryTapped(object o)
    {
        string magCode = o as string;
        if (magCode == null)
            return;

        FreezerOrder gameplayOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");

        FreezerChapterPuzzleList chapterList = gameplayOrder.GetList(FreezerChapterPuzzleList.NAME) as FreezerChapterPuzzleList;

        // Find index of this chapter list
        int colonIndex = magCode.LastIndexOf(' ');
        // Names without a space are rejected; a name ending in " 3" yields "3".
        if (colonIndex < 0)
        {
            Debug.Log("Unable to parse chapter index " + magCode);
            return;
        }
        string after = magCode.Substring(colonIndex + 1);
        // colonIndex is reused to hold the parsed number.
        if (!int.TryParse(after, out colonIndex))
        {
            Debug.Log("Unable to parse chapter index " + magCode + " / " + after);
            return;
        }

        colonIndex -= 1;// puzzle list is 0-indexed
        // A parsed 0 or a negative number fails here after the shift; e.g. " 3" stores 2, while "
        // 0" is rejected.
        if (colonIndex < 0)
        {
            Debug.Log("Illegal index " + magCode);
            return;
        }
        chapterList.ChapterToList = colonIndex;
                
		gameplayOrder.MakeSubsetAvailable(new string[] { FreezerChapterPuzzleList.NAME });
		FreezerInputHandler.OrderTo(FreezerChapterPuzzleList.NAME);
    }

    private void _FreezerSwiped(MessageFreezerSwiped msg)
    {
        // Swipes are ignored while the list is busy; a left swipe sinks left and every other
        // direction sinks right.
        if (isBusy)
            return;
        if (msg.Direction == FingerGestures.SwipeDirection.Left)
            DoBack(SinkDir.SINK_LEFT);
        else
            DoBack(SinkDir.SINK_RIGHT);
    }
}
