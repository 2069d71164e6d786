using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Scene 0, built in code: the objects that carry the game's singletons with their inspector
/// values and prefabs, as the engine would load them. Art is blank: no textures, materials or
/// sounds beyond what the Resources folder holds.
/// </summary>
public static partial class StartupScene
{
    /// <summary>
    /// The game's version and the chapters each version has.
    /// </summary>
    public const string GameVersion = "1.0.0";

    /// <summary>
    /// Prefabs live active under this inactive holder, so that they neither run nor show, and their
    /// copies come out active.
    /// </summary>
    static Transform sPrefabs;

    /// <summary>
    /// Scene objects in the order their Awakes run.
    /// </summary>
    static List<GameObject> sAwakeOrder = new List<GameObject>();

    /// <summary>
    /// Objects whose Awakes read the others (GameStateManager's loads the saved game), activated
    /// after the rest.
    /// </summary>
    static List<GameObject> sAwakeLast = new List<GameObject>();

    internal static Camera sCamera;
    internal static PlayAreaConstants sArea;
    internal static GameFlowManager sFlowManager;

    /// <summary>
    /// Builds scene 0. Every object is made inactive and wired first, then activated in the order
    /// that the singletons' Awakes need, as the engine gives every Awake a fully set scene.
    /// </summary>
    public static void Build()
    {
        Engine.LevelCount = 1;
        sAwakeOrder.Clear();
        sAwakeLast.Clear();
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        sPrefabs = holder.transform;

        BuildCore();
        BuildFridge();
        BuildFreezer();
        BuildStore();
        BuildTutorials();

        foreach (GameObject go in sAwakeOrder)
        {
            go.SetActive(true);
        }
        foreach (GameObject go in sAwakeLast)
        {
            go.SetActive(true);
        }
    }

    /// <summary>
    /// The host's part of Application.LoadLevel: scene 0 is the only scene, and what it needs
    /// again after a load was kept with DontDestroyOnLoad.
    /// </summary>
    public static void Load(int level)
    {
    }

    /// <summary>
    /// The presentations and freezer list showing, for the screen print.
    /// </summary>
    public static void Describe(TextWriter screen)
    {
        RollingPaper paper = ChapterManager.instance == null ? null : ChapterManager.Viewer.MenuPaper;
        if (paper != null && paper.gameObject.activeInHierarchy)
        {
            screen.WriteLine("menu paper" + (paper.isBusy ? " rolling" : " unrolled"));
        }
        foreach (StoryArrow arrow in Object.FindObjectsOfType(typeof(StoryArrow)))
        {
            Vector3 at = Camera.main.WorldToScreenPoint(arrow.transform.position);
            screen.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0}, {1:0}) {2}", at.x, at.y, arrow.name));
        }
        foreach (Checkbox box in Object.FindObjectsOfType(typeof(Checkbox)))
        {
            Vector3 at = Camera.main.WorldToScreenPoint(box.transform.position);
            screen.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0}, {1:0}) {2} {3}", at.x, at.y, box.name, box.Tapped ? "[x]" : "[ ]"));
        }
        foreach (RippedNextButton next in Object.FindObjectsOfType(typeof(RippedNextButton)))
        {
            Vector3 at = Camera.main.WorldToScreenPoint(next.transform.TransformPoint(next.Collide.center));
            screen.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0}, {1:0}) {2}", at.x, at.y, next.name));
        }
        foreach (EquipmentIcon slot in Object.FindObjectsOfType(typeof(EquipmentIcon)))
        {
            Vector3 at = Camera.main.WorldToScreenPoint(slot.transform.position);
            screen.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0}, {1:0}) EquipSlot {2}", at.x, at.y, slot.EquipType == null ? "[ ]" : "[x]"));
        }
        foreach (StoryPanel panel in Object.FindObjectsOfType(typeof(StoryPanel)))
        {
            screen.WriteLine("story panel: " + panel.ResourceName);
        }
        foreach (RootHintPresentation preso in Object.FindObjectsOfType(typeof(RootHintPresentation)))
        {
            screen.WriteLine("presentation: " + preso.GetType().Name + (preso == FridgeHintInput.HintListener.ActiveHint ? " (active)" : ""));
        }
        if (HeartManager.instance != null)
        {
            screen.WriteLine("hearts: " + HeartManager.PersistentHeartCount);
        }
        if (FreezerInputHandler.instance != null && FreezerInputHandler.curList != null)
        {
            screen.WriteLine("freezer list: " + FreezerInputHandler.curList.name);
        }
    }

    static void BuildCore()
    {
        GameObject camera = SceneObject("Main Camera");
        camera.tag = "MainCamera";
        Camera cam = sCamera = camera.AddComponent<Camera>();
        cam.fieldOfView = 60f;
        camera.transform.position = new Vector3(0f, 10f, 0f);
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

        SceneObject("Messenger").AddComponent<Messenger>();
        SceneObject("ErrorDialog").AddComponent<ErrorDialog>();
        SceneObject("InitiailizationMonitor").AddComponent<InitiailizationMonitor>();

        PlayAreaConstants area = sArea = SceneObject("PlayAreaConstants").AddComponent<PlayAreaConstants>();
        area.Cam = cam;
        // Words marked auto_clue get their first clue when the player selects them.
        area.AutoProvideClues = true;

        SceneObject("PhraseLoader").AddComponent<PhraseLoader>();

        GameObject words = SceneObject("WordLists");
        words.AddComponent<RandomWordChooser>();
        TextFileImport import = words.AddComponent<TextFileImport>();
        import.Countries = WordList("Countries");
        import.Names = WordList("Names");
        import.States = WordList("States");
        import.US_Cities = WordList("US_Cities");
        import.World_Cities = WordList("World_Cities");
        import.Word_Frequency = WordList("Word_Frequency");
        import.Brands = WordList("Brands");

        SoundLibrary library = SceneObject("SoundLibrary").AddComponent<SoundLibrary>();
        // Every sound the game plays, each a silent placeholder clip, Resources/Audio/<name>.wav.
        string[] sounds = { "PlainTiles", "Achoo", "ActionDenied", "AddCash", "BankRing", "BlackHatLaugh", "BubblesBlow",
            "ButtonClick", "CluePurchase", "CrowdCheer", "DialogAppear", "Drums", "Flick", "HeartAddEnd", "HeartTile",
            "JazzyLoop", "NewPuzzle", "NewPuzzleTyping", "OutOfHearts", "PageTurn", "PaperRollIn", "PaperRollOut",
            "PromptArrive", "PromptDepart", "PurchaseChime", "QuickType", "Stamp", "TileFlip", "TilePlanarIn",
            "TilePlanarOut", "Type", "WordSolved", "WrongAnswer", "ZoomIn", "ZoomOut" };
        library.ResourceList = new SoundResource[sounds.Length];
        for (int i = 0; i < sounds.Length; ++i)
        {
            library.ResourceList[i] = new SoundResource();
            library.ResourceList[i].name = sounds[i];
        }
        SceneObject("AudioMixer").AddComponent<AudioMixer>().Library = library;

        SceneObject("BillingManager").AddComponent<BillingManager>();

        GameStateManager state = SceneObject("GameStateManager").AddComponent<GameStateManager>();
        state.PlayerDataFileName = "PlayerData.xml";
        state.GameVersion = GameVersion;
        state.DataVersion = 1;
        state.VersionChapters = new GameStateManager.VersionChapterCount[]
        {
            new GameStateManager.VersionChapterCount { MajorVersion = 1, MinorVersion = 0, ChapterCount = 3 },
            new GameStateManager.VersionChapterCount { MajorVersion = 0, MinorVersion = 9, ChapterCount = 1 },
        };

        LazyLoadManager lazy = SceneObject("LazyLoadManager").AddComponent<LazyLoadManager>();
        lazy.EarlyResources = new LazyLoadResource[] { import };

        GameObject flows = SceneObject("GameFlowManager");
        sFlowManager = flows.AddComponent<GameFlowManager>();
        state.GameFlowMgr = sFlowManager;
        Flow<StandardFlow>();
        Flow<FirstFlow>();
        Flow<SecondFlow>();
        Flow<ThirdFlow>();
        Flow<FourthFlow>();
        Flow<NewHintFlow>();
        Flow<CyberattackFlow>();
        Flow<MouseHouseFlow>();
        Flow<TrailerFlow>();
        sAwakeOrder.Remove(state.gameObject);
        sAwakeLast.Add(state.gameObject);

        BuildStory();
        BuildStoryTyping();
    }

    /// <summary>
    /// ChapterManager and the menus: the story viewer with its frame, arrows, replay checkbox and
    /// the main-menu paper, whose one button (the whole sheet) rolls it out.
    /// </summary>
    static void BuildStory()
    {
        GameObject menus = SceneObject("MenuValues");
        menus.AddComponent<MenuValues>();
        SceneObject("VictoryDefeatMenu", menus.transform).AddComponent<VictoryDefeatMenu>();

        GameObject viewerGo = SceneObject("StoryViewer", menus.transform);
        StoryViewer viewer = viewerGo.AddComponent<StoryViewer>();
        GameObject frame = SceneObject("StoryFrame", viewerGo.transform);
        frame.AddComponent<BoxCollider>();
        viewer.Frame = frame.AddComponent<StoryFrame>();
        viewer.PrevArrow = Arrow("PrevArrow", viewerGo.transform);
        viewer.NextArrow = Arrow("NextArrow", viewerGo.transform);

        viewer.UseReplayCheck = true;
        viewer.CheckboxTx = SceneObject("ReplayCheckHolder", viewerGo.transform).transform;
        viewer.CheckboxGo = SceneObject("ReplayCheck", viewer.CheckboxTx);
        viewer.CheckboxGo.AddComponent<BoxCollider>();
        viewer.ReplayCheck = viewer.CheckboxGo.AddComponent<Checkbox>();
        viewer.ReplayCheck.CheckGo = SceneObject("Check", viewer.CheckboxGo.transform);
        viewer.CheckboxGo.SetActive(false);

        GameObject paperGo = SceneObject("MenuPaper", viewerGo.transform);
        MainMenuPaper paper = viewer.MenuPaper = paperGo.AddComponent<MainMenuPaper>();
        paper.PaperMaterial = BlankMaterial();
        paper.IllustrationMaterial = BlankMaterial();
        paper.IllustrationMaterial.mainTexture = new Texture2D(1024, 640);
        paper.RollParams = new RollParameters();
        paper.UnrollParams = new RollParameters();
        foreach (RollParameters roll in new RollParameters[] { paper.RollParams, paper.UnrollParams })
        {
            roll.InsideRollTime = roll.OutsideRollTime = roll.MoveTime = 1f;
        }
        GameObject buttonGo = SceneObject("PlayButton", paperGo.transform);
        PaperTextureSpaceButton button = buttonGo.AddComponent<PaperTextureSpaceButton>();
        button.Tx = buttonGo.transform;
        button.Collide = buttonGo.AddComponent<BoxCollider>();
        button.ParentPaper = paper;
        button.Width = 1024;
        button.Height = 640;
        paper.Buttons = new PaperTextureSpaceButton[] { button };
        iTweenPath rollOut = SceneObject("PaperRollOutPath", viewerGo.transform).AddComponent<iTweenPath>();
        rollOut.pathName = "PaperRollOut";
        rollOut.nodes = new List<Vector3> { Vector3.zero, new Vector3(-15f, 0f, 0f), new Vector3(-30f, 0f, 0f) };

        ChapterManager chapters = SceneObject("ChapterManager").AddComponent<ChapterManager>();
        chapters.Story = viewer;
        GameObject panel = Prefab("StoryPanel");
        panel.AddComponent<MeshFilter>();
        panel.AddComponent<MeshRenderer>().materials = new Material[] { BlankMaterial(), BlankMaterial() };
        chapters.StoryPanelPrefab = panel.transform;
    }

    /// <summary>
    /// StoryTypingManager: the first story panel types the chapter's title as its caption and
    /// moves on to the next panel by itself.
    /// </summary>
    static void BuildStoryTyping()
    {
        StoryTypingManager manager = SceneObject("StoryTypingManager").AddComponent<StoryTypingManager>();
        StoryTyping caption = PhraseMessage<StoryTyping>("Caption", manager.transform);
        caption.Text = caption.GetComponent<TextMesh>();
        caption.Message = "The Missing Words";
        caption.CharactersPerSecond = 10f;
        caption.Left = 0.4f;
        caption.Top = 0.2f;
        TypingResource first = new TypingResource();
        first.PanelName = "1_1";
        first.Typing = caption;
        first.PanelShowTime = 10f;
        manager.Typings = new TypingResource[] { first };
    }

    /// <summary>
    /// A story arrow: filled while a story panel comes next, empty before a puzzle.
    /// </summary>
    static StoryArrow Arrow(string name, Transform parent)
    {
        GameObject go = SceneObject(name, parent);
        go.AddComponent<BoxCollider>();
        StoryArrow arrow = go.AddComponent<StoryArrow>();
        arrow.FilledArrow = SceneObject("Filled", go.transform);
        arrow.EmptyArrow = SceneObject("Empty", go.transform);
        return arrow;
    }

    /// <summary>
    /// Blank art: a material with no texture.
    /// </summary>
    static Material BlankMaterial()
    {
        return new Material(Shader.Find("Diffuse"));
    }

    /// <summary>
    /// A scene object, inactive until Build has wired the whole scene.
    /// </summary>
    static GameObject SceneObject(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            sAwakeOrder.Add(go);
        }
        else
        {
            go.transform.parent = parent;
        }
        return go;
    }

    /// <summary>
    /// A prefab: active under the inactive holder.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = sPrefabs;
        return go;
    }

    /// <summary>
    /// A GameFlow child of GameFlowManager, named as the chapters and the flows look it up.
    /// </summary>
    static T Flow<T>() where T : GameFlow
    {
        return SceneObject(typeof(T).Name, sFlowManager.transform).AddComponent<T>();
    }

    static TextAsset WordList(string name)
    {
        return Resources.Load("WordLists/" + name, typeof(TextAsset)) as TextAsset;
    }
}
