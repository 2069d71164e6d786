using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Singleton that loads every chapter file at start, keeps the current chapter and its position
/// among story panels and puzzles, and shows the current one: a story panel in the story viewer,
/// or a puzzle through GameFlowManager.BeginPuzzle.
/// </summary>
public class ChapterManager : MonoBehaviour
{
    public static ChapterManager instance;

    /// <summary>
    /// Chapter files, in chapter order, under Resources/&lt;ChapterFolder&gt;/.
    /// </summary>
    public string ChapterFolder = "Chapters";
    public string[] ChapterFiles = new string[] { "Chapter 1", "Chapter 2", "Chapter 3" };

    public StoryViewer Story;
    /// <summary>
    /// Image panel put on each story panel magnet; its renderer's second material shows the image.
    /// </summary>
    public Transform StoryPanelPrefab;
    public PlayOptions NewPuzzleSoundDelay = new PlayOptions(0.5f);

    [System.Serializable]
    public class CatCollection
    {
        /// <summary>
        /// Images under Resources, shown when a cat image clue cannot be downloaded.
        /// </summary>
        public string[] PictureNames = new string[] { "Cats/cat1", "Cats/cat2" };

        /// <summary>
        /// A random picture; null without pictures.
        /// </summary>
        public Texture2D GetPicture()
        {
            if (PictureNames == null || PictureNames.Length == 0)
                return null;
            string name = PictureNames[UnityEngine.Random.Range(0, PictureNames.Length)];
            return UnityEngine.Resources.Load(name, typeof(Texture2D)) as Texture2D;
        }
    }
    public CatCollection Cats = new CatCollection();

    protected ChapterContainer[] mChapters;
    protected ChapterContainer mCurrent;

    public ChapterContainer[] AllChapters
    {
        get { return mChapters; }
    }

    public int ChapterCount
    {
        get { return mChapters.Length; }
    }

    public string[] ChapterNames
    {
        get
        {
            string[] names = new string[mChapters.Length];
            for (int i = 0; i < mChapters.Length; i++)
            {
                names[i] = mChapters[i].Chapter.chptr_name;
            }
            return names;
        }
    }

    public static StoryViewer Viewer
    {
        get { return instance.Story; }
    }

    public static StoryChapter CurChapter
    {
        get { return (instance == null || instance.mCurrent == null) ? null : instance.mCurrent.Chapter; }
    }

    public static ChapterResources Resources
    {
        get { return (instance == null || instance.mCurrent == null) ? null : instance.mCurrent.Resources; }
    }

    /// <summary>
    /// One-based index of the current chapter; 0 before one is loaded.
    /// </summary>
    public static int CurChapterIndex
    {
        get { return CurChapter == null ? 0 : CurChapter.chptr_index; }
    }

    /// <summary>
    /// Register index of the current story panel or puzzle.
    /// </summary>
    public static int CurResourceIndex
    {
        get { return Resources == null ? 0 : Resources.CurIndex; }
    }

    public static string CurPuzzleName
    {
        get
        {
            if (Resources == null || Resources.CurResource == null || !Resources.CurResource.IsPuzzle)
                return string.Empty;
            return CurChapter.puzzle[Resources.CurResource.PuzzleNumber - 1].name;
        }
    }

    /// <summary>
    /// The current resource is a puzzle.
    /// </summary>
    public static bool PuzzleShowing
    {
        get { return Resources != null && Resources.CurResource != null && Resources.CurResource.IsPuzzle; }
    }

    public static bool HasWorkingPrompt
    {
        get
        {
            PhraseObject phrase = PhraseObject.ActivePhrase;
            return phrase != null && phrase.PromptClue != null && phrase.PromptClue.Presentation != null;
        }
    }

    /// <summary>
    /// Puzzles are passed over while the replay checkbox says so.
    /// </summary>
    protected static bool SkipPuzzles
    {
        get { return instance.Story != null && instance.Story.SkipPuzzles; }
    }

    /// <summary>
    /// What follows the current resource is a puzzle.
    /// </summary>
    public static bool isNextPuzzle
    {
        get
        {
            if (Resources == null)
                return false;
            int next = Resources.NextIndex(SkipPuzzles);
            return next >= 0 && Resources.Register[next].IsPuzzle;
        }
    }

    /// <summary>
    /// What follows the current resource is a story panel; past the end of a chapter that is the
    /// next chapter's opening panel.
    /// </summary>
    public static bool isNextStory
    {
        get { return Resources != null && !isNextPuzzle; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this);
        LoadAllChapters();
        // The first chapter is current until one is begun.
        mCurrent = mChapters[0];
    }

    void Start()
    {
        Messenger.Register(typeof(MessageContinueStory), gameObject);
        Messenger.Register(typeof(MessagePromptCreated), gameObject);
    }

    /// <summary>
    /// Reads each chapter file and builds its register on a child object named after the chapter.
    /// </summary>
    protected void LoadAllChapters()
    {
        XmlSerializer ser = new XmlSerializer(typeof(StoryChapter));
        mChapters = new ChapterContainer[ChapterFiles.Length];
        for (int i = 0; i < ChapterFiles.Length; i++)
        {
            TextAsset xml = UnityEngine.Resources.Load(ChapterFolder + "/" + ChapterFiles[i], typeof(TextAsset)) as TextAsset;
            StreamReader reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml.text)));
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            StoryChapter chapter = ser.Deserialize(XmlReader.Create(reader, settings)) as StoryChapter;
            chapter.OnLoadComplete();

            GameObject go = new GameObject(chapter.chptr_name);
            go.transform.parent = transform;
            ChapterResources res = go.AddComponent<ChapterResources>();
            res.Setup(chapter);

            mChapters[i] = new ChapterContainer(chapter, res);
        }
    }

    public ChapterContainer GetChapter(string chapterName)
    {
        foreach (ChapterContainer cc in mChapters)
        {
            if (cc.Chapter.chptr_name == chapterName)
                return cc;
        }
        return null;
    }

    /// <summary>
    /// Makes the named chapter the current one. A chapter that was not current starts at its
    /// first resource.
    /// </summary>
    public ChapterContainer LoadChapter(string chapterName)
    {
        ChapterContainer cc = GetChapter(chapterName);
        if (cc == null || cc == mCurrent)
            return cc;
        mCurrent = cc;
        cc.Resources.JumpToFirst();
        new MessageChapterLoaded(cc.Resources);
        new MessageChapterStarted(cc.Chapter);
        return cc;
    }

    public ChapterResources.StoryResource[] ChapterRes(int chapterIndex)
    {
        return mChapters[chapterIndex].Resources.Register;
    }

    /// <summary>
    /// "1: name", "2: name"…, the form the chapter select list parses.
    /// </summary>
    public string[] PuzzleNames(int chapterIndex)
    {
        StoryChapterPuzzle[] puzzles = mChapters[chapterIndex].Chapter.puzzle;
        string[] names = new string[puzzles.Length];
        for (int i = 0; i < puzzles.Length; i++)
        {
            names[i] = (i + 1) + ": " + puzzles[i].name;
        }
        return names;
    }

    /// <summary>
    /// Keeps a one-based chapter and resource number inside the chapters and that chapter's
    /// register.
    /// </summary>
    public void ClampChapterAndResource(ref int chapter, ref int resource)
    {
        chapter = Mathf.Clamp(chapter, 1, mChapters.Length);
        resource = Mathf.Clamp(resource, 1, mChapters[chapter - 1].Resources.Count);
    }

    /// <summary>
    /// One-based chapter and puzzle numbers: the current puzzle, or on a story panel the last
    /// puzzle before it (0 when none).
    /// </summary>
    public void GetCurrentPuzzleIndices(out int chapter, out int puzzle)
    {
        chapter = CurChapterIndex;
        puzzle = 0;
        ChapterResources res = Resources;
        if (res == null)
            return;
        for (int i = 0; i <= res.CurIndex && i < res.Count; i++)
        {
            if (res.Register[i].IsPuzzle)
                puzzle = res.Register[i].PuzzleNumber;
        }
    }

    /// <summary>
    /// The puzzle after the current one; after a chapter's last puzzle that is puzzle 1 of the
    /// next chapter, which past the last chapter marks the game complete.
    /// </summary>
    public void GetNextPuzzleIndices(out int chapter, out int puzzle)
    {
        GetCurrentPuzzleIndices(out chapter, out puzzle);
        if (puzzle < CurChapter.PuzzleCount)
        {
            puzzle++;
        }
        else
        {
            chapter++;
            puzzle = 1;
        }
    }

    /// <summary>
    /// Shows the current story panel in the story viewer, or starts the current puzzle and leaves
    /// the story viewer.
    /// </summary>
    public void ShowCurrentResource()
    {
        ChapterResources.StoryResource res = Resources.CurResource;
        if (res.IsStory)
        {
            if (Story.Viewing == MenuComponent.ViewState.NOT_VIEWING)
                Story.Show();
            Story.Frame.ToStoryFrame(Resources.CurIndex);
        }
        else
        {
            if (Story.Viewing == MenuComponent.ViewState.VIEWING)
                Story.Unshow();
            GameStateManager.GameFlow.BeginPuzzle(res.PuzzleNumber - 1);
        }
    }

    /// <summary>
    /// Timed page turn from a story caption; only while a story panel is being viewed.
    /// </summary>
    public void RequestNextResource()
    {
        if (Resources == null || !Resources.CurResource.IsStory || !Story.isShowing)
            return;
        ToNextResource();
    }

    /// <summary>
    /// Page forward; ignored while a page is turning.
    /// </summary>
    public void ToNextResource()
    {
        if (Resources == null || Story.Frame.isBusy)
            return;
        Advance();
    }

    /// <summary>
    /// Page back to the previous story panel; ignored while a page is turning or on the first.
    /// </summary>
    public void ToPrevStoryResource()
    {
        if (Resources == null || Story.Frame.isBusy || !Resources.HasPrevStory)
            return;
        Resources.ToPrevStoryResource();
        ShowCurrentResource();
    }

    /// <summary>
    /// Moves to the next resource and shows it; past the chapter's end the next chapter begins.
    /// </summary>
    protected void Advance()
    {
        if (Resources.ToNextResource(SkipPuzzles))
        {
            ShowCurrentResource();
        }
        else
        {
            new MessageChapterComplete(CurChapter);
            GameStateManager.GameFlow.BeginNextChapter();
        }
    }

    private void _ContinueStory(MessageContinueStory msg)
    {
        ChapterResources.StoryResource res = Resources.CurResource;
        PhraseObject phrase = PhraseObject.ActivePhrase;
        if (res.IsPuzzle && phrase != null && phrase.IsSolved())
            Resources.MarkUsed(res.PuzzleNumber);
        Advance();
    }

    /// <summary>
    /// A new puzzle prompt takes the story panel before the puzzle: the one on screen slides down
    /// to it, otherwise it is put there at once.
    /// </summary>
    private void _PromptCreated(MessagePromptCreated msg)
    {
        if (!PuzzleShowing || Story == null)
            return;
        PromptPresentation pp = msg.Prompt.Presentation as PromptPresentation;
        if (pp == null)
            return;
        StoryPanel panel = Story.Frame.CurPanel;
        if (panel.gameObject.activeInHierarchy && !panel.isBusy && panel.ResourceIndex == Resources.PrevStoryIndex)
        {
            panel.AttachToPromptPresentation(pp);
            panel.TransitToPuzzle();
        }
        else
        {
            Story.Frame.PrepareInitialStoryPanel(GameStateManager.instance.PData);
        }
    }
}
