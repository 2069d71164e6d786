/*
 * Lists the entries of one chapter as freezer magnets and starts the puzzle or story page the
 * player picks. The magnets are created once, and the pool is larger when story pages are listed
 * along with puzzles. One of two LayoutPuzzleList overloads relabels them whenever the chapter to
 * show differs from the one already listed. Each selection magnet's tap parameter is its label,
 * and OnPuzzleTapped parses that label back into a puzzle or page index. After a tap, a coroutine
 * waits for hearts, the current list and input to settle, stops the current flow, and begins the
 * chapter at that entry.
 */
using UnityEngine;
using System;
using System.Collections;

public class FreezerChapterPuzzleList : FreezerScrollableList
{
	/// <summary>
	/// Size of the magnet pool when story pages share the list with puzzles; MAX_PUZZLE_COUNT is
	/// the size otherwise.
	/// </summary>
	public const int MAX_MAGNET_COUNT = 55;
	public const int MAX_PUZZLE_COUNT = 24;
	
	protected TextMesh[] MagnetText;
	protected FreezerInstructionItem mInstructions;
	protected FreezerPlainMagnet BackMagnet;
	protected FreezerPlainMagnet[] SelectionMagnets;
	/// <summary>
	/// Matches SelectionMagnets index for index: true where the story layout put a puzzle on that
	/// magnet, false where it put a story page.
	/// </summary>
	protected bool[]	PuzzleMagnets;

	public string StoryPageString="Page ";
	/// <summary>
	/// -1 means no chapter was requested, so activation falls back to the current chapter.
	/// mChapterListed stays -1 until a layout runs.
	/// </summary>
	protected int mChapterToList = -1;
	protected int mChapterListed = -1;
	
	public static string NAME = "ChapterPuzzles";
	public static string INSTRUCTION_TEXT="Select Puzzle";
	
	#region freezer overrides
	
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
		mItems = null;
		mFirstScrollApplied = false;
		mBusyTime = 0;
		PlayerScrollDistance = 0;
		mChapterToList = -1;
		mChapterListed = -1;
	}


	public int ChapterToList
	{
		get
		{
			return mChapterToList;
		}
		set
		{
			mChapterToList=value;
		}
	}


	public int ChapterListed
	{
		get{return mChapterListed;}
	}
			
	
	public override void OnListActivated()
    {
		// A requested index wins. Otherwise the current chapter is used, and its chptr_index is
		// one more than the list index, so a chptr_index of 3 lists index 2.
		int iToList = mChapterToList;
		if (iToList<0 && ChapterManager.CurChapter!=null)
		{
			Mathf.Max(iToList = ChapterManager.CurChapter.chptr_index-1, 0);
		}

		if (mInstructions == null)
			CreateMagnets();

		// Relabelling is skipped when the same chapter is already laid out. mChapterListed
		// survives deactivation, but mChapterToList is reset there.
		if (iToList != mChapterListed)
		{
			// With story selection, the layout comes from the chapter's story resources, with
			// pages and puzzles mixed. Otherwise it comes from the puzzle names, placed after a
			// Chapter Start magnet.
			if (GameStateManager.GameFlow.PermitStorySelect)
				LayoutPuzzleList(iToList, ChapterManager.instance.ChapterRes(iToList));
			else
				LayoutPuzzleList(iToList, 
			                     GameStateManager.GameFlow.ChapterPuzzleNames(iToList));
		}
		mChapterListed = iToList;
		
		// Runs on every activation, even when the layout above was skipped.
		if (GameStateManager.GameFlow.LimitChapterSelect)
			LimitPuzzles();
		
		LookForCurrentPuzzle();

		// Swipes are heard only while the list is active, because OnListDeactivated unregisters
		// this.
		Messenger.Register(typeof(MessageFreezerSwiped), gameObject);
		
		base.OnListActivated();
    }
    
    public override void OnListDeactivated()
    {
		mChapterToList = -1;
		Messenger.Unregister(typeof(MessageFreezerSwiped), gameObject);
        base.OnListDeactivated();
    }
	
	protected override void SetSpringPosition(float z)
	{
		base.SetSpringPosition(z);
	}
	#endregion
	#region magnet menu setup and layout
	protected void CreateMagnets()
	{
		DestroyAllChildren();
		Debug.Log("Creating magnets for FreezerChapterPuzzleList");
		
		Transform tx = transform;
		// Each label starts as its own index number until LayoutPuzzleList replaces it.
		int magnetCount = GameStateManager.GameFlow.PermitStorySelect? MAX_MAGNET_COUNT : MAX_PUZZLE_COUNT;
		string[] magnetTexts = new string[magnetCount];
		for (int i = 0; i < magnetTexts.Length; i++) 
		{
			magnetTexts[i] = i.ToString();
		}

		FreezerInstructionItem fii = Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
		fii.SetupInstructions(INSTRUCTION_TEXT, tx, MagnetMaker.Freezer.MenuTextScale);
		mInstructions = fii;

		BackMagnet = FreezerPlainMagnet.CreateInstances(new string[] {"Back"}, MagnetMaker.SansBlack, MagnetMaker.Freezer.MagnetTextScale, 
		                                                MagnetMaker.Freezer.RedMagnet,  tx)[0];
		BackMagnet.transform.parent = tx;
		BackMagnet.OnMagnetTap = OnBackTapped;
		
		SelectionMagnets = FreezerPlainMagnet.CreateInstances(magnetTexts, MagnetMaker.SansBlack, MagnetMaker.Freezer.MagnetTextScale,
		                                                      MagnetMaker.Freezer.RedMagnet,  tx);
		MagnetText = new TextMesh[SelectionMagnets.Length];
		PuzzleMagnets = new bool[SelectionMagnets.Length];

		int tNdx=0;
		// tNdx advances together with i, so MagnetText[i] holds the TextMesh of
		// SelectionMagnets[i].
		for (int i = 0; i < SelectionMagnets.Length; i++, tNdx++)
		{
			MagnetText[tNdx] = SelectionMagnets[i].GetComponentInChildren<TextMesh>();
			SelectionMagnets[i].transform.parent = tx;
			SelectionMagnets[i].OnMagnetTap = OnPuzzleTapped;
		}
	}
	

	protected void LookForCurrentPuzzle()
	{
		// Acts only when the listed chapter is the current chapter.
		if (ChapterManager.CurChapter==null || mChapterListed+1!=ChapterManager.CurChapter.chptr_index)
			return;
		
		int curPuzzlej = GameStateManager.GameFlow.CurPuzzleIndex;
		// In the name layout magnet 0 is Chapter Start, so puzzle index 2 sits on magnet 3 and
		// jndx is 4. In the story layout, PuzzleMagnetIndex finds the magnet of the (index+1)th
		// puzzle among the pages.
		int jndx = curPuzzlej+2;
		int curMagj = curPuzzlej+1;
		if (curPuzzlej>=0)
		{
			if (GameStateManager.GameFlow.PermitStorySelect)
			{
				// correct for preceeding story pages
				curMagj = PuzzleMagnetIndex(curPuzzlej+1);
				jndx = curMagj+1;
			}
			ScrollTo<FreezerPlainMagnet>(jndx);
			// The check mark is added only after the freezer's transit-in time has passed.
			StartCoroutine(CheckCurrentPuzzle(curMagj));
		}
	}
	
	protected void LimitPuzzles()
	{
		int FCh = GameStateManager.GameFlow.FurthestChapter;
		// Chapters before the furthest chapter stay fully open.
		if (mChapterListed+1 < FCh)
			return; // previous chapter

		int FPj = GameStateManager.GameFlow.FurthestPuzzle;
		if (GameStateManager.GameFlow.PermitStorySelect)
		{
			// map puzzle number to magnet index
			FPj = PuzzleMagnetIndex(FPj);
			Asserts.Assert(FPj<SelectionMagnets.Length);
		}
		// Every magnet after FPj is grayed and made untappable. For example, in the name layout
		// FurthestPuzzle 2 keeps Chapter Start and puzzles 0 and 1 open, which matches the '?'
		// labels the layout gives.
		for (int i = FPj+1; i < SelectionMagnets.Length; i++) 
		{
			SelectionMagnets[i].Magnet.Permanence = ColorPermanence.GRAY;
			SelectionMagnets[i].OnMagnetTap = null;
			SelectionMagnets[i].PermitPlayerTap = false;
		}
		
	}
	
	/// <summary>
	/// Returns the magnet index of the puzzleNdx-th puzzle, counting from one. With flags [false,
	/// true, false, true] and puzzleNdx 2 it returns 3. When no magnet matches it returns 0.
	/// </summary>
	private int PuzzleMagnetIndex(int puzzleNdx)
	{
		// jump thru list until match puzzleNdx found
		int matchPuzzleNdx=0;
		for (int i = 0; i < SelectionMagnets.Length; i++) 
		{
			if (PuzzleMagnets[i])
				matchPuzzleNdx++;
			if (matchPuzzleNdx==puzzleNdx)
				return i;
		}
		// if no match
		return 0;
	}
	
	public void LayoutPuzzleList(int chapterNdx, ChapterResources.StoryResource[] res)
	{
		// The items are Back, the instructions, then one magnet per resource in order, res.Length
		// + 2 in all.
		Asserts.Assert(res.Length+1<=MAX_MAGNET_COUNT);
		
		FreezerScrollItem[] items=new FreezerScrollItem[res.Length+2];

		BackMagnet.gameObject.SetActive(true);
		mInstructions.gameObject.SetActive(true);
		
		int totItemJ=0;
		items[totItemJ]=BackMagnet;
		totItemJ++;
		items[totItemJ]=mInstructions;
		totItemJ++;

		// int.MaxValue leaves every puzzle named. Only the furthest chapter or a later one gets a
		// limit.
		int puzzleNdx=int.MaxValue;
		if (GameStateManager.GameFlow.LimitChapterSelect)
		{
			int FCh = GameStateManager.GameFlow.FurthestChapter;
			if (chapterNdx+1>=FCh)
				puzzleNdx = GameStateManager.GameFlow.FurthestPuzzle;
		}

		Mesh puzMesh = MagnetMaker.Freezer.RedMagnet.ColorMeshAsset;
		Mesh grayMesh = MagnetMaker.Freezer.RedMagnet.GrayscaleMeshAsset;
		
		Mesh pageMesh = MagnetMaker.Freezer.Colors[0].ColorMeshAsset;
		Mesh pageGrayMesh = MagnetMaker.Freezer.Colors[0].GrayscaleMeshAsset;
		
		// puzIndex counts puzzles from 0 and indexes puzNames. pageIndex numbers story pages from
		// 1 for their 'Page N' labels.
		int puzIndex=0;
		int pageIndex=1;

		string[] puzNames = GameStateManager.GameFlow.ChapterPuzzleNames(chapterNdx);
		for (int i = 0; i < res.Length; i++, totItemJ++) 
		{
			SelectionMagnets[i].gameObject.SetActive(true); // reset
			items[totItemJ]=SelectionMagnets[i];
			
			ColoredMagnet cm = SelectionMagnets[i].Magnet as ColoredMagnet;
			
			string puzzleText;
			if (res[i].IsPuzzle)
			{
				// A puzzle at or past the limit shows its 1-based number, such as '3: ?' for
				// puzIndex 2, which OnPuzzleTapped parses back.
				if (puzIndex>=puzzleNdx)
					puzzleText = puzIndex+1 + ": ?";
				else
					puzzleText = ShortPuzzleName(puzNames[puzIndex]);
				
				
				cm.ColorMeshAsset = puzMesh;
				cm.GrayscaleMeshAsset = grayMesh;
				PuzzleMagnets[i] = true;
				puzIndex++;
			}
			else
			{
				SelectionMagnets[i].Magnet.Permanence = ColorPermanence.MUTABLE;
				puzzleText = StoryPageString+pageIndex;
				cm.ColorMeshAsset = pageMesh;
				cm.GrayscaleMeshAsset = pageGrayMesh;
				PuzzleMagnets[i] = false;
				pageIndex++;
			}
			cm.UpdateMesh();

			// Both kinds are set to MUTABLE here, which also undoes any graying from an earlier
			// LimitPuzzles.
			SelectionMagnets[i].Magnet.Permanence = ColorPermanence.MUTABLE;
			SelectionMagnets[i].text = puzzleText;
			SelectionMagnets[i].OnMagnetTapParams = puzzleText; // compare to what's expected
			SelectionMagnets[i].OnMagnetTap = OnPuzzleTapped;
			SelectionMagnets[i].PermitPlayerTap = true;
			
			if (SelectionMagnets[i].HasMark)
				SelectionMagnets[i].DestroyGuessMark();
		}
		Asserts.Assert(totItemJ==res.Length+2);

		SetupList(items);
		DeactivateAllChildren();
	}

	public void LayoutPuzzleList(int chapterNdx, string[] puzzleNames)
	{
		Asserts.Assert(puzzleNames.Length+1<=MAX_PUZZLE_COUNT);
		
		// The items are Back, the instructions, the Chapter Start magnet, then puzzle i on
		// SelectionMagnets[i + 1].
		FreezerScrollItem[] items=new FreezerScrollItem[puzzleNames.Length+3];

		GameObjectUtils.SetActiveRecursively(BackMagnet.gameObject, true);
		GameObjectUtils.SetActiveRecursively(mInstructions.gameObject, true);
		GameObjectUtils.SetActiveRecursively(SelectionMagnets[0].gameObject, true);		
		
		int totItemJ=0;
		items[totItemJ]=BackMagnet;
		totItemJ++;
		items[totItemJ]=mInstructions;
		totItemJ++;
		items[totItemJ]=SelectionMagnets[0];
		totItemJ++;
		// first magnet is for selecting story mode
		SelectionMagnets[0].text = "Chapter Start"; // compare to what's expected
		SelectionMagnets[0].OnMagnetTapParams = "Chapter Start"; // compare to what's expected
		
		// pj limits naming the same way as in the story overload. With pj 2, puzzles 0 and 1 keep
		// their names and puzzle 2 shows '3: ?'.
		int pj=int.MaxValue;
		if (GameStateManager.GameFlow.LimitChapterSelect)
		{
			int FCh = GameStateManager.GameFlow.FurthestChapter;
			if (chapterNdx+1>=FCh)
				pj = GameStateManager.GameFlow.FurthestPuzzle;
		}
		for (int i = 0; i < puzzleNames.Length; i++, totItemJ++) 
		{
			GameObjectUtils.SetActiveRecursively(SelectionMagnets[i+1].gameObject, true); // reset
			items[totItemJ]=SelectionMagnets[i+1];
			
			string pj1;
			if (i>=pj)
				pj1 = i+1 + ": ?";
			else
				pj1 = ShortPuzzleName(puzzleNames[i]);
			
			SelectionMagnets[i+1].Magnet.Permanence = ColorPermanence.MUTABLE;
			SelectionMagnets[i+1].text = pj1;
			SelectionMagnets[i+1].OnMagnetTapParams = pj1; // compare to what's expected
			SelectionMagnets[i+1].OnMagnetTap = OnPuzzleTapped;
			SelectionMagnets[i+1].PermitPlayerTap = true;
			
			if (SelectionMagnets[i+1].HasMark)
				SelectionMagnets[i+1].DestroyGuessMark();
		}
		Asserts.Assert(totItemJ==puzzleNames.Length+3);

		SetupList(items);
		DeactivateAllChildren();
	}

	
	/// <summary>
	/// Returns the name unchanged, so the tap parameter is the full puzzle name.
	/// </summary>
	private string ShortPuzzleName(string pn)
	{
		return pn;
	}
	
	/// <summary>
	/// Replaces each letter with '?' and keeps every other character, so 'Ab 1' becomes '?? 1'.
	/// </summary>
	private string QuestionMarkPuzzleName(string pn)
	{
		char[] carr = new char[pn.Length];
		for (int i = 0; i < pn.Length; i++) 
		{
			if (char.IsLetter(pn[i]))
				carr[i] = '?';
			else
				carr[i] = pn[i];
		}
		return new string(carr);
	}
	
	IEnumerator CheckCurrentPuzzle(int magIndex)
	{
		yield return new WaitForSeconds(FridgeFreezerInput.FreezerSink.TransitInTime);
		// only show the check mark if still there - not guaranteed if player is fast
		if (SelectionMagnets != null)
		{
			SelectionMagnets[magIndex].CreateCheckMark();
		}
	}
	
	#endregion
	#region event handlers
	
	private void OnBackTapped(System.Object o)
	{
		// add gameplay orders first since ChapterSelect doesn't need it and we need it in the ordering
		FreezerOrder gameplayOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		gameplayOrder.MakeSubsetAvailable(new string[]{FreezerPuzzleCategoryList.NAME});
		FreezerInputHandler.OrderTo(FreezerPuzzleCategoryList.NAME);
	}
	
	
	
	private void OnPuzzleTapped(System.Object o)
	{

		// Only string parameters are handled. The label is then parsed into an index and a
		// puzzle-or-story choice.
		string sel=o as string;
		if (sel==null)
			return;
		
		if (mChapterListed<0)
		{
			Debug.LogError("Invalid Chapter index " + mChapterListed);
			return;
		}
		
		// it's a story, not a puzzle, if...
		bool isStory=false;
		
		// only one chapter at a time
		int puzzleNdx=-1; // -1 implies story mode
		
		// A colon after at least one character marks a puzzle: '3: ?' parses to 3, which becomes 2
		// after the decrement. Text with no colon and no StoryPageString, such as 'Chapter Start',
		// leaves -1 and starts the chapter from its beginning.
		int nameSplit = sel.IndexOf(':');
		if (nameSplit>0)
		{
			// it's a puzzle
			if (!int.TryParse(sel.Substring(0,nameSplit), out puzzleNdx))
				puzzleNdx=-1;
			else
			{
				puzzleNdx--;
				Asserts.Assert(puzzleNdx>=0);
				
			}
		}
		else
		{
			// it's a story page
			nameSplit = sel.IndexOf(StoryPageString);
			// For 'Page 4', the text after StoryPageString parses to 4, which selects story page
			// index 3. Text that does not parse leaves -1.
			if (nameSplit>=0)
			{
				nameSplit+=StoryPageString.Length;
				if (!int.TryParse(sel.Substring(nameSplit, sel.Length-nameSplit), out puzzleNdx))
					puzzleNdx=-1;
				else
				{
					isStory=true;
					puzzleNdx--;
					Asserts.Assert(puzzleNdx>=0);
				}
			}
		}

		// HookLast is called while the loop index is below RemainingHeartCount, which is read
		// again on every pass.
		HeartManager.instance.DisableDefeat = true;
		for (int i = 0; i < HeartManager.RemainingHeartCount; ++i)
		{
			HeartManager.HookLast();
		}
		// The freezer, hint input, bank and phrase layout are all sent out before the coroutine
		// starts, and DoPuzzle and DoStory wait for that to finish.
		FreezerInputHandler.OrderClear();
		FridgeHintInput.HintListener.ClearOverride();
		
		FridgeHintInput.HintListener.RequestClearAndSuspend(true);
		BankManager.instance.TransitOutStoreBank();
		
		MagnetMaker.FridgePhrase.PhraseInput.Layout.TransitionOut(SinkAnimation.MovementMode.VERTICAL);

		if (isStory)
			StartCoroutine(DoStory(mChapterListed, puzzleNdx));
		else
			StartCoroutine(DoPuzzle(mChapterListed, puzzleNdx));
	}
	
	IEnumerator DoPuzzle(int chapterNdx, int puzzleNdx)
	{
		// wait for all moveout to play
		bool doWait=true;
		// Checks once per frame until no hearts remain, no freezer list is current, and the input
		// handler is not busy.
		while (doWait)
		{
			yield return new WaitForEndOfFrame();
			doWait = false;
			doWait |= HeartManager.HeartCount>0;
			doWait |= FreezerInputHandler.curList!=null;
			doWait |= FreezerInputHandler.isBusy;
		}
		GameStateManager.GameFlow.StopConfetti();
		new MessageEndCurrentGame();
		Available=false;
		PhraseObject.ActivePhrase.PromptClue.Presentation = null;

		GameFlow flow = GameStateManager.GameFlow.CurFlow;
		if (flow != null)
		{
			flow.StopFlow(GameStateManager.GameFlow);
		}
		
		// A value of -1 starts the chapter at its story. Analytics receives 1-based numbers, with
		// 0 meaning the chapter start.
		if (puzzleNdx<0)
		{
			// route with previous thinking - start of chapter
			AnalyticEvents.LogPuzzleSelection(chapterNdx+1, 0);
			GameStateManager.GameFlow.BeginChapter(chapterNdx, StoryResourceType.STORY);
		}
		else
		{
			// route with previous thinking
			AnalyticEvents.LogPuzzleSelection(chapterNdx+1, puzzleNdx+1);
			GameStateManager.GameFlow.BeginChapter(chapterNdx, puzzleNdx, StoryResourceType.PUZZLE);
		}
		
		new MessageViewArrive(SceneView.NONE, SceneView.GAMEPLAY);
	}
	

	/// <summary>
	/// Follows the same sequence as DoPuzzle, but a page index begins the chapter at that STORY
	/// resource and the view arrives at STORY.
	/// </summary>
	IEnumerator DoStory(int chapterNdx, int pageNdx)
	{
		// wait for all moveout to play
		bool doWait=true;
		while (doWait)
		{
			yield return new WaitForEndOfFrame();
			doWait = false;
			doWait |= HeartManager.HeartCount>0;
			doWait |= FreezerInputHandler.curList!=null;
			doWait |= FreezerInputHandler.isBusy;
		}
		
		GameStateManager.GameFlow.StopConfetti();
		new MessageEndCurrentGame();
		Available=false;
		PhraseObject.ActivePhrase.PromptClue.Presentation = null;

		GameFlow flow = GameStateManager.GameFlow.CurFlow;
		if (flow != null)
		{
			flow.StopFlow(GameStateManager.GameFlow);
		}
		

		// route with previous thinking - start of chapter
		if (pageNdx<0)
		{
			AnalyticEvents.LogPuzzleSelection(chapterNdx+1, 0);
			GameStateManager.GameFlow.BeginChapter(chapterNdx, StoryResourceType.STORY);
		}
		else
		{
			AnalyticEvents.LogPuzzleSelection(chapterNdx+1, pageNdx+1);
			GameStateManager.GameFlow.BeginChapter(chapterNdx, pageNdx, StoryResourceType.STORY);
		}
		
		new MessageViewArrive(SceneView.NONE, SceneView.STORY);

	}
	
	#endregion
	#region message handlers
	private void _FreezerSwiped(MessageFreezerSwiped msg)
	{
		// A swipe while busy is ignored; otherwise it acts like tapping Back.
		if (isBusy)
			return;
		OnBackTapped(null);
		
	}
	#endregion
	
}
