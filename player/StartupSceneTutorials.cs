using UnityEngine;

/// <summary>
/// Scene 0, the flows' tutorial prefabs and the flows' own inspector values: each tutorial flow's
/// messages and equipment, the mouse-house subflow with its ripped papers, the trailer's camera
/// zooms, the new-hint table and the instruction panel settings.
/// </summary>
public static partial class StartupScene
{
    static RmtPurchaseInstruction sRmtFailInstruction;
    static RmtPurchaseInstruction sRmtConnectionFailInstruction;

    /// <summary>
    /// FreezerBuyCoinsList.RmtFailInstruction: shown when a coin purchase fails. Made on first use,
    /// so the freezer part may read it before BuildTutorials runs.
    /// </summary>
    internal static RmtPurchaseInstruction RmtFailInstructionPrefab
    {
        get
        {
            if (sRmtFailInstruction == null)
            {
                sRmtFailInstruction = Tutorial<RmtPurchaseInstruction>("RmtFailInstruction", 1);
            }
            return sRmtFailInstruction;
        }
    }

    /// <summary>
    /// FreezerBuyCoinsList.RmtConnectionFailInstruction: shown when the store can't be reached.
    /// </summary>
    internal static RmtPurchaseInstruction RmtConnectionFailInstructionPrefab
    {
        get
        {
            if (sRmtConnectionFailInstruction == null)
            {
                sRmtConnectionFailInstruction = Tutorial<RmtPurchaseInstruction>("RmtConnectionFailInstruction", 1);
            }
            return sRmtConnectionFailInstruction;
        }
    }

    static void BuildTutorials()
    {
        GameFlowManager mgr = sFlowManager;
        mgr.InstructionPanelSizeSh = 40f;
        mgr.InstructionPanelDepth = 2f;
        mgr.InstructionMaterials = new Material[] { BlankMaterial() };
        mgr.LookForCluesPrefab = Tutorial<LookForCluesTutorialInstruction>("LookForCluesInstruction", 1);

        FirstFlow first = FlowOf<FirstFlow>();
        // Panel 0 shows the phrase words, 1 the prompt, 2 waits for a right guess. The first
        // puzzle has no hearts (ThirdFlow brings them in), so there is no panel 6 to lift the
        // no-defeat rule again: defeat stays off for this puzzle, as SecondFlow keeps it off.
        first.Tutorials = Tutorials(Tutorial<FirstTutorialInstruction>("FirstTutorial", 6));
        OverrideClues(first, HintType.WORD_TWITTER_SEARCH);

        SecondFlow second = FlowOf<SecondFlow>();
        // Panel 0 stays until the solved stamp, panel 1 then sits under the store bank.
        second.Tutorials = Tutorials(Tutorial<SecondTutorialInstruction>("SecondTutorial", 2));
        second.NewClueTex = new Texture2D(2, 2);
        second.NewClueShowTime = 1.5f;
        OverrideClues(second, HintType.WORD_TWITTER_SEARCH, HintType.WORD_WEB_SEARCH);

        ThirdFlow third = FlowOf<ThirdFlow>();
        // [0] the hearts, [1] before any word is solved, [2] after: the next word to pick.
        third.Tutorials = Tutorials(
            Tutorial<IntroHeartsInstruction>("IntroHeartsInstruction", 1),
            Tutorial<MultiClueInstruction>("MultiClueInstruction", 1),
            Tutorial<NextWordTutorialInstruction>("NextWordInstruction", 1));
        // The scroll tip closes once the player drags the list, so its OK leaves the list free.
        third.ScrollInstruction = Tutorial<ScrollListTutorialInstruction>("ScrollListInstruction", 1, 0);
        third.NewClueTex = new Texture2D(2, 2);
        OverrideClues(third, HintType.WORD_TWITTER_SEARCH, HintType.WORD_WEB_SEARCH);

        FourthFlow fourth = FlowOf<FourthFlow>();
        // Panel 1 waits for the hint list, 2 for a clue, 3 for the clue shown.
        fourth.Tutorials = Tutorials(Tutorial<FourthTutorialInstruction>("FourthTutorial", 4, 1, 3));
        fourth.NewClueTex = new Texture2D(2, 2);
        OverrideClues(fourth, HintType.WORD_TWITTER_SEARCH, HintType.WORD_WEB_SEARCH, HintType.WORD_NEWS_HINT);

        NewHintFlow newHint = FlowOf<NewHintFlow>();
        newHint.NewClueTex = new Texture2D(2, 2);
        NewHintDef wiki = new NewHintDef();
        wiki.ChapterNumber = 2;
        wiki.PuzzleNumber = 2;
        wiki.HType = HintType.WORD_WIKI_SEARCH;
        newHint.HintDefinitions = new NewHintDef[] { wiki };
        OverrideClues(newHint, HintType.WORD_TWITTER_SEARCH, HintType.WORD_WEB_SEARCH, HintType.WORD_NEWS_HINT,
            HintType.WORD_WIKI_SEARCH);

        CyberattackFlow cyber = FlowOf<CyberattackFlow>();
        cyber.Tutorials = Tutorials(Tutorial<CyberattackTutorialMessage>("CyberattackTutorial", 2));
        OverrideClues(cyber, HintType.WORD_TWITTER_SEARCH, HintType.WORD_WEB_SEARCH, HintType.WORD_WIKI_SEARCH,
            HintType.WORD_HACKER_HINT, HintType.WORD_NEWS_HINT, HintType.WORD_IMAGE_SEARCH);

        BuildMouseHouse(FlowOf<MouseHouseFlow>());

        TrailerFlow trailer = FlowOf<TrailerFlow>();
        // Panels 0 to 2 play by themselves; from panel 3 the player guesses and asks for clues.
        trailer.Tutorials = Tutorials(Tutorial<TrailerInstruction>("TrailerInstruction", 7, 3, 4, 5, 6));
        trailer.CannedImage = new Texture2D(2, 2);
        trailer.Zooms = BuildZooms();
        OverrideClues(trailer, HintType.WORD_TWITTER_SEARCH, HintType.WORD_IMAGE_SEARCH);
    }

    /// <summary>
    /// The flow of this class among the GameFlowManager's children (still inactive here).
    /// </summary>
    static T FlowOf<T>() where T : GameFlow
    {
        return sFlowManager.GetComponentsInChildren<T>(true)[0];
    }

    static Transform[] Tutorials(params TutorialMessage[] messages)
    {
        Transform[] list = new Transform[messages.Length];
        for (int i = 0; i < messages.Length; ++i)
        {
            list[i] = messages[i].transform;
        }
        return list;
    }

    /// <summary>
    /// The flow offers these clues, at level 1, instead of the player's own; powers stay the
    /// player's.
    /// </summary>
    static void OverrideClues(GameFlow flow, params HintType[] clues)
    {
        EquipmentOverride equip = new EquipmentOverride();
        equip.Use = EquipmentOverride.Usage.OVERRIDE_CLUE;
        equip.ClueOverrides = new ClueEquipSkeleton[clues.Length];
        for (int i = 0; i < clues.Length; ++i)
        {
            equip.ClueOverrides[i] = new ClueEquipSkeleton();
            equip.ClueOverrides[i].Hint = clues[i];
        }
        equip.PowerOverrides = new PowerEquipSkeleton[0];
        flow.Equipment = equip;
    }

    /// <summary>
    /// A tutorial message prefab: T on the root, the Panel quad, a Next and an OK button, and
    /// panelCount blank panels at the default anchors, the last one closed with OK. The panels
    /// listed in freePanels wait for the player to act elsewhere, so their button doesn't take
    /// all input.
    /// </summary>
    static T Tutorial<T>(string name, int panelCount, params int[] freePanels) where T : TutorialMessage
    {
        GameObject root = Prefab(name);
        T message = root.AddComponent<T>();

        GameObject panel = new GameObject("Panel");
        panel.transform.parent = root.transform;
        panel.AddComponent<MeshFilter>();
        panel.AddComponent<MeshRenderer>().material = BlankMaterial();
        message.Panel = panel.transform;
        message.NextButton = TutorialButton<InstructionNextHandler>("NextButton", root.transform);
        message.OkButton = TutorialButton<InstructionOkHandler>("OkButton", root.transform);

        message.Panels = new MessagePanel[panelCount];
        for (int i = 0; i < panelCount; ++i)
        {
            MessagePanel mp = new MessagePanel();
            mp.PanelTex = new Texture2D(2, 2);
            mp.ButtonText = (i == panelCount - 1) ? "OK" : "Next";
            message.Panels[i] = mp;
        }
        foreach (int i in freePanels)
        {
            message.Panels[i].NoButtonOverride = true;
        }
        return message;
    }

    /// <summary>
    /// A tutorial button: the handler, its collider (the button keeps unit scale, as its bounce
    /// resets the scale) and the label that TutorialMessage fills with the panel's ButtonText.
    /// </summary>
    static Transform TutorialButton<T>(string name, Transform parent) where T : InstructionButton
    {
        GameObject button = new GameObject(name);
        button.transform.parent = parent;
        button.AddComponent<T>();
        button.AddComponent<BoxCollider>().size = new Vector3(2.4f, 0.2f, 1f);

        GameObject label = new GameObject("Label");
        label.transform.parent = button.transform;
        label.transform.localPosition = new Vector3(0f, 0.1f, 0f);
        label.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        label.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        TextMesh text = label.AddComponent<TextMesh>();
        text.anchor = TextAnchor.MiddleCenter;
        label.AddComponent<MeshRenderer>();
        return button.transform;
    }

    /// <summary>
    /// The trailer's named camera positions, above the phrase words, the prompt and the clue area.
    /// </summary>
    static CameraZooms BuildZooms()
    {
        CameraZooms zooms = SceneObject("CameraZooms").AddComponent<CameraZooms>();
        zooms.AverageZoomSpeed = 4f;
        zooms.Zooms = new CameraZooms.ZoomData[]
        {
            Zoom("ZoomToWords", new Vector3(-1.3f, 6f, -3.5f), -1f),
            Zoom("ZoomToPrompt", new Vector3(-1.5f, 6f, -2.5f), -1f),
            Zoom("ClueZoom", new Vector3(-1f, 6f, 3f), -1f),
            Zoom("PuzzleSolved", new Vector3(-1.3f, 7f, -3.5f), 2f),
        };
        return zooms;
    }

    static CameraZooms.ZoomData Zoom(string name, Vector3 pos, float zoomedTime)
    {
        CameraZooms.ZoomData zoom = new CameraZooms.ZoomData();
        zoom.Name = name;
        zoom.Pos = pos;
        zoom.ZoomedTime = zoomedTime;
        return zoom;
    }

    /// <summary>
    /// The mouse-house map puzzle: its intro message, the two locations of
    /// Resources/MouseHouse/MouseHouseSubflow.xml (panels under MouseHouse/LIB and MouseHouse/BAK),
    /// the subflow that runs their steps and the two ripped papers that take turns showing them.
    /// </summary>
    static void BuildMouseHouse(MouseHouseFlow flow)
    {
        // The house list stays usable while "Choose a Place!" is up; picking a house closes it.
        flow.Tutorials = Tutorials(Tutorial<MouseHouseTutorialMessage>("MouseHouseTutorial", 1, 0));

        flow.AllLocations = new MouseHouseLocationData[]
        {
            Location("LIB", "Library", "Main Street", "Hours", "Open late on Tuesdays", "Known for", "Rare books"),
            Location("BAK", "Bakery", "Corner of Elm", "Hours", "Opens at six", "Known for", "The old recipe book"),
        };

        MouseHouseSubflow subflow = SceneObject("MouseHouseSubflow", flow.transform).AddComponent<MouseHouseSubflow>();
        subflow.Parent = flow;
        subflow.SubflowXml = Resources.Load("MouseHouse/MouseHouseSubflow", typeof(TextAsset)) as TextAsset;
        subflow.Locations = new MhsLocation[flow.AllLocations.Length];
        for (int i = 0; i < subflow.Locations.Length; ++i)
        {
            subflow.Locations[i] = new MhsLocation();
            subflow.Locations[i].LocationName = flow.AllLocations[i].PlaceName1;
        }
        flow.Subflow = subflow;

        flow.Papers = new RippedPaper[] { Paper("RippedPaperA", flow.transform), Paper("RippedPaperB", flow.transform) };
    }

    static MouseHouseLocationData Location(string code, string place1, string place2, params string[] labelled)
    {
        MouseHouseLocationData loc = new MouseHouseLocationData();
        loc.Code = code;
        loc.PlaceName1 = place1;
        loc.PlaceName2 = place2;
        loc.Locations = new MouseHouseLocationData.MouseHouseLoc[labelled.Length / 2];
        for (int i = 0; i < loc.Locations.Length; ++i)
        {
            loc.Locations[i] = new MouseHouseLocationData.MouseHouseLoc();
            loc.Locations[i].Label = labelled[i * 2];
            loc.Locations[i].Description = labelled[i * 2 + 1];
        }
        return loc;
    }

    /// <summary>
    /// A ripped paper (the 5 x 23 grid its torn edge is made for) with its Next button in the lower
    /// right corner.
    /// </summary>
    static RippedPaper Paper(string name, Transform parent)
    {
        GameObject go = SceneObject(name, parent);
        RippedPaper paper = go.AddComponent<RippedPaper>();
        paper.RowVerts = 5;
        paper.ColVerts = 23;
        paper.PaperMaterial = BlankMaterial();
        paper.IllustrationMaterial = BlankMaterial();
        paper.IllustrationMaterial.mainTexture = new Texture2D(2, 2);
        paper.UnrollParams = Roll(RollDirection.UNROLL_IN);
        paper.RollParams = Roll(RollDirection.ROLL_OUT);

        GameObject button = SceneObject("PaperNext", go.transform);
        RippedNextButton next = button.AddComponent<RippedNextButton>();
        next.Parent = paper;
        next.IllustrationMaterial = BlankMaterial();
        next.IllustrationMaterial.mainTexture = new Texture2D(2, 2);
        next.NormalizedHeight = 0.2f;
        next.NormalizedYOffset = 0.7f;
        next.XOffset = 3.5f;
        next.YSizeCoeff = 1f;
        next.ScreenWidthCoeff = 0.15f;
        next.Collide = button.AddComponent<BoxCollider>();
        paper.Next = next;
        paper.SubAreas = new RippedPaperSubarea[] { next };
        return paper;
    }

    static RollParameters Roll(RollDirection dir)
    {
        RollParameters p = new RollParameters();
        p.Dir = dir;
        p.InsideRollTime = 1f;
        p.OutsideRollTime = 1.2f;
        p.OutsideRollEase = iTween.EaseType.easeOutQuad;
        p.MoveTime = 1.2f;
        p.MoveEase = iTween.EaseType.easeOutQuad;
        return p;
    }
}
