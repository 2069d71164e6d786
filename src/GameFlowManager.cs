/*
 * Drives the game's chapter and puzzle flow and places instruction panels on screen. After a few
 * frames, Start either unrolls the main-menu paper or goes straight to chapter startup. Chapter
 * startup offers to jump to new content, waits for lazy loading, then restores saved progress or
 * uses editor or device start indices. BeginChapter and BeginPuzzle pick the chapter, story
 * resource or GameFlow child and keep the furthest-progress fields up to date. Registered message
 * types are each matched by an underscore-prefixed handler below, and solve or defeat runs heart
 * handling, a stamp and then the results menu. Instruction anchors are found by casting camera
 * rays onto the horizontal plane y = InstructionPanelDepth, and the static
 * CalculateInstructionPosition methods read them through GameStateManager.GameFlow.
 */
#define _DEBUG
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serves as a HeartPositionListener through OnHeartPositionsCalculated, which is what first fills
/// Positions.
/// </summary>
public class GameFlowManager : MonoBehaviour, HeartPositionListener
{
	/// <summary>
	/// World-space anchor coordinates on the instruction plane: X values run left to right and Z
	/// values run top to bottom. All stay zero until the recalculation methods below fill them.
	/// </summary>
	public class InstructionPositions
	{
		public float LeftScreen;
		public float LeftFreezer;
		public float LeftFridge;
		public float MidScreenX;
		public float MidFridge;
		public float Right;

		public float TopScreen;
		public float TopHearts;
		public float TopIcon;

		public float MidScreenZ;
		public float BotPhrase;
		public float BotPrompt;
		public float BotScreen;

		public InstructionPositions()
		{
		}

		/// <summary>
		/// Derived from two anchors that RecalculateBasicInstructionPositions sets, so it is zero
		/// before that has run.
		/// </summary>
		public float ScreenWidth { get { return Right - LeftScreen; } }
		/// <summary>
		/// ShToWorld and WorldToSh scale by this value. WorldToSh divides by it, so a zero height
		/// gives an infinite or NaN float rather than an exception.
		/// </summary>
		public float ScreenHeight { get { return TopScreen - BotScreen; } }

		/// <summary>
		/// Lists most of the anchors plus the derived width and height, one per line, for logging.
		/// </summary>
		public override string ToString()
		{
			return string.Format(
				"LeftScreen: {0}\n" +
				"LeftFridge: {1}\n" +
				"MidScreenX: {2}\n" +
				"MidFridge: {3}\n" +
				"Right: {4}\n" +
				"TopScreen {5}\n" +
				"TopHearts {6}\n" +
				"TopIcon {7}\n" +
				"MidScreenZ {8}\n" +
				"BotPhrase {9}\n" +
				"BotScreen {10}\n" +
				" Width {11}\n" +
				" Height {12}",
				LeftScreen,
				LeftFridge,
				MidScreenX,
				MidFridge,
				Right,
				TopScreen,
				TopHearts,
				TopIcon,
				MidScreenZ,
				BotPhrase,
				BotScreen,
				ScreenWidth,
				ScreenHeight);
		}
	}

	public PhraseObject Phrase;
	public GameFlow CurFlow;
	public ConfettiController PuzzleSolvedConfetti;
	public int EligibleWordCount = 18;

	public StoryChapter CurChapter;
	public StoryChapterPuzzle CurPuzzle;
	/// <summary>
	/// Comes from the chapter's chptr_index. The save and next-chapter code treat it as one-based
	/// and subtract one before calling the index-based BeginChapter overloads.
	/// </summary>
	public int CurChapterIndex = 0;
	/// <summary>
	/// A value of -1 means no puzzle, which CurPuzzleName reports as "NO PUZZLE". Otherwise the
	/// name is one-based, so index 2 gives "Puzzle 3".
	/// </summary>
	public int CurPuzzleIndex = -1;
	/// <summary>
	/// Stays at -1 until UpdateFurthestChapter or ApplyPlayerData sets it. UpdateFurthestChapter
	/// only ever raises the chapter/puzzle pair.
	/// </summary>
	public int FurthestChapter = -1;
	public int FurthestPuzzle = -1;
	/// <summary>
	/// Raised by UpdateFurthestChapter and repaired after loading by ApplyPlayerData.
	/// </summary>
	public int FurthestChapterViewed = 1;

	/// <summary>
	/// Set from the current or previous story name when a puzzle begins, and restored from save
	/// data.
	/// </summary>
	public string LastStoryResource = string.Empty;

	public LookForCluesTutorialInstruction LookForCluesPrefab;

	/// <summary>
	/// While true, the end of the menu paper's roll-out starts chapter startup. It is cleared the
	/// first time that happens.
	/// </summary>
	public bool StartupOnMenuRollout = true;
	public bool LimitChapterSelect = true;
	public bool PermitStorySelect = true;
	/// <summary>
	/// Position in this array is the zero-based chapter index that the int BeginChapter overloads
	/// expect.
	/// </summary>
	public string[] ChapterNames
	{
		get { return ChapterManager.instance.ChapterNames; }
	}
	public string CurPuzzleName
	{
		get
		{
			if (CurPuzzleIndex < 0)
				return "NO PUZZLE";
			return "Puzzle " + (CurPuzzleIndex + 1);
		}
	}
	public string[] ChapterPuzzleNames(int chapterNdx)
	{
		return ChapterManager.instance.PuzzleNames(chapterNdx);
	}
	/// <summary>
	/// Saved remaining clue power wins when it is zero or more and the current flow permits
	/// beginning from a load. Otherwise the value is the puzzle's clue_power plus the extra
	/// starting power, e.g. 5 + 2 = 7. It is 0 with no puzzle.
	/// </summary>
	public int StartingCluePower
	{
		get
		{
			if (CurPuzzle == null)
				return 0;
			if (CurFlow != null && CurFlow.PData != null)
			{
				PlayerData.PuzzleProgress pProg = CurFlow.PData.ZProgress;
				if (pProg != null && pProg.RemainingCluePower >= 0 && CurFlow.PermitBeginFromLoad)
					return pProg.RemainingCluePower;
			}
			int pdval = CurPuzzle.clue_power;
			pdval += PowerManager.ExtraCluePower.StartingExtra;
			return pdval;
		}
	}
	/// <summary>
	/// Returns -1 as a marker when no flow is running, and GameTime below does the same.
	/// </summary>
	public float PlayTime
	{
		get
		{
			if (CurFlow != null)
				return CurFlow.PlayTime;
			return -1f;
		}
	}
	public float GameTime
	{
		get
		{
			if (CurFlow != null)
				return CurFlow.GameTime;
			return -1f;
		}
	}
	public string CurPhraseString
	{
		get
		{
			if (CurPuzzle == null)
				return string.Empty;
			return CurPuzzle.PhraseString;
		}
	}
	public int ChapterPuzzleCount
	{
		get
		{
			if (CurChapter == null)
				return 0;
			return CurChapter.PuzzleCount;
		}
	}

	/// <summary>
	/// Is false when no flow is set.
	/// </summary>
	public bool AllowHeartDeposit { get { return CurFlow == null ? false : CurFlow.AllowHeartDeposit; } }

	/// <summary>
	/// Filled from child objects in Awake; GetFlow looks up entries by name.
	/// </summary>
	public GameFlow[] Flows;

#region HACK_FOR_RELEASE
	/// <summary>
	/// Text of the yes/no toast raised by CheckNewChapterBeginning.
	/// </summary>
	public string BeginNewContentText = "The latest update includes a new chapter. Would you like to begin there?";
#endregion

	/// <summary>
	/// Set through HasNewChapters. CheckNewChapterBeginning does nothing unless it is true.
	/// </summary>
	protected bool mGameHasNewChapters = false;
	/// <summary>
	/// Polling flag for CheckNewChapterBeginning, cleared by _YesNoToastSelection when the player
	/// answers.
	/// </summary>
	protected bool mWaitingForNewChapterCheck = false;
	/// <summary>
	/// The player's answer to the new-content toast, read after the prompt and again in
	/// CompleteLazyLoad.
	/// </summary>
	protected bool mGoToNewChapter = false;
	/// <summary>
	/// Set by BeginPuzzle and cleared by _EndCurrentGame. BeginChapter asserts it is false.
	/// </summary>
	protected bool mPuzzleRunning = false;

	[Tooltip("Matched to magnet count!")]
	public Material[] InstructionMaterials;
	/// <summary>
	/// Built in Awake and sized to the material count, or zero when the array is unassigned.
	/// </summary>
	protected ChooseElimination mInstructionMatChooser;

    /// <summary>
    /// Matches the GameObject name ignoring case and returns the first match. Returns null when
    /// nothing matches or Flows is unset.
    /// </summary>
    public GameFlow GetFlow(string name)
    {
        if(Flows != null)
        {
            foreach(GameFlow gf in Flows)
            {
                if(String.Compare(gf.name, name, true) == 0)
                {
                    return gf;
                }
            }
        }
        return null;
    }

	/// <summary>
	/// GetComponentsInChildren without includeInactive skips inactive objects, so this must run
	/// before Awake deactivates the flows.
	/// </summary>
	private void GatherAllFlows()
	{
		Flows = GetComponentsInChildren<GameFlow>();
	}

    /// <summary>
    /// True only when hearts persist and the active hint's exact runtime type is
    /// NoHeartsPresentation; subclasses do not count.
    /// </summary>
    public static bool IsInterrupted
    {
        get
        {
            if (HeartManager.HasPersistentHearts)
            {
                RootHintPresentation activeHint = FridgeHintInput.HintListener.ActiveHint;
                if (activeHint == null)
                    return false;
                return activeHint.GetType() == typeof(NoHeartsPresentation);
            }
            return false;
        }
    }

    /// <summary>
    /// While interrupted, there must be an active phrase that is not yet complete.
    /// </summary>
    public static void ValidateGameState()
    {
        if (IsInterrupted)
        {
            PhraseObject p = PhraseObject.ActivePhrase;
            Asserts.Assert(p != null);
            Asserts.Assert(p.IsComplete == false);
        }
    }

	/// <summary>
	/// Reads the manager instance held by GameStateManager, as the other static members here also
	/// do, and converts its Sh size with the play-area conversion.
	/// </summary>
	public static float InstrSize
	{
		get
		{
			return PlayAreaConstants.ShToWorld( GameStateManager.GameFlow.InstructionPanelSizeSh );
		}
	}

	public static float InstrDepth
	{
		get
		{
			return GameStateManager.GameFlow.InstructionPanelDepth;
		}
	}

	public float InstructionPanelSizeSh;
	/// <summary>
	/// The Y height of the instruction plane. Plane(Vector3.up, -depth) below is the plane y =
	/// depth, and this value is also the Y of the combined CalculateInstructionPosition result.
	/// </summary>
	public float InstructionPanelDepth;

	/// <summary>
	/// Must be set before RunChapterStartup for the new-content prompt to appear.
	/// </summary>
	public bool HasNewChapters
	{
		get { return mGameHasNewChapters; }
		set { mGameHasNewChapters = value; }
	}

	/// <summary>
	/// Both equipment checks report false when no flow is current.
	/// </summary>
	public bool IsClueEquipped(HintType clue)
	{
		if (CurFlow == null)
			return false;
		return CurFlow.IsClueEquipped(clue);
	}
	public bool IsPowerEquipped(PowerType power)
	{
		if (CurFlow == null)
			return false;
		return CurFlow.IsPowerEquipped(power);
	}

	/// <summary>
	/// Prepares the menu paper's illustration bounds, mesh and sub-areas and leaves the paper
	/// inactive. It then unrolls it.
	/// </summary>
	public void DoMainMenuIntro(bool startupOnRollout)
	{
		StoryViewer story = ChapterManager.instance.Story;

		// Attempt to show puzzle bounds
		if (story.MenuPaper)
		{
			story.MenuPaper.SetupIllustrationBounds( story.Frame.PanelRect );

			story.MenuPaper.CreatePaperMesh(
				story.MenuPaper.RowVerts,
				story.MenuPaper.ColVerts );
			story.MenuPaper.SetupSubAreas();
			story.MenuPaper.gameObject.SetActive(false);
		}
		// _PaperRoll reads this flag when the menu paper finishes rolling out, to decide whether
		// to start chapter startup.
		StartupOnMenuRollout = startupOnRollout;
		ChapterManager.instance.Story.MenuPaper.UnrollIn();
	}

	private IEnumerator IntroduceMainMenu()
	{
		// Defers the menu intro until the end of the current frame.
		yield return new WaitForEndOfFrame();
		this.DoMainMenuIntro(true);
	}

	/// <summary>
	/// Offers to jump to new content, only for loaded saves in a game that has new chapters.
	/// </summary>
	private IEnumerator CheckNewChapterBeginning()
	{
		if (!HasNewChapters)
			yield break;
		if (!GameStateManager.UseLoadedPlayerData)
			yield break;
		// for now, only ask about new content when first starting the game
		int furthestChapter = GameStateManager.instance.PData.PProgress.FurthestChapterReached;
		int chapterCount = GameStateManager.ChapterCount(GameStateManager.instance.PData.GameVersion);

		// Chapter counts are taken for the save's game version. The prompt appears only when the
		// furthest chapter reached is beyond that count, e.g. count 4 and furthest 5, or in the
		// five-chapter case below.
		if (furthestChapter <= chapterCount)
		{
			// apply exception for a particular case
			if ( chapterCount == 5 )
			{
				if (furthestChapter == chapterCount && GameStateManager.instance.PData.PProgress.FurthestPuzzleReached == 1)
				{
					// This user is stuck here (couldn't borrow). Present them with this for future chapters
					Debug.LogWarning("Detected special case for CheckNewChapterBeginning");
				}
				else
				{
					yield break;
				}
			}
			else
			{
				yield break;
			}
		}

		Debug.LogWarning( "furthest chapter = " + furthestChapter + " chapterCount=" + chapterCount );
		Debug.LogWarning( GameStateManager.instance.PData.PProgress.FurthestPuzzleReached );
		// The flag is raised before the toast exists, so the answer handler always has a pending
		// wait to end.
		mWaitingForNewChapterCheck = true;

		// Registration comes before the toast is created and is removed once the answer arrives.
		Messenger.Register(typeof(MessageYesNoToastSelection), gameObject);
		YesNoToast.CreateInstance(BeginNewContentText);

		while (mWaitingForNewChapterCheck)
			yield return new WaitForEndOfFrame();

		Messenger.Unregister(typeof(MessageYesNoToastSelection), gameObject);

		// Waits a quarter second after the answer before acting on it.
		yield return new WaitForSeconds(.25f);

		if (mGoToNewChapter)
		{
			PlayerData.PlayerProgress pp = GameStateManager.instance.PData.PProgress;
			// Accepting moves the current position to the furthest chapter's first resource.
			// Resources are stored one-based here, and the puzzle progress is reset.
			pp.CurrentChapter = pp.FurthestChapterReached;
			pp.CurrentChapterResource = 1;
			GameStateManager.instance.PData.ZProgress = new PlayerData.PuzzleProgress();
		}
	}

	/// <summary>
	/// Stores the toast choice and releases the polling loop in CheckNewChapterBeginning.
	/// </summary>
	private void _YesNoToastSelection(MessageYesNoToastSelection msg)
	{
		mGoToNewChapter = msg.Selection;
		mWaitingForNewChapterCheck = false;
	}

	public bool PuzzleRunning { get { return mPuzzleRunning; } }

	public void DoChapterStartup()
	{
		StartCoroutine(RunChapterStartup());
	}

	/// <summary>
	/// The delayed overload, used by _PaperRoll with 0, which skips the wait.
	/// </summary>
	private IEnumerator DoChapterStartup(float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		StartCoroutine(RunChapterStartup());
	}

	/// <summary>
	/// StartCoroutine runs up to the first yield at once, so RunChapterStartup goes on to begin the
	/// chapter in the same frame. Three frames later the logged chapter and resource are the newly
	/// begun ones.
	/// </summary>
	private IEnumerator DelayedLogBeginSession()
	{
		for (int i = 0; i < 3; ++i)
			yield return new WaitForEndOfFrame();
		AnalyticEvents.LogBeginPlaySession(ChapterManager.CurChapter.chptr_index, ChapterManager.CurResourceIndex, ChapterManager.Resources.CurResource.ResourceName);
	}
	/// <summary>
	/// Runs in order: the new-content prompt, the lazy load, session logging, then either restoring
	/// the save or using configured start indices.
	/// </summary>
	private IEnumerator RunChapterStartup()
	{
		yield return StartCoroutine(CheckNewChapterBeginning());
		yield return StartCoroutine(CompleteLazyLoad());
		StartCoroutine(DelayedLogBeginSession());

		if (GameStateManager.UseLoadedPlayerData)
		{
			ApplyPlayerData(GameStateManager.instance.PData);
		}
		else
		{
			bool startOnStory = true;
			// The device start chapter is one-based and clamped at 0, so both 0 and 1 mean the
			// first chapter. Only the editor path can produce -1.
			int startChapter = Mathf.Max( GameStateManager.instance.DeviceStartChapter - 1, 0 );
			int startPuzzle = GameStateManager.instance.DeviceStartPuzzle;

			// The editor and Windows players use the editor start settings instead.
			if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				startChapter = GameStateManager.instance.EditorStartChapter - 1;
				startPuzzle = GameStateManager.instance.EditorStartPuzzle;
				startOnStory = GameStateManager.instance.EditorStartOnStory;
			}
			if (startChapter >= 0)
			{
				// Converts the one-based start puzzle to zero-based within the chapter, e.g. 0
				// becomes 0 and 99 with 10 puzzles becomes 9.
				startPuzzle = Mathf.Clamp(startPuzzle - 1, 0, ChapterManager.instance.AllChapters[startChapter].Resources.PuzzleCount - 1);

				if (startOnStory)
				{
					// The first puzzle of the first chapter starts at the chapter's opening story.
					// Later puzzles start at the story just before them.
					if (startPuzzle == 0 && startChapter == 0)
						BeginChapter(0, 0, StoryResourceType.STORY );
					else
					{
						BeginAtStoryBeforePuzzle(startChapter, startPuzzle);
						UpdateFurthestChapter();
					}
				}
				else
					BeginChapter(startChapter, startPuzzle, StoryResourceType.PUZZLE);
			}
			else
			{
				// With no start chapter, players begin at the first story, while the editor jumps
				// straight to puzzle index 3 of the first chapter.
				if (!Application.isEditor)
                {
                    BeginChapter(0, 0, StoryResourceType.STORY);
                }
                else
                {
                    BeginChapter(0, 3, StoryResourceType.PUZZLE);
                }
			}
		}
	}

	 /// <summary>
	 /// Creates the shared phrase, subscribes to game messages and heart position updates, then
	 /// launches.
	 /// </summary>
	 void Start()
	{
        Phrase = new PhraseObject();

		Messenger.Register(typeof(MessagePhraseSolved), gameObject);
		Messenger.Register(typeof(MessagePhraseDefeat), gameObject);
		Messenger.Register(typeof(MessageEndCurrentGame), gameObject);
		Messenger.Register(typeof(MessagePhraseLaidOut), gameObject);
		Messenger.Register(typeof(MessagePromptCreated), gameObject);
		Messenger.Register(typeof(MessageStampHit), gameObject);
		Messenger.Register(typeof(MessageContinueStory), gameObject);
		Messenger.Register(typeof(MessagePaperRoll), gameObject);
        HeartManager.AddPositionListener(this);
		StartCoroutine(LaunchGame());
	}

	void Awake()
	{
		int numChoices = (InstructionMaterials == null) ? 0 : InstructionMaterials.Length;
		mInstructionMatChooser = new ChooseElimination(numChoices);
		GatherAllFlows();
		// Every flow stays inactive until a puzzle needs one.
		foreach(GameFlow f in Flows)
		{
			f.gameObject.SetActive(false);
		}
		FurthestChapter = -1;
		FurthestPuzzle = -1;
	}

	/// <summary>
	/// Matches chapter names exactly and case-sensitively, unlike GetFlow.
	/// </summary>
	public bool HasChapter(string chapterName)
	{
		foreach (string cat in ChapterNames)
		{
			if (cat == chapterName)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the zero-based position, or -1 when the name is absent.
	/// </summary>
	public int GetChapterIndex(string chapterName)
	{
		int i = 0;
		foreach (string cat in ChapterNames)
		{
			if (cat == chapterName)
				return i;
			i += 1;
		}
		return -1;
	}

	public ChapterContainer LoadChapter(string chapterName)
	{
        return ChapterManager.instance.LoadChapter(chapterName);
	}

	/// <summary>
	/// Returns null when the chapter fails to load or curIndex is the last puzzle. For example,
	/// with 10 puzzles curIndex 9 gives null, and BeginNextPuzzle then moves to the next chapter.
	/// </summary>
	public StoryChapterPuzzle GetNextPuzzleInChapter(string chapterName, int curIndex)
	{
		ChapterContainer cont = this.LoadChapter(chapterName);
		if (cont == null)
			return null;
		StoryChapter cat = cont.Chapter;

		int newPuzzleNdx = curIndex + 1;

		if (newPuzzleNdx < cat.PuzzleCount)
		{
			return cat.puzzle[newPuzzleNdx];
		}

		return null;
	}

	/// <summary>
	/// Waits three frames, then shows the menu. In the editor the menu appears only when
	/// ShowMainMenu is set; otherwise play starts directly.
	/// </summary>
	private IEnumerator LaunchGame()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if (!Application.isEditor || GameStateManager.instance.ShowMainMenu)
        {
			StartCoroutine(IntroduceMainMenu());
        }
        else
            StartCoroutine(RunChapterStartup());
	}

	/// <summary>
	/// Requires CurChapter to be set and flow.PhraseIndex to already hold the zero-based puzzle
	/// index.
	/// </summary>
	public void StartPuzzle(GameFlow flow)
	{
		UnityEngine.Debug.Log("Starting puzzle with flow " + flow.name);
        CurFlow = flow;

        Asserts.Assert(
            flow.PhraseIndex < CurChapter.PuzzleCount);
        CurPuzzle = CurChapter.puzzle[flow.PhraseIndex];
        flow.InitializeFlow(this, CurChapter, CurPuzzle);
        GameStateManager.PuzzleDataDisposed = true;
	}

	/// <summary>
	/// Both int overloads take a zero-based index into ChapterNames. Out-of-range values only log
	/// an error.
	/// </summary>
	public void BeginChapter(int chapterIndex, StoryResourceType story)
	{
        if (chapterIndex < ChapterNames.Length && chapterIndex >= 0)
        {
			BeginChapter(ChapterNames[chapterIndex], story);
		} else
        {
			Debug.LogError(string.Format("Unable to begin category at index {0} (valid is {1}-{2})", chapterIndex, 0, ChapterNames.Length - 1));
		}
	}

	public void BeginChapter(int chapterIndex, int puzzleIndex, StoryResourceType story)
	{
		if (chapterIndex < ChapterNames.Length && chapterIndex >= 0)
		{
			BeginChapter(ChapterNames[chapterIndex], puzzleIndex, story);
		}
		else
		{
			Debug.LogError(string.Format("Unable to begin chapter at index {0} (valid is {1}-{2})", chapterIndex, 0, ChapterNames.Length - 1));
		}
	}

	/// <summary>
	/// Moves the chapter's resource cursor to the puzzle, steps back to the preceding story, reads
	/// that story index and rewinds the cursor. It then begins the chapter at that story.
	/// </summary>
	public void BeginAtStoryBeforePuzzle(int chapterIndex, int puzzleIndex)
	{
		if (chapterIndex >= ChapterNames.Length || chapterIndex < 0)
		{
			Debug.LogError(string.Format("Unable to begin chapter at index {0} (valid is {1}-{2})",
				chapterIndex,
				0, ChapterNames.Length - 1));
			return;
		}

		// The chapter is looked up by the built name "Chapter N" with N one-based, not through
		// ChapterNames.
		string chapterName = "Chapter " + (chapterIndex + 1);

		ChapterContainer cc = ChapterManager.instance.GetChapter(chapterName);
		if (cc == null)
			Debug.LogError("Unknown " + chapterName);
		ChapterResources thisChapterResources = cc.Resources;
		Asserts.Assert(thisChapterResources != null);

		// If the puzzle is missing, the cursor is rewound and nothing begins.
		bool found = thisChapterResources.JumpToPuzzle(puzzleIndex);
		if (!found)
		{
			Debug.LogError("Puzzle " + (puzzleIndex + 1) + " not found in " + chapterName);
			thisChapterResources.JumpToFirst();
			return;
		}
		thisChapterResources.ToPrevStoryResource();
		int storyIndex = thisChapterResources.CurStoryIndex;
		thisChapterResources.JumpToFirst();

		BeginChapter(chapterIndex, storyIndex, StoryResourceType.STORY);
	}

	/// <summary>
	/// Starts at resource 0, whose type is resolved inside the main overload when UNSPECIFIED.
	/// </summary>
	public void BeginChapter(string chapterName, StoryResourceType story)
	{
		BeginChapter(chapterName, 0, story);
	}

	/// <summary>
	/// Reads the current indices from ChapterManager and raises the furthest-reached and
	/// furthest-viewed records.
	/// </summary>
	private void UpdateFurthestChapter()
	{
		if (ChapterManager.instance == null)
			return;

		int curCatNdx,
			curPuzzleNdx;

		ChapterManager.instance.GetCurrentPuzzleIndices(out curCatNdx, out curPuzzleNdx);

		// special case - Puzzle solved. Peek to next puzzle indices
		if (PhraseObject.ActivePhrase != null && PhraseObject.ActivePhrase.IsComplete &&
			PhraseObject.ActivePhrase.Puzzle != null &&
			curCatNdx == this.CurChapterIndex &&
			PhraseObject.ActivePhrase.Puzzle.PuzzleIndex + 1 == curPuzzleNdx)
		{
			// A just-solved puzzle counts as reaching the next puzzle, which may be in the next
			// chapter.
			ChapterManager.instance.GetNextPuzzleIndices(out curCatNdx, out curPuzzleNdx);
		}

		// A higher chapter replaces both fields, the same chapter keeps the larger puzzle, and a
		// lower chapter is ignored. For example, furthest (2,4) with current (2,3) stays (2,4),
		// and current (3,1) gives (3,1).
		if (curCatNdx > FurthestChapter)
		{
			FurthestChapter = curCatNdx;
			FurthestPuzzle = curPuzzleNdx;
		}
		else if (curCatNdx == FurthestChapter)
		{
			FurthestPuzzle = Mathf.Max(FurthestPuzzle, curPuzzleNdx);
		}

		// Update the furthest chapter viewed
		int viewNdx = ChapterManager.CurChapterIndex;

		if (viewNdx > FurthestChapterViewed)
			FurthestChapterViewed = viewNdx;
		else if (viewNdx == FurthestChapterViewed)
		{
			if (viewNdx == ChapterManager.instance.ChapterCount)
			{
				if (ChapterManager.CurResourceIndex > ChapterManager.Resources.LastPuzzleIndex)
				{
					// special case - currently a viewing a final image with no puzzle. 
					// (similar to base justification in viewing a puzzle..)
					// Change: 'FurthestChapterViewed' needs to reflect furthestChapter.
					// Otherwise this user will not ever see next stage
					FurthestChapterViewed = FurthestChapter;
				}
			}
		}
	}

	public bool OnFurthestChapter { get { return CurChapterIndex >= FurthestChapter; } }

	/// <summary>
	/// The main entry point. It resolves the resource type and index, sets the current chapter and
	/// puzzle, updates progress, moves the resource cursor and shows the resource.
	/// </summary>
	public void BeginChapter(string chapterName, int startingResource, StoryResourceType story)
	{
		if (string.IsNullOrEmpty(chapterName))
		{
			Debug.LogError("Cannot begin NULL or empty chapter");
			return;
		}
		ChapterContainer container = LoadChapter(chapterName);
		if (container == null)
		{
			Debug.Log("Unable to load chapter " + chapterName);
			return;
		}

		// The manager's own phrase becomes the active phrase when none is set.
		if (PhraseObject.ActivePhrase == null)
			PhraseObject.ActivePhrase = Phrase;

		Asserts.Assert(!mPuzzleRunning);
		// Without chapter resources the start is forced to a puzzle. This also keeps the story
		// branch below from reading the missing resources.
		if (ChapterManager.Resources == null)
		{
			Debug.LogWarning("No Resources for " + container.Chapter.chptr_name);
			story = StoryResourceType.PUZZLE;
		}
		else if (story == StoryResourceType.UNSPECIFIED)
		{
			// For resource 0 the type comes from the current resource. If that is null the type
			// stays UNSPECIFIED, and every type other than PUZZLE takes the story branches below.
			if (startingResource == 0)
			{
				if (ChapterManager.Resources.CurResource != null)
					story = ChapterManager.Resources.CurResource.IsStory ? StoryResourceType.STORY : StoryResourceType.PUZZLE;
			}
			else
			{
				int newNdx;
				// A nonzero request is mapped by the resources to a concrete index and type.
				ChapterManager.Resources.GetSpecificResource(startingResource, out newNdx, out story);
				startingResource = newNdx;
			}
		}
		// The phrase intro sound and delay are enabled only when starting on a puzzle.
		MagnetMaker.FridgePhrase.PhraseInput.Layout.PlaySoundAndDelayIntro = (story == StoryResourceType.PUZZLE);

		// Clamps against the puzzle count for puzzles and the story panel count otherwise.
		if (story == StoryResourceType.PUZZLE)
			startingResource = Mathf.Clamp(startingResource, 0, container.Chapter.PuzzleCount - 1);
		else
			startingResource = Mathf.Clamp(startingResource, 0, ChapterManager.Resources.StoryPanelCount - 1);

		CurChapter = container.Chapter;
		CurChapterIndex = CurChapter.chptr_index;
		// A story start records puzzle index 0 and uses the first puzzle as CurPuzzle.
		CurPuzzleIndex = (story == StoryResourceType.PUZZLE) ? startingResource : 0;
		CurPuzzle = (story == StoryResourceType.PUZZLE) ? CurChapter.puzzle[CurPuzzleIndex] : CurChapter.puzzle[0];
		UpdateFurthestChapter();


		if (ChapterManager.Resources != null)
		{
			if (story == StoryResourceType.PUZZLE)
				ChapterManager.Resources.JumpToPuzzle(startingResource);
			else
				ChapterManager.Resources.JumpToStory(startingResource);
			// This runs only when the chapter begun is the furthest one reached.
			if (CurChapterIndex == FurthestChapter)
				ChapterManager.Resources.MarkUsed(FurthestPuzzle - 1);
		}
		ChapterManager.instance.ShowCurrentResource();
	}

	/// <summary>
	/// The flow's PhraseIndex must already be set; StartPuzzle reads it to choose CurPuzzle.
	/// </summary>
	public void SetupFlow(GameFlow flow)
	{
		CurFlow = flow;
		CurPuzzleIndex = flow.PhraseIndex;
		UpdateFurthestChapter();
		StartPuzzle(flow);
	}

	/// <summary>
	/// Increments the one-based index and wraps past the last chapter. For example, with 5 chapters
	/// 5 becomes 6, then 1, and BeginChapter(0) starts the first chapter.
	/// </summary>
	public void BeginNextChapter()
	{
		CurChapterIndex++;
		if (CurChapterIndex > ChapterNames.Length)
			CurChapterIndex = 1;
		BeginChapter(CurChapterIndex - 1, StoryResourceType.UNSPECIFIED);
	}

	/// <summary>
	/// Takes a zero-based index, although the error message shows it one-based. The last story name
	/// is recorded before the puzzle starts.
	/// </summary>
	public void BeginPuzzle(int puzzleIndex)
	{
		if (CurChapter == null)
		{
			Debug.LogError("No Chapter");
			return;
		}

		if (puzzleIndex < 0 || puzzleIndex >= CurChapter.PuzzleCount)
		{
			Debug.LogError(string.Format("Cannot begin puzzle {0} (valid [0-{1}])", puzzleIndex + 1, CurChapter.PuzzleCount));
			return;
		}
		LastStoryResource = ChapterManager.Resources.CurOrPrevStoryName;
		StoryChapterPuzzle phrase = CurChapter.puzzle[puzzleIndex];
		if (phrase != null)
		{
			GameFlow flow = GetFlow(phrase.flow);
			if (flow == null)
				Debug.LogError(string.Format("Category {0} contains invalid starting flow {1}", CurChapter.chptr_name, CurPuzzle.flow));
			// Marks the puzzle as running before setup, so BeginChapter's assertion holds until
			// _EndCurrentGame clears it.
			mPuzzleRunning = true;

			flow.PhraseIndex = puzzleIndex;
			SetupFlow(flow);
		}
	}

	/// <summary>
	/// Continues with the next puzzle in the current chapter, or the next chapter when there is
	/// none.
	/// </summary>
	public void BeginNextPuzzle()
	{
		StoryChapterPuzzle phrase = GetNextPuzzleInChapter(CurChapter.chptr_name, CurPuzzleIndex);
		if (phrase != null)
		{
			GameFlow flow = GetFlow(phrase.flow);
			flow.PhraseIndex = CurPuzzleIndex + 1;
			SetupFlow(flow);
		}
		else
		{
			BeginNextChapter();
		}
	}

	/// <summary>
	/// Reacts only to the menu paper's END_OUT event while StartupOnMenuRollout is set, so startup
	/// runs once.
	/// </summary>
	private void _PaperRoll(MessagePaperRoll msg)
	{
		if (StartupOnMenuRollout && msg.State == MessagePaperRoll.BeginEnd.END_OUT)
		{
			if (msg.Paper == ChapterManager.instance.Story.MenuPaper)
			{
				StartupOnMenuRollout = false;
				StartCoroutine( DoChapterStartup(0f) );
			}
		}
	}

	/// <summary>
	/// Hearts are deposited only for an original solve, after a 0.2 second completion delay. Music,
	/// cheering, confetti and delayed butterflies follow.
	/// </summary>
	private void _PhraseSolved(MessagePhraseSolved msg)
	{
        CurFlow.OriginalSolve = msg.OriginalSolve;
		StartCoroutine(HandlePuzzleCompleted(.2f, msg.OriginalSolve));
        PlayOptions options = new PlayOptions(true);
        options.Volume = .6f;
		AudioMixer.instance.StopAllBackgroundTracks();
        AudioMixer.Play("NewPuzzle", options);

        AudioMixer.Play("CrowdCheer", 2f);

		if (PuzzleSolvedConfetti)
		{
			PuzzleSolvedConfetti.ActivateConfetti();
		}
		StartCoroutine(DelayedSpawnButterflies());
	}

    /// <summary>
    /// Butterflies spawn after 2 seconds and only at butterfly level 3 or higher.
    /// </summary>
    private IEnumerator DelayedSpawnButterflies()
    {
        yield return new WaitForSeconds(2.0f);

		int butterflyLevel = PowerManager.ButterflyPower.ButterflyLevel;

		if (butterflyLevel >= 3)
		{
	        PlayAreaConstants.Butterflies.RandomSpawn(PlayAreaConstants.Butterflies.CenterSpawnCount, .1f);
		}
    }

	/// <summary>
	/// A defeat never deposits hearts and uses a slightly longer delay.
	/// </summary>
	private void _PhraseDefeat(MessagePhraseDefeat msg)
	{
		StartCoroutine(HandlePuzzleCompleted(.333f, false));
	}

	/// <summary>
	/// Hearts are removed when the puzzle does not use the bank, and also when there is no puzzle.
	/// Bank puzzles deposit hearts only when allowed and otherwise keep them. After the delay, a
	/// stamp hit and a stamp release are posted one frame apart.
	/// </summary>
	private IEnumerator HandlePuzzleCompleted(float delay, bool allowHeartDeposit)
	{
		StoryChapterPuzzle Puzzle = GameStateManager.GameFlow.CurPuzzle;
		bool removeHearts = true;
		if (Puzzle != null)
		{
			removeHearts = !Puzzle.use_bank;

		}
		else
		{
			Debug.LogError("No puzzle");
		}

		if (removeHearts)
		{
			HeartManager.instance.RemoveAllHearts(true);
		}
		else if (allowHeartDeposit)
			StartCoroutine(DepositAllHearts());

		yield return new WaitForSeconds(delay);

		StartCoroutine(CompleteStamp());
	}

	/// <summary>
	/// Handles stamp-hit messages by moving on to the results menu.
	/// </summary>
	private void _StampHit(MessageStampHit msg)
	{
		StartCoroutine(OrderToResults());
	}

	public void StopConfetti()
	{
		if (PuzzleSolvedConfetti)
		{
			PuzzleSolvedConfetti.DeactivateConfetti();
		}
	}

	private void _ContinueStory(MessageContinueStory msg)
	{
        StopConfetti();
	}

	private IEnumerator CompleteStamp()
	{
		new MessageStampHit(null);
		yield return new WaitForEndOfFrame();
		new MessageStampRelease(null);
	}

	/// <summary>
	/// Forces the active phrase's prompt hint if another hint or none is showing, then stamps once
	/// the prompt is up.
	/// </summary>
	private void StampResults()
	{
        // force the prompt
        RootHintPresentation Preso = FridgeHintInput.HintListener.ActiveHint;
        if (Preso == null || Preso.HType != HintType.PROMPT)
        {
            FridgeHintInput.HintListener.RequestOverride(PhraseObject.ActivePhrase.PromptClue.Presentation);
        }

		StartCoroutine(WaitForPromptPresoAndStamp());
    }

    /// <summary>
    /// Waits the hearts' entrance delay before depositing them.
    /// </summary>
    private IEnumerator DepositAllHearts()
    {
        yield return new WaitForSeconds(HeartManager.Clues.PostHeartEntranceDelay);
        HeartManager.instance.DepositAllHearts();
    }

    private IEnumerator WaitForPromptPresoAndStamp()
    {
        RootHintPresentation Preso = FridgeHintInput.HintListener.ActiveHint;
		bool transitionPerformed = false;
        // Polls every frame until the prompt hint is active.
        while (Preso == null || Preso.HType != HintType.PROMPT)
        {
            yield return new WaitForEndOfFrame();
            Preso = FridgeHintInput.HintListener.ActiveHint;
			transitionPerformed = true;
        }
		// An extra 0.2 seconds is added only if the loop had to wait for the prompt to appear.
		if (transitionPerformed)
			yield return new WaitForSeconds(.2f);
        new MessageStampHit(null);
        yield return new WaitForEndOfFrame();
        new MessageStampRelease(null);
    }

	/// <summary>
	/// Waits until the phrase layout is idle and at most two hearts remain. It then makes the
	/// results menu available, moves to it, clears the hint override and hides the mini prompt.
	/// </summary>
	private IEnumerator OrderToResults()
	{
		FridgePhraseLayout phraseLayout = MagnetMaker.FridgePhrase.PhraseInput.Layout;

		while (phraseLayout.isBusy)
		{
			yield return new WaitForEndOfFrame();
		}

		while (HeartManager.RemainingHeartCount > 2)
		{
			yield return new WaitForEndOfFrame();
		}

		FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		order.MakeSubsetAvailable(
			new string[] { FreezerResultsMenuList.NAME });

		FreezerInputHandler.OrderTo(FreezerResultsMenuList.NAME);

		FridgeHintInput.HintListener.ClearOverride();

		FridgeHintInput.instance.HintIcon.MiniPromptEnabled = false;
	}

	/// <summary>
	/// Clears the running flag so a later BeginChapter passes its assertion, and detaches the
	/// puzzle from the phrase.
	/// </summary>
	private void _EndCurrentGame(MessageEndCurrentGame msg)
	{
		mPuzzleRunning = false;

		if (Phrase != null)
		{
			Phrase.Puzzle = null;
		}
	}

	#region InstructionPositioning
	/// <summary>
	/// Remains all zeros until heart positions are first calculated.
	/// </summary>
	public InstructionPositions Positions = new InstructionPositions();

	/// <summary>
	/// Starts the recalculation as its own coroutine and finishes at once, so the caller is not
	/// held up.
	/// </summary>
	public IEnumerator OnHeartPositionsCalculated()
	{
		StartCoroutine(RecalculateBasicInstructionPositions());
		yield break;
	}

	/// <summary>
	/// Sets BotPhrase, which also becomes BotPrompt when a prompt has no presentation.
	/// </summary>
	private void _PhraseLaidOut(MessagePhraseLaidOut msg)
	{
		// triggers precipitously after phrase layout
		RecalculatePhrasePosition();
	}

	private void _PromptCreated(MessagePromptCreated msg)
	{
		// triggers precipitously after phrase layout 
		// and call to add prompt clue
		RecalculatePromptPos(msg.Prompt);
	}

	/// <summary>
	/// Refreshes the furthest records first, so the save holds the latest values. The resource
	/// index is stored one-based, matching the minus one in ApplyPlayerData.
	/// </summary>
	public void CollectPlayerData(PlayerData data)
	{
		PlayerData.PlayerProgress pp = data.PProgress;
		UpdateFurthestChapter();

		pp.CurrentChapter = this.CurChapterIndex;
		pp.CurrentChapterResource = ChapterManager.CurResourceIndex + 1;
		pp.FurthestChapterReached = this.FurthestChapter;
		pp.FurthestPuzzleReached = this.FurthestPuzzle;
		pp.FurthestChapterViewed = this.FurthestChapterViewed;
		pp.LastPlayTime = DateTime.UtcNow;
		pp.TotalPlayTime = PlayAreaConstants.TotalPlayTime;
		pp.ChapterPuzzle = ChapterManager.Resources.LastUsedPuzzleIndex();
	}
	/// <summary>
	/// The order matters: the data is applied and clamped, the fields and other managers are
	/// restored, the chapter is begun, and then the progress records are fixed.
	/// </summary>
	public void ApplyPlayerData(PlayerData data)
	{
		data.ApplyData();
		PlayerData.PlayerProgress pp = data.PProgress;

        // Apply player data with respect to story
        if (!pp.GameComplete)
        {
            // Furthest values are clamped only for an unfinished game. The current position is
            // always clamped.
            ChapterManager.instance.ClampChapterAndResource(ref pp.FurthestChapterReached, ref pp.FurthestPuzzleReached);
        }
        ChapterManager.instance.ClampChapterAndResource(ref pp.CurrentChapter, ref pp.CurrentChapterResource);
        FurthestChapter = pp.FurthestChapterReached;
		FurthestPuzzle = pp.FurthestPuzzleReached;
		FurthestChapterViewed = pp.FurthestChapterViewed;
		LastStoryResource = pp.LastStoryResource;
		PlayAreaConstants.TotalPlayTime = pp.TotalPlayTime;

        BankManager.instance.ApplyPlayerData(data);
		HeartManager.instance.ApplyPlayerData(data);
		StoreManager.instance.ApplyPlayerData(data);
		// Both saved values are one-based. UNSPECIFIED lets BeginChapter derive the resource type
		// from the index.
		BeginChapter(pp.CurrentChapter - 1, pp.CurrentChapterResource - 1,
			StoryResourceType.UNSPECIFIED );
        UpdateFurthestChapter();
		if (pp.ChapterPuzzle > 0)
			ChapterManager.Resources.MarkUsed(pp.ChapterPuzzle);

		// Repairs a viewed record that lags behind. For example, furthest chapter 3 with puzzle 4
		// gives 3, with puzzle 1 gives max(2,1) = 2, and furthest chapter 1 gives 1.
		if (FurthestChapter > FurthestChapterViewed)
		{
			if (FurthestChapter > 1)
			{
				if (FurthestPuzzle > 1)
					FurthestChapterViewed = FurthestChapter;
				else
					FurthestChapterViewed = Mathf.Max(FurthestChapter - 1, 1);
			}
			else
				FurthestChapterViewed = 1;
		}
	}

	/// <summary>
	/// Returns the last material in the array, or null when the array is unassigned.
	/// </summary>
	public static Material NextInstructionMaterial
	{
		get
		{
			GameFlowManager flowMgr = GameStateManager.GameFlow;
			if (flowMgr.InstructionMaterials == null)
				return null;

			int lastMatNdx = flowMgr.InstructionMaterials.Length - 1;
			return flowMgr.InstructionMaterials[lastMatNdx];
		}
	}

	/// <summary>
	/// LEFT anchors put the panel's left edge on the anchor by adding half the width, RIGHT anchors
	/// subtract it, and MID anchors centre the panel. For example, LeftScreen -10 with width 4
	/// gives -8. Unlisted values give 0.
	/// </summary>
	public static float CalculateInstructionPosition(Vector3 panelSize, MessageHorizontal h)
	{
		float outpos = 0f;
		InstructionPositions p = GameStateManager.GameFlow.Positions;
		switch (h)
		{
			case MessageHorizontal.LEFT_SCREEN:
				outpos = p.LeftScreen + panelSize.x * .5f;
				break;
			case MessageHorizontal.LEFT_SCREEN_OFFSET:
				outpos = p.LeftScreen + panelSize.x * .5f + PlayAreaConstants.ShToWorld(2f);
				break;
			case MessageHorizontal.LEFT_FREEZER:
				outpos = p.LeftFreezer + panelSize.x * .5f;
				break;
			case MessageHorizontal.LEFT_FRIDGE:
				outpos = p.LeftFridge + panelSize.x * .5f;
				break;
			case MessageHorizontal.MID_FREEZER:
				outpos = (p.LeftScreen + p.LeftFreezer) * .5f;
				break;
			case MessageHorizontal.MID_SCREEN:
				outpos = p.MidScreenX;
				break;
			case MessageHorizontal.MID_FRIDGE:
				outpos = p.MidFridge;
				break;
			case MessageHorizontal.RIGHT_FRIDGE:
				// Puts the panel's right edge at the fridge's left anchor.
				outpos = p.LeftFridge - panelSize.x * .5f;
				break;
			case MessageHorizontal.RIGHT_OFFSET:
				outpos = p.Right - panelSize.x * .5f - PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterTitleSpacingSh);
				break;
			case MessageHorizontal.RIGHT:
				outpos = p.Right - panelSize.x * .5f;
				break;
		}
		return outpos;
	}

	/// <summary>
	/// TOP anchors put the panel's top edge on the anchor using half the Z size, and BOT anchors
	/// put its bottom edge there. MID_HINT_AREA is handled only by the three-argument overload;
	/// here it gives 0.
	/// </summary>
	public static float CalculateInstructionPosition(Vector3 panelSize, MessageVertical v)
	{
		float outpos = 0f;
		InstructionPositions p = GameStateManager.GameFlow.Positions;
		switch (v)
		{
			case MessageVertical.TOP_SCREEN:
				outpos = p.TopScreen - panelSize.z * .5f;
				break;
			case MessageVertical.TOP_HEARTS:
				outpos = p.TopHearts - panelSize.z * .5f;
				break;
			case MessageVertical.TOP_ICON:
				outpos = p.TopIcon - panelSize.z * .5f;
				break;
			case MessageVertical.MID_SCREEN:
				outpos = p.MidScreenZ;
				break;
			case MessageVertical.BOT_PHRASE:
				outpos = p.BotPhrase + panelSize.z * .5f;
				break;
			case MessageVertical.BOT_PROMPT:
				outpos = p.BotPrompt + panelSize.z * .5f;
				break;
			case MessageVertical.BOT_SCREEN:
				outpos = p.BotScreen + panelSize.z * .5f;
				break;
		}
		return outpos;
	}

	/// <summary>
	/// Combines both axes and uses the instruction plane depth as Y.
	/// </summary>
	public static Vector3 CalculateInstructionPosition(Vector3 panelSize, MessageHorizontal h, MessageVertical v)
	{
		InstructionPositions p = GameStateManager.GameFlow.Positions;
		Vector3 outpos = new Vector3(0f, GameStateManager.GameFlow.InstructionPanelDepth, 0f);
		switch (h)
		{
			case MessageHorizontal.LEFT_SCREEN:
				outpos.x = p.LeftScreen + panelSize.x * .5f;
				break;
			case MessageHorizontal.LEFT_SCREEN_OFFSET:
				outpos.x = p.LeftScreen + panelSize.x * .5f + PlayAreaConstants.ShToWorld(2f);
				break;
			case MessageHorizontal.LEFT_FREEZER:
				outpos.x = p.LeftFreezer + panelSize.x * .5f;
				break;
			case MessageHorizontal.LEFT_FRIDGE:
				outpos.x = p.LeftFridge + panelSize.x * .5f;
				break;
			case MessageHorizontal.MID_SCREEN:
				outpos.x = p.MidScreenX;
				break;
			case MessageHorizontal.MID_FREEZER:
				outpos.x = (p.LeftScreen + p.LeftFreezer) * .5f;
				break;
			case MessageHorizontal.MID_FRIDGE:
				outpos.x = p.MidFridge;
				break;
			case MessageHorizontal.RIGHT_FRIDGE:
				outpos.x = p.LeftFridge - panelSize.x * .5f;
				break;
			case MessageHorizontal.RIGHT_OFFSET:
				outpos.x = p.Right - panelSize.x * .5f - PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterTitleSpacingSh);
				break;
			case MessageHorizontal.RIGHT:
				outpos.x = p.Right - panelSize.x * .5f;
				break;
		}
		switch (v)
		{
			case MessageVertical.TOP_SCREEN:
				outpos.z = p.TopScreen - panelSize.z * .5f;
				break;
			case MessageVertical.TOP_HEARTS:
				outpos.z = p.TopHearts - panelSize.z * .5f;
				break;
			case MessageVertical.TOP_ICON:
				outpos.z = p.TopIcon - panelSize.z * .5f;
				break;
			case MessageVertical.MID_SCREEN:
				outpos.z = p.MidScreenZ;
				break;
			case MessageVertical.MID_HINT_AREA:
				// Centres between the prompt's top and the area below the hearts, e.g. BotPrompt 2
				// and TopHearts 8 give 5. The panel size is not used.
				outpos.z = (p.BotPrompt + p.TopHearts) / 2;
				break;
			case MessageVertical.BOT_PHRASE:
				outpos.z = p.BotPhrase + panelSize.z * .5f;
				break;
			case MessageVertical.BOT_PROMPT:
				outpos.z = p.BotPrompt + panelSize.z * .5f;
				break;
			case MessageVertical.BOT_SCREEN:
				outpos.z = p.BotScreen + panelSize.z * .5f;
				break;
		}
		return outpos;
	}

	/// <summary>
	/// Sh is a percentage of the instruction plane's screen height. For example, height 20 and sh 5
	/// give 1, and WorldToSh(1) gives 5.
	/// </summary>
	public static float ShToWorld(float sh)
	{
		return sh * .01f * GameStateManager.GameFlow.Positions.ScreenHeight;
	}
	public static float WorldToSh(float world)
	{
		return world / GameStateManager.GameFlow.Positions.ScreenHeight * 100f;
	}

	/// <summary>
	/// Waits for the end of the frame, then intersects camera rays with the plane y =
	/// InstructionPanelDepth. Rays through the screen centre and edge midpoints give the screen
	/// bounds.
	/// </summary>
	protected IEnumerator RecalculateBasicInstructionPositions()
	{
		yield return new WaitForEndOfFrame();

		Vector3 pos = new Vector3(0f, 0f, 0f);
		Vector3 camPos = Camera.main.transform.position;
		Ray r = Camera.main.ScreenPointToRay(new Vector2(Screen.width * .5f, Screen.height * .5f));
		Plane p = new Plane(Vector3.up, -InstructionPanelDepth);
		float t;
		Vector3 intrx;
		int hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Asserts.Assert(hit >= 0);

		Positions.MidScreenX = intrx.x;
		Positions.MidScreenZ = intrx.z;

		r = Camera.main.ScreenPointToRay(new Vector2(0f, Screen.height * .5f));
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.LeftScreen = intrx.x;

		r = Camera.main.ScreenPointToRay(new Vector2(Screen.width, Screen.height * .5f));
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.Right = intrx.x;

		r = Camera.main.ScreenPointToRay(new Vector2(Screen.width * .5f, Screen.height));
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.TopScreen = intrx.z;

		r = Camera.main.ScreenPointToRay(new Vector2(Screen.width * .5f, 0f));
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.BotScreen = intrx.z;

		// Fridge, freezer, heart and icon anchors are world points at y = 0, projected along the
		// camera ray through each point onto the instruction plane.
		pos.x = PlayAreaConstants.FreezerSize.Right + PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh * 1.5f);
		r = new Ray(camPos, (pos - camPos).normalized);
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.LeftFreezer = intrx.x;

		pos.x = PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh * 1.5f);
		r = new Ray(camPos, (pos - camPos).normalized);
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.LeftFridge = intrx.x;

		pos.x = (PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FridgeSize.Right) * .5f;
		r = new Ray(camPos, (pos - camPos).normalized);
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.MidFridge = intrx.x;

		// X is reset to 0 so the Z-only anchors project from the centre line.
		pos.x = 0f;
		pos.z = HeartManager.instance.HeartBottomLine - PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh);
		r = new Ray(camPos, (pos - camPos).normalized);
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.TopHearts = intrx.z;

		pos.z = FridgeHintInput.instance.HintIcon.IconBottom - PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh);
		r = new Ray(camPos, (pos - camPos).normalized);
		hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Positions.TopIcon = intrx.z;
	}
	/// <summary>
	/// Projects a point one region spacing past the phrase layout's top edge onto the instruction
	/// plane.
	/// </summary>
	protected void RecalculatePhrasePosition()
	{
		Vector3 pos = new Vector3(0f, 0f, 0f);
		Vector3 camPos = Camera.main.transform.position;

		pos.z = MagnetMaker.FridgePhrase.PhraseInput.Layout.LayoutTop + PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh);
		Ray r = new Ray(camPos, (pos - camPos).normalized);
		Plane p = new Plane(Vector3.up, -InstructionPanelDepth);
		float t;
		Vector3 intrx;
		int hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Asserts.Assert(hit >= 0);

		Positions.BotPhrase = intrx.z;
	}
	/// <summary>
	/// Projects the prompt's AbovePromptSubject Z onto the instruction plane.
	/// </summary>
	protected void RecalculatePromptPos(PromptResult prompt)
	{
		if (prompt.Presentation == null)
		{
			// no prompt means there is no changes to the bot prompt position
			Positions.BotPrompt = Positions.BotPhrase;
			return;
		}
		Vector3 pos = new Vector3(0f, 0f, 0f);
		Vector3 camPos = Camera.main.transform.position;

		pos.z = (prompt.Presentation as PromptPresentation).AbovePromptSubject;
		Ray r = new Ray(camPos, (pos - camPos).normalized);
		Plane p = new Plane(Vector3.up, -InstructionPanelDepth);
		float t;
		Vector3 intrx;
		int hit = IntrxRayPlane.Intersect(r, p, out t, out intrx);
		Asserts.Assert(hit >= 0);

		Positions.BotPrompt = intrx.z;
	}
	/// <summary>
	/// Returns at once if the early lazy load is done; otherwise it requests urgent loading and
	/// polls each frame.
	/// </summary>
	protected IEnumerator CompleteLazyLoad()
	{
		if (LazyLoadManager.instance.EarlyComplete)
			yield break;

		LazyLoadManager.instance.LoadEarlyUrgently();

		while (!LazyLoadManager.instance.EarlyComplete)
			yield return new WaitForEndOfFrame();

		// Runs after CheckNewChapterBeginning, so mGoToNewChapter holds the toast answer. The
		// clamp runs only when the early load had to be waited for, because the early return above
		// skips it.
		if (mGoToNewChapter)
		{
			PlayerData.PlayerProgress pp = GameStateManager.instance.PData.PProgress;
			int puzzle = 1;
			ChapterManager.instance.ClampChapterAndResource(
				ref pp.CurrentChapterResource, ref puzzle);
		}
	}
	#endregion InstructionPositioning
}
