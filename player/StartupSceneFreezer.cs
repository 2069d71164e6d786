using UnityEngine;

/// <summary>
/// Scene 0, the freezer: FridgeFreezerInput with its recognizers, FreezerInputHandler with its springs and bodies, the freezer orders and lists, MagnetMaker.Freezer's prefabs.
/// </summary>
public static partial class StartupScene
{
    /// <summary>
    /// The layers of the interactive objects, numbered so that every layer from AllGestures to
    /// Override is interactive (FridgeFreezerInput.IsInteractive).
    /// </summary>
    const int AllGesturesLayer = 8;
    const int TapLayer = 9;
    const int ZoomLayer = 10;
    const int OverrideLayer = 11;

    /// <summary>
    /// Size of the freezer magnets before they are fitted to their text (x across, y thick, z
    /// tall); thick as PlayAreaConstants.MagnetDepth.
    /// </summary>
    static readonly Vector3 FreezerMagnetSize = new Vector3(1f, 0.1f, 0.45f);

    /// <summary>
    /// The colours of the freezer's magnets, one per phrase word (FreezerEligibleWordList picks by
    /// PhraseWord.PhraseIndex).
    /// </summary>
    static readonly Color[] FreezerColors = new Color[]
    {
        new Color(0.95f, 0.75f, 0.2f), new Color(0.35f, 0.7f, 0.95f), new Color(0.5f, 0.85f, 0.4f),
        new Color(0.9f, 0.5f, 0.8f), new Color(0.95f, 0.55f, 0.3f), new Color(0.6f, 0.5f, 0.95f),
        new Color(0.4f, 0.85f, 0.8f), new Color(0.85f, 0.85f, 0.5f),
    };

    /// <summary>
    /// The coin packs of the buy-coins list: product id (src/Resources/unibillInventory.txt),
    /// coins, and the price shown.
    /// </summary>
    static readonly string[] CoinPackIds = { "coinpack1", "coinpack2", "coinpack3", "coinpack4" };
    static readonly int[] CoinPackCoins = { 100, 300, 550, 1200 };
    static readonly string[] CoinPackPrices = { "$0.99", "$2.99", "$4.99", "$9.99" };

    static void BuildFreezer()
    {
        BuildFreezerListParams();
        BuildFreezerPrefabs();
        BuildFridgeFreezerInput();
        BuildFreezerInputHandler();
    }

    /// <summary>
    /// The list tuning handed out as MagnetMaker.Freezer._List. Its spring and bodies are set by
    /// BuildFreezerInputHandler.
    /// </summary>
    static void BuildFreezerListParams()
    {
        MagnetMaker.Freezer._List = SceneObject("FreezerPrefabs").AddComponent<FreezerPrefabs.FreezerListParams>();
    }

    /// <summary>
    /// FridgeFreezerInput with the recognizers it gathers in Awake (added before it), its layers,
    /// sink and tap tuning, and the debug gesture handler.
    /// </summary>
    static void BuildFridgeFreezerInput()
    {
        GameObject go = SceneObject("FridgeFreezerInput");
        go.AddComponent<TapRecognizer>().RequiredFingerCount = 1;
        go.AddComponent<TapRecognizer>().RequiredFingerCount = 2;
        go.AddComponent<SwipeRecognizer>().RequiredFingerCount = 1;
        go.AddComponent<SwipeRecognizer>().RequiredFingerCount = 2;
        go.AddComponent<DragRecognizer>();
        go.AddComponent<PinchRecognizer>();
        go.AddComponent<FingerDownDetector>();
        go.AddComponent<FingerUpDetector>();

        FridgeFreezerInput input = go.AddComponent<FridgeFreezerInput>();
        input.AllGesturesLayer = AllGesturesLayer;
        input.TapLayer = TapLayer;
        input.ZoomLayer = ZoomLayer;
        input.OverrideLayer = OverrideLayer;
        input.AllGesturesTag = "AllGestures";
        input.TapTag = "TapGesture";
        input.ZoomTag = "ZoomGestures";
        input.OverrideTag = "OverrideGestures";
        input.ShowFatFingerTests = false;

        input.TapResponseParams.Response = TapResponse.ResponseType.BOUNCE;
        input.TapResponseParams.ResponseDuration = 0.25f;
        input.TapResponseParams.BounceHeight = 0.2f;
        // The fridge items' sink sounds (the freezer's are not read): the tile clatter.
        input.FridgeSinkSoundParams.InSoundName = "PlainTiles";
        input.FridgeSinkSoundParams.OutSoundName = "PlainTiles";
        input.FridgeSinkSoundParams.PlanarInSoundTime = 0.25f;

        input.DebugGestures = go.AddComponent<DebugGestureHandler>();
        GameObject overrideText = FreezerText("OverrideText", "Sans", go.transform);
        overrideText.SetActive(false);
        input.OverrideText = overrideText.GetComponent<TextMesh>();
    }

    /// <summary>
    /// FreezerInputHandler on the freezer's input area (a collider under the list items), with
    /// the spring that drags the active list, the swipe and recover bodies, and its orders.
    /// Everything sits at the origin: lists are placed in world space by the handler.
    /// </summary>
    static void BuildFreezerInputHandler()
    {
        // Its Start makes it interactive on the all-gestures layer.
        GameObject go = SceneObject("FreezerInputHandler");
        BoxCollider area = go.AddComponent<BoxCollider>();
        // The freezer's part of the view at the play surface (PlayAreaConstants.CalculateAreas),
        // just under the surface so the list items above it are hit first.
        float height = 2f * sCamera.transform.position.y * (float)System.Math.Tan(sCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = height * sCamera.aspect;
        float freezerWidth = width * sArea.FreezerWidthFraction;
        area.center = new Vector3(-width * 0.5f + freezerWidth * 0.5f, -0.05f, 0f);
        area.size = new Vector3(freezerWidth, 0.01f, height);

        FreezerInputHandler handler = go.AddComponent<FreezerInputHandler>();
        FreezerPrefabs.FreezerListParams lp = MagnetMaker.Freezer._List;

        GameObject springBody = SceneObject("SpringBody", go.transform);
        FreezerBody(springBody, true);
        SpringJoint spring = springBody.AddComponent<SpringJoint>();
        spring.spring = lp.MaxSpringStrength;
        spring.damper = 5f;
        lp.SpringBody = handler.SpringBody = springBody.transform;
        lp.Spring = handler.Spring = spring;
        lp.SwipeTarget = handler.SwipeTarget = FreezerBody(SceneObject("SwipeTarget", go.transform), false);

        Rigidbody recoverTarget = FreezerBody(SceneObject("RecoverTarget", go.transform), true);
        recoverTarget.drag = 2f;
        GameObject recoverAnchor = SceneObject("RecoverSpring", go.transform);
        FreezerBody(recoverAnchor, true);
        SpringJoint recoverSpring = recoverAnchor.AddComponent<SpringJoint>();
        recoverSpring.spring = 20f;
        recoverSpring.damper = 5f;
        recoverSpring.connectedBody = recoverTarget;
        handler.RecoverTarget = recoverTarget;
        handler.RecoverSpring = recoverSpring;

        GameObject orders = SceneObject("GameplayOrders", go.transform);
        FreezerOrder order = orders.AddComponent<FreezerOrder>();
        Transform otx = orders.transform;
        FreezerHeartInterruptList hearts = FreezerList<FreezerHeartInterruptList>(FreezerHeartInterruptList.NAME, otx);
        hearts.DisplayConnect = FreezerDisplayConnection(hearts);
        BuildTimeBlob(hearts);
        FreezerCluePowerList cluePower = FreezerList<FreezerCluePowerList>(FreezerCluePowerList.NAME, otx);
        cluePower.DisplayConnect = FreezerDisplayConnection(cluePower);
        FreezerBuyCoinsList buyCoins = FreezerList<FreezerBuyCoinsList>(FreezerBuyCoinsList.NAME, otx);
        buyCoins.DisplayConnect = FreezerDisplayConnection(buyCoins);
        buyCoins.RmtFailInstruction = RmtFailInstructionPrefab;
        buyCoins.RmtConnectionFailInstruction = RmtConnectionFailInstructionPrefab;
        FreezerMainMenuList mainMenu = FreezerList<FreezerMainMenuList>(FreezerMainMenuList.NAME, otx);
        mainMenu.DisplayConnect = FreezerDisplayConnection(mainMenu);
        // The ring that sideways swipes walk: the candidate list and the clue list side by side,
        // then the lists the game makes available one at a time. The candidates come first, as
        // the order shows its first available list when it is enabled (GameFlow sends the player
        // "to the list with what's in it").
        order.OrderedLists = new FreezerScrollableList[]
        {
            FreezerList<FreezerEligibleWordList>(FreezerEligibleWordList.NAME, otx),
            FreezerList<FreezerWordHintList>(FreezerWordHintList.NAME, otx),
            FreezerList<FreezerPhraseWordList>(FreezerPhraseWordList.NAME, otx),
            FreezerList<FreezerPhraseHintList>(FreezerPhraseHintList.NAME, otx),
            FreezerList<FreezerResultsMenuList>(FreezerResultsMenuList.NAME, otx),
            FreezerList<FreezerPuzzleCategoryList>(FreezerPuzzleCategoryList.NAME, otx),
            FreezerList<FreezerChapterPuzzleList>(FreezerChapterPuzzleList.NAME, otx),
            hearts,
            cluePower,
            buyCoins,
            FreezerList<FreezerMouseHouseList>(FreezerMouseHouseList.NAME, otx),
            mainMenu,
            FreezerList<FreezerBaseStoreList>(FreezerBaseStoreList.NAME, otx),
            FreezerList<FreezerBaseStoreList>(FreezerBaseStoreList.NAME, otx),
        };
    }

    /// <summary>
    /// The link between an interrupt list and its fridge presentation (StoreManager connects the
    /// presentation side).
    /// </summary>
    static FridgeFreezerDisplayConnection FreezerDisplayConnection(FreezerScrollableList list)
    {
        FridgeFreezerDisplayConnection dc = list.gameObject.AddComponent<FridgeFreezerDisplayConnection>();
        dc.Freezer = list;
        return dc;
    }

    /// <summary>
    /// The heart interrupt list's time-until-next-heart blob: "or wait" and the time, side by
    /// side, with the x places of the two for each time format (FreezerHeartNotice.PositionOrWait).
    /// </summary>
    static void BuildTimeBlob(FreezerHeartInterruptList list)
    {
        GameObject blob = SceneObject("TimeBlob", list.transform);
        list.TimeBlob = blob.AddComponent<FreezerBlobItem>();
        list.OrWaitText = FreezerText("OrWait", "Sans", blob.transform).GetComponent<TextMesh>();
        list.OrWaitText.text = "or wait";
        list.OrWaitText.anchor = TextAnchor.MiddleRight;
        list.TimeText = FreezerText("Time", "SansBold", blob.transform).GetComponent<TextMesh>();
        list.TimeText.text = "0:00";
        list.TimeText.anchor = TextAnchor.MiddleLeft;
        foreach (TextMesh tm in new TextMesh[] { list.OrWaitText, list.TimeText })
        {
            tm.transform.localScale = Vector3.one * MagnetMaker.Freezer.MagnetTextScale;
        }
        list.OrWaitPositions = new Vector2[] { new Vector2(0f, 0.1f), new Vector2(-0.1f, 0.1f), new Vector2(-0.2f, 0.1f) };
        // Hidden until the list lays it out (its Awake then runs on first showing).
        blob.SetActive(false);
    }

    /// <summary>
    /// A body of the freezer's spring rig: no gravity, moving only along z.
    /// </summary>
    static Rigidbody FreezerBody(GameObject go, bool kinematic)
    {
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        rb.isKinematic = kinematic;
        rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        return rb;
    }

    /// <summary>
    /// A freezer list of an order, named as the code looks it up (the list's NAME).
    /// </summary>
    static T FreezerList<T>(string name, Transform order) where T : FreezerScrollableList
    {
        return SceneObject(name, order).AddComponent<T>();
    }

    /// <summary>
    /// MagnetMaker.Freezer's prefabs: the magnets and labels, the item wrappers, the marks.
    /// </summary>
    static void BuildFreezerPrefabs()
    {
        ColoredMagnet[] colors = new ColoredMagnet[FreezerColors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = FreezerMagnet("FreezerMagnet" + i, FreezerColors[i]);
        }
        MagnetMaker.Freezer.Colors = colors;
        MagnetMaker.Freezer.RedMagnet = FreezerMagnet("RedMagnet", new Color(0.85f, 0.2f, 0.2f));
        MagnetMaker.Freezer.RarityLabel = FreezerBox("RarityLabel", new Color(0.2f, 0.2f, 0.2f));
        MagnetMaker.Freezer.White_RarityLabel = FreezerBox("White_RarityLabel", Color.white);
        MagnetMaker.Freezer.Red_RarityLabel = FreezerBox("Red_RarityLabel", new Color(0.85f, 0.2f, 0.2f));

        Transform instructions = FreezerText("HoldInstructions", "SansBold", sPrefabs).transform;
        instructions.GetComponent<TextMesh>().text = "Hold to choose";

        FreezerEligibleWord word = Prefab("EligibleWord").AddComponent<FreezerEligibleWord>();
        word.gameObject.AddComponent<BoxCollider>();
        word.InstructionsPrefab = instructions;
        word.InstructionEndPos = new Vector3(0f, 0f, -0.4f);
        MagnetMaker.Freezer.EligibleWordPrefab = word;

        FreezerBorderedTextMagnet bordered = Prefab("BorderedTextMagnet").AddComponent<FreezerBorderedTextMagnet>();
        bordered.gameObject.AddComponent<BoxCollider>();
        bordered.InstructionsPrefab = instructions;
        bordered.InstructionEndPos = new Vector3(0f, 0f, -0.4f);
        MagnetMaker.Freezer.BorderedTextPrefab = bordered;

        FreezerInstructionItem item = Prefab("InstructionItem").AddComponent<FreezerInstructionItem>();
        item.BarSeparatorPrefab = FreezerQuad("BarSeparator", new Vector3(1f, 1f, 0.02f), Color.black);
        MagnetMaker.Freezer.InstructionItemPrefab = item;

        GameObject check = FreezerQuad("CheckMark", new Vector3(1f, 1f, 1f), new Color(0.1f, 0.6f, 0.1f)).gameObject;
        check.AddComponent<Checkmark>();
        MagnetMaker.Freezer.CorrectMarkPrefab = check.transform;
        GameObject x = FreezerQuad("XMark", new Vector3(1f, 1f, 1f), new Color(0.8f, 0.1f, 0.1f)).gameObject;
        x.AddComponent<DrawnX>();
        MagnetMaker.Freezer.IncorrectMarkPrefab = x.transform;
        MagnetMaker.Freezer.GrayOutPrefab = FreezerQuad("GrayOut", Vector3.one, new Color(0f, 0f, 0f, 0.5f));

        Transform purchased = FreezerQuad("PurchasedBackground", new Vector3(1f, 1f, 0.3f), new Color(0.2f, 0.5f, 0.2f));
        FreezerCluePowerNotice clue = FreezerNotice<FreezerCluePowerNotice>("CluePowerNotice", "Clue Power", instructions, purchased);
        clue.PurchaseShowTime = 1.5f;
        MagnetMaker.Freezer.CluePowerNotice = clue;
        FreezerHeartNotice heart = FreezerNotice<FreezerHeartNotice>("HeartNotice", "Heart", instructions, purchased);
        heart.PurchaseShowTime = 1.5f;
        MagnetMaker.Freezer.HeartNotice = heart;
        FreezerBuyCoinsNotice[] coins = new FreezerBuyCoinsNotice[CoinPackIds.Length];
        for (int i = 0; i < coins.Length; i++)
        {
            coins[i] = FreezerNotice<FreezerBuyCoinsNotice>("BuyCoinsNotice" + (i + 1), "Coins", instructions, purchased);
            coins[i].PurchaseId = CoinPackIds[i];
            coins[i].CoinCount = CoinPackCoins[i];
            coins[i].CostString = CoinPackPrices[i];
            coins[i].PurchaseShowTime = 1.5f;
        }
        MagnetMaker.Freezer.BuyCoinsNotices = coins;
    }

    /// <summary>
    /// A notice prefab of the freezer's interrupt lists: the notice with its collider, and under
    /// MagnetBase its square magnet carrying the icon image (MagnetImageContents with a blank
    /// texture). The notices show no hint type's card, so their type is PROMPT, which keeps the
    /// price labels showing (NONE hides them).
    /// </summary>
    static T FreezerNotice<T>(string name, string icon, Transform instructions, Transform purchased) where T : FreezerHintNotice
    {
        GameObject go = Prefab(name);
        go.AddComponent<BoxCollider>();
        T notice = go.AddComponent<T>();
        notice.HType = HintType.PROMPT;
        notice.InstructionsPrefab = instructions;
        notice.InstructionEndPos = new Vector3(0f, 0f, -0.6f);
        notice.PurchasedBackground = purchased;

        GameObject magnetBase = new GameObject("MagnetBase");
        magnetBase.transform.parent = go.transform;
        notice.MagnetBase = magnetBase.transform;
        GameObject magnet = new GameObject(icon + "Magnet");
        magnet.transform.parent = magnetBase.transform;
        notice.Magnet = FreezerMagnet(magnet, new Vector3(0.8f, 0.1f, 0.8f), Color.white);

        GameObject image = new GameObject(icon);
        image.transform.parent = magnet.transform;
        image.AddComponent<MeshFilter>().sharedMesh = FreezerMesh(icon, Vector3.one);
        Material material = new Material(Shader.Find("Diffuse"));
        material.mainTexture = new Texture2D(2, 2);
        image.AddComponent<MeshRenderer>().sharedMaterial = material;
        image.AddComponent<MagnetImageContents>().ImageObj = image;
        return notice;
    }

    /// <summary>
    /// A magnet prefab of one colour: its mesh (the coloured and the gray one), renderer,
    /// controller and ColoredMagnet.
    /// </summary>
    static ColoredMagnet FreezerMagnet(string name, Color color)
    {
        return FreezerMagnet(Prefab(name), FreezerMagnetSize, color);
    }

    static ColoredMagnet FreezerMagnet(GameObject go, Vector3 size, Color color)
    {
        string name = go.name;
        ColoredMagnet magnet = go.AddComponent<ColoredMagnet>();
        magnet.ScaleProperty = size;
        magnet.ColorProperty = color;
        magnet.RatioProperty = 0.25f;
        magnet.ColorMeshAsset = FreezerMesh(name, size);
        magnet.GrayscaleMeshAsset = FreezerMesh(name + "Gray", size);
        magnet.MFilter = go.GetComponent<MeshFilter>();
        magnet.MFilter.sharedMesh = magnet.ColorMeshAsset;
        go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        return magnet;
    }

    /// <summary>
    /// A flat label prefab: a thin ColoredBox with its controller.
    /// </summary>
    static ColoredBox FreezerBox(string name, Color color)
    {
        Vector3 size = new Vector3(1f, 0.02f, 0.3f);
        GameObject go = Prefab(name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        go.AddComponent<MagnetController>();
        ColoredBox box = go.AddComponent<ColoredBox>();
        box.ScaleProperty = size;
        box.ColorProperty = color;
        box.ColorMeshAsset = FreezerMesh(name, size);
        box.GrayscaleMeshAsset = FreezerMesh(name + "Gray", size);
        box.MFilter = go.GetComponent<MeshFilter>();
        box.MFilter.sharedMesh = box.ColorMeshAsset;
        return box;
    }

    /// <summary>
    /// A flat shape prefab lying on the surface (a box mesh of the given size and its renderer).
    /// </summary>
    static Transform FreezerQuad(string name, Vector3 size, Color color)
    {
        GameObject go = Prefab(name);
        go.AddComponent<MeshFilter>().sharedMesh = FreezerMesh(name, new Vector3(size.x, 0.01f, size.z));
        Material material = new Material(Shader.Find("Diffuse"));
        material.color = color;
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        return go.transform;
    }

    /// <summary>
    /// A box mesh of the given size, centred on its origin.
    /// </summary>
    static Mesh FreezerMesh(string name, Vector3 size)
    {
        Mesh mesh = new Mesh();
        mesh.name = name;
        Vector3 h = size * 0.5f;
        mesh.vertices = new Vector3[]
        {
            new Vector3(-h.x, -h.y, -h.z), new Vector3(h.x, -h.y, -h.z), new Vector3(-h.x, h.y, -h.z), new Vector3(h.x, h.y, -h.z),
            new Vector3(-h.x, -h.y, h.z), new Vector3(h.x, -h.y, h.z), new Vector3(-h.x, h.y, h.z), new Vector3(h.x, h.y, h.z),
        };
        return mesh;
    }

    /// <summary>
    /// A text object lying flat on the surface, readable from the camera above: a TextMesh in one
    /// of the play fonts (PlayAreaConstants.Fonts), as FontHeights expects.
    /// </summary>
    static GameObject FreezerText(string name, string font, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        TextMesh tm = go.AddComponent<TextMesh>();
        tm.font = new Font();
        tm.font.name = font;
        tm.characterSize = 1f;
        tm.fontSize = 0;
        tm.lineSpacing = 1f;
        tm.color = Color.black;
        return go;
    }
}
