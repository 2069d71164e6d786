using UnityEngine;

/// <summary>
/// Scene 0, the fridge: MagnetMaker with its text prefabs, magnets and fridge hint prefabs, FridgeHintInput, FridgeHintListener, FridgePhraseInput.
/// </summary>
public static partial class StartupScene
{
    /// <summary>
    /// Share of the fridge height, at its bottom, where the phrase is laid out; the hint area is
    /// the rest.
    /// </summary>
    const float PhraseAreaFraction = 0.25f;

    static void BuildFridge()
    {
        MagnetMaker maker = SceneObject("MagnetMaker").AddComponent<MagnetMaker>();
        BuildTextPrefabs();
        BuildFridgeMagnets(maker);

        Rect fridge = FridgeSurface();
        BuildPanels(fridge);
        float phraseTop = fridge.yMin + fridge.height * PhraseAreaFraction;
        BuildHintArea(SurfaceRect(fridge.xMin, phraseTop, fridge.xMax, fridge.yMax));
        BuildPhraseArea(SurfaceRect(fridge.xMin, fridge.yMin, fridge.xMax, phraseTop));
    }

    /// <summary>
    /// The text prefabs: one TextMesh each, lying flat on the surface, in the fonts FontHeights
    /// knows.
    /// </summary>
    static void BuildTextPrefabs()
    {
        Color green = new Color(0.13f, 0.55f, 0.13f);
        Color twitterBlue = new Color(0.33f, 0.67f, 0.93f);
        MagnetMaker.SansBlack = TextPrefab("SansBlack", "Sans", Color.black);
        MagnetMaker.SansWhite = TextPrefab("SansWhite", "Sans", Color.white);
        MagnetMaker.SansRed = TextPrefab("SansRed", "Sans", Color.red);
        MagnetMaker.SansMoneyGreen = TextPrefab("SansMoneyGreen", "Sans", green);
        MagnetMaker.SansBoldBlack = TextPrefab("SansBoldBlack", "SansBold", Color.black);
        MagnetMaker.SansBoldWhite = TextPrefab("SansBoldWhite", "SansBold", Color.white);
        MagnetMaker.SansBigBlack = TextPrefab("SansBigBlack", "SansBig", Color.black);
        MagnetMaker.SansBigWhite = TextPrefab("SansBigWhite", "SansBig", Color.white);
        MagnetMaker.SerifBlack = TextPrefab("SerifBlack", "SerifSpaced", Color.black);
        MagnetMaker.SerifBoldBlack = TextPrefab("SerifBoldBlack", "SerifBold", Color.black);
        MagnetMaker.SerifBoldRed = TextPrefab("SerifBoldRed", "SerifBold", Color.red);
        MagnetMaker.SerifBoldTwitterBlue = TextPrefab("SerifBoldTwitterBlue", "SerifBold", twitterBlue);
        MagnetMaker.SerifItalicBlack = TextPrefab("SerifItalicBlack", "SerifItalic", Color.black);
    }

    /// <summary>
    /// The magnets and boxes the Make methods copy, the fridge hint pieces and the panels made
    /// from prefabs.
    /// </summary>
    static void BuildFridgeMagnets(MagnetMaker maker)
    {
        float depth = sArea.MagnetDepth;
        Color[] palette =
        {
            new Color(0.95f, 0.85f, 0.3f), new Color(0.55f, 0.8f, 0.95f), new Color(0.95f, 0.6f, 0.6f),
            new Color(0.6f, 0.9f, 0.6f), new Color(0.85f, 0.7f, 0.95f),
        };
        MagnetMaker.FridgePhrase.Colors = new ColoredMagnet[palette.Length];
        MagnetMaker.FridgeHint.Colors = new ColoredMagnet[palette.Length];
        for (int i = 0; i < palette.Length; i++)
        {
            MagnetMaker.FridgePhrase.Colors[i] = FridgeMagnetPrefab("PhraseMagnet" + i, palette[i], new Vector3(1f, depth, 0.5f));
            MagnetMaker.FridgeHint.Colors[i] = FridgeMagnetPrefab("HintMagnet" + i, palette[i], new Vector3(1f, depth, 0.3f));
        }
        // The phrase words' text fills most of their magnets' height.
        MagnetMaker.FridgePhrase.MagnetTextScale = 0.35f;

        MagnetMaker.UniqueBoxPrefab = FridgeBoxPrefab("UniqueBox", Color.white, new Vector3(1f, depth, 0.3f));

        ColoredBox image = FridgeBoxPrefab("ImageMagnet", Color.white, new Vector3(1f, depth, 1f));
        GameObject quad = Quad("Image", image.transform);
        MagnetImageContents contents = quad.AddComponent<MagnetImageContents>();
        contents.ImageObj = quad;
        contents.BorderSh = 0.5f;
        MagnetMaker.ImageMagnetPrefab = image.transform;

        MagnetMaker.FridgeHint.BarPrefab = Quad("Bar", sPrefabs).transform;
        MagnetMaker.FridgeHint.DetectiveMagnetPrefab = FridgeMagnetPrefab("DetectiveMagnet", Color.white, new Vector3(0.6f, depth, 0.6f)).transform;
        MagnetMaker.FridgeHint.HintIconPrefab = HintIconPrefab(depth);

        GameObject border = Quad("OutlineBorder", sPrefabs);
        border.GetComponent<MeshFilter>().sharedMesh = BoxMesh(Vector3.one);
        maker.MagnetOutlineBorderPrefab = border.transform;

        BuildHintNotices(maker, depth);
    }

    /// <summary>
    /// The store's icons (blank), the typed temporary message and the yes/no toast that pops up
    /// over the middle of the fridge.
    /// </summary>
    static void BuildPanels(Rect fridge)
    {
        MagnetMaker.PowerTextures = BlankTextures(System.Enum.GetValues(typeof(PowerType)).Length);
        MagnetMaker.BankTextures = BlankTextures(System.Enum.GetValues(typeof(BankPurchaseType)).Length);

        Transform tempText = TextPrefab("TempText", "Sans", Color.black);
        TemporaryText temporary = tempText.gameObject.AddComponent<TemporaryText>();
        temporary.Text = tempText.GetComponent<TextMesh>();
        temporary.DestroyOnCompletion = true;
        MagnetMaker.TempText = temporary;

        Vector3 size = new Vector3(fridge.width * 0.6f, sArea.MagnetDepth, fridge.height * 0.4f);
        GameObject go = Prefab("YesNoToast");
        go.transform.position = new Vector3(fridge.center.x, 1f, fridge.center.y);
        YesNoToast toast = go.AddComponent<YesNoToast>();
        toast.Size = size;
        toast.TextTop = size.z * 0.45f;
        toast.TextBottom = -size.z * 0.05f;
        toast.Panel = Quad("Panel", go.transform).transform;
        toast.Panel.localScale = size;
        toast.YesHandler = ToastButton(toast, "Yes", new Vector3(-size.x * 0.25f, 0f, -size.z * 0.3f));
        toast.NoHandler = ToastButton(toast, "No", new Vector3(size.x * 0.25f, 0f, -size.z * 0.3f));
        MagnetMaker.YesNoPanel = toast;
    }

    /// <summary>
    /// A button of the toast: its label, and the collider that answers the toast when tapped.
    /// </summary>
    static ToastButton ToastButton(YesNoToast toast, string label, Vector3 position)
    {
        Transform text = Object.Instantiate(MagnetMaker.SansBigBlack) as Transform;
        text.name = label;
        text.parent = toast.transform;
        text.localPosition = position + new Vector3(0f, 0.1f, 0f);
        text.localScale = Vector3.one * MagnetMaker.FridgeHint.TitleTextScale * 2f;
        TextMesh mesh = text.GetComponent<TextMesh>();
        mesh.text = label;
        mesh.anchor = TextAnchor.MiddleCenter;
        text.gameObject.AddComponent<BoxCollider>().size = new Vector3(label.Length * 0.5f + 1f, 1f, 2f);
        ToastButton button = text.gameObject.AddComponent<ToastButton>();
        button.Toast = toast;
        button.ToastResponse = label.ToLowerInvariant();
        return button;
    }

    static Texture2D[] BlankTextures(int count)
    {
        Texture2D[] textures = new Texture2D[count];
        for (int i = 0; i < count; i++)
        {
            textures[i] = new Texture2D(2, 2);
        }
        return textures;
    }

    /// <summary>
    /// The clue cards, one notice prefab per hint type: its name, what it costs in clue power
    /// and its icon.
    /// </summary>
    static void BuildHintNotices(MagnetMaker maker, float depth)
    {
        Transform instructions = TextPrefab("SearchInstructions", "SansBold", Color.black);
        instructions.GetComponent<TextMesh>().text = "Hold to search";
        Transform purchased = Quad("PurchasedClue", sPrefabs).transform;
        Transform cluePower = Quad("CluePowerIcon", sPrefabs).transform;
        cluePower.localScale = new Vector3(0.3f, 1f, 0.3f);

        HintType[] types =
        {
            HintType.WORD_TWITTER_SEARCH, HintType.WORD_WEB_SEARCH, HintType.WORD_NEWS_HINT, HintType.WORD_WIKI_SEARCH,
            HintType.WORD_HACKER_HINT, HintType.WORD_COMMON_HINT, HintType.WORD_IMAGE_SEARCH, HintType.PHRASE_WEB_SEARCH,
            HintType.WORD_MOUSE_HOUSE_HINT,
        };
        string[] names = { "Twitter", "Web", "News", "Wikipedia", "Hacker", "Common Word", "Image", "Phrase Web", "Mouse House" };
        HintNoticeDescriptor[] descriptors = new HintNoticeDescriptor[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            GameObject go = Prefab(names[i] + "Notice");
            go.AddComponent<BoxCollider>();
            FreezerHintNotice notice = go.AddComponent<FreezerHintNotice>();
            notice.HType = types[i];
            notice.LaidOutDescription = new string[] { names[i] };
            notice.Cost = types[i] == HintType.WORD_MOUSE_HOUSE_HINT ? 0 : 1;
            notice.CluePowerPrefab = cluePower;
            notice.PurchasedBackground = purchased;
            notice.InstructionsPrefab = instructions;
            notice.InstructionEndPos = new Vector3(0f, 0f, -0.6f);

            GameObject magnetBase = new GameObject("MagnetBase");
            magnetBase.transform.parent = go.transform;
            notice.MagnetBase = magnetBase.transform;
            ColoredMagnet magnet = FridgeMagnetPrefab(names[i] + "Magnet", Color.white, new Vector3(0.8f, depth, 0.8f), false);
            magnet.transform.parent = magnetBase.transform;
            notice.Magnet = magnet;
            GameObject icon = Quad(names[i], magnet.transform);
            icon.renderer.sharedMaterial.mainTexture = new Texture2D(2, 2);
            MagnetImageContents contents = icon.AddComponent<MagnetImageContents>();
            contents.ImageObj = icon;
            contents.ParentMagnet = magnet.GetComponent<MagnetController>();

            descriptors[i] = new HintNoticeDescriptor();
            descriptors[i].HType = types[i];
            descriptors[i].Prefab = go.transform;
            descriptors[i].Tex = icon.renderer.sharedMaterial.mainTexture;
        }
        maker.HintPrefabs.Prefabs = descriptors;
    }

    /// <summary>
    /// FridgeHintInput over the hint area, with its listener, icon region, mini prompt, puzzle
    /// title and the parents of the hint presentations and magnets.
    /// </summary>
    static void BuildHintArea(Rect area)
    {
        GameObject go = SceneObject("FridgeHintInput");
        BoxCollider collider = AreaCollider(go, area, 0f);
        FridgeHintInput input = go.AddComponent<FridgeHintInput>();
        input.FridgeCollider = collider;
        input.HListener = go.AddComponent<FridgeHintListener>();
        input.HintPresentationParent = SceneObject("HintPresentations", go.transform).transform;
        input.HintMagnetParent = SceneObject("HintMagnets", go.transform).transform;

        GameObject icons = SceneObject("HintIcons", go.transform);
        FridgeHintIconRegion region = icons.AddComponent<FridgeHintIconRegion>();
        region.Prompt = SceneObject("MiniPrompt", icons.transform).AddComponent<MiniPrompt>();
        input.HintIcon = region;

        input.PuzzleTitle = SceneObject("PuzzleTitle", go.transform).AddComponent<PuzzleTitlePanel>();
    }

    /// <summary>
    /// FridgePhraseInput over the phrase area, with its layout: rows of up to three words, the
    /// row tops as shares of the area height from its top.
    /// </summary>
    static void BuildPhraseArea(Rect area)
    {
        GameObject go = SceneObject("FridgePhraseInput");
        // A little above the hint area's collider, so the phrase area takes the touches on it.
        BoxCollider collider = AreaCollider(go, area, 0.01f);
        FridgePhraseInput input = go.AddComponent<FridgePhraseInput>();
        input.FridgeCollider = collider;
        MagnetMaker.FridgePhrase.PhraseInput = input;

        FridgePhraseLayout layout = SceneObject("PhraseLayout", go.transform).AddComponent<FridgePhraseLayout>();
        layout.PhraseInput = input;
        input.Layout = layout;
        layout.OneLeftOffset = 0.4f;
        layout.TwoLeftOffset = 0.3f;
        layout.ThreeLeftOffset = 0.2f;
        layout.HorizontalSpacing = 0.1f;
        layout.VerticalSpacing = 0.02f;
        layout.Rows = new FridgePhraseLayout.RowTops[]
        {
            RowTops(0.3f, 0f, 0f),
            RowTops(0.1f, 0.5f, 0f),
            RowTops(0.05f, 0.35f, 0.65f),
        };

        layout.NewPuzzleDisplay = PhraseMessage<FridgeNewPuzzleDisplay>("NewPuzzleDisplay", go.transform);
        layout.NewPuzzleDisplay.Text = layout.NewPuzzleDisplay.GetComponent<TextMesh>();
        layout.NewPuzzleDisplay.Tx = layout.NewPuzzleDisplay.transform;
        layout.OutOfHearts = PhraseMessage<FridgeOutOfHeartsDisplay>("OutOfHeartsDisplay", go.transform);
        layout.OutOfHearts.Text = layout.OutOfHearts.GetComponent<TextMesh>();
        layout.OutOfHearts.Tx = layout.OutOfHearts.transform;
        layout.OutOfHearts.HeartTx = Quad("Heart", layout.OutOfHearts.transform).transform;
        layout.OutOfHearts.HeartTx.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        layout.OutOfHearts.HeartTxScale = new Vector3(0.4f, 1f, 0.4f);
    }

    static FridgePhraseLayout.RowTops RowTops(float first, float second, float third)
    {
        FridgePhraseLayout.RowTops tops = new FridgePhraseLayout.RowTops();
        tops.First = first;
        tops.Second = second;
        tops.Third = third;
        return tops;
    }

    /// <summary>
    /// A typed fridge message: a text of its own that starts hidden.
    /// </summary>
    static T PhraseMessage<T>(string name, Transform parent) where T : MonoBehaviour
    {
        GameObject go = SceneObject(name, parent);
        TextMesh text = go.AddComponent<TextMesh>();
        text.font = new Font { name = "SansBig" };
        text.color = Color.black;
        go.renderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
        go.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        go.transform.localScale = Vector3.one * MagnetMaker.FridgeHint.TitleTextScale;
        T message = go.AddComponent<T>();
        go.SetActive(false);
        return message;
    }

    /// <summary>
    /// The board collider of an input area: a thin box over the area, at the given height.
    /// </summary>
    static BoxCollider AreaCollider(GameObject go, Rect area, float height)
    {
        BoxCollider collider = go.AddComponent<BoxCollider>();
        collider.center = new Vector3(area.center.x, height, area.center.y);
        collider.size = new Vector3(area.width, 0.01f, area.height);
        return collider;
    }

    /// <summary>
    /// The fridge's part of the play surface (x across, y for world z), worked out from the camera
    /// as PlayAreaConstants does once it wakes.
    /// </summary>
    static Rect FridgeSurface()
    {
        Vector3 lowerLeft = SurfacePoint(Vector2.zero);
        Vector3 upperRight = SurfacePoint(new Vector2(Screen.width, Screen.height));
        float height = upperRight.z - lowerLeft.z;
        float border = sArea.AreaBorderSh * 0.01f * height;
        float split = lowerLeft.x + (upperRight.x - lowerLeft.x) * sArea.FreezerWidthFraction;
        return SurfaceRect(split + border * 0.5f, lowerLeft.z + border, upperRight.x - border, upperRight.z - border);
    }

    static Rect SurfaceRect(float left, float bottom, float right, float top)
    {
        return new Rect(left, bottom, right - left, top - bottom);
    }

    static Vector3 SurfacePoint(Vector2 screenPos)
    {
        Ray ray = sCamera.ScreenPointToRay(screenPos);
        return ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
    }

    /// <summary>
    /// A text prefab: a TextMesh at character size 1 in the named font, laid flat so it reads from
    /// the camera above.
    /// </summary>
    static Transform TextPrefab(string name, string font, Color color)
    {
        GameObject go = Prefab(name);
        TextMesh text = go.AddComponent<TextMesh>();
        text.font = new Font { name = font };
        text.color = color;
        text.anchor = TextAnchor.LowerLeft;
        Material material = new Material(Shader.Find("Diffuse"));
        material.color = color;
        go.renderer.sharedMaterial = material;
        go.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        return go.transform;
    }

    /// <summary>
    /// A flat textured quad facing the camera, one unit square, under parent.
    /// </summary>
    static GameObject Quad(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.AddComponent<MeshFilter>().sharedMesh = BoxMesh(new Vector3(1f, 0f, 1f));
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        return go;
    }

    /// <summary>
    /// A magnet prefab of the given colour and size (width, depth, height), with its controller
    /// and collider.
    /// </summary>
    static ColoredMagnet FridgeMagnetPrefab(string name, Color color, Vector3 size, bool withCollider = true)
    {
        GameObject go = MeshPrefab(name, size, withCollider);
        ColoredMagnet magnet = go.AddComponent<ColoredMagnet>();
        magnet.ScaleProperty = size;
        magnet.ColorProperty = color;
        magnet.RatioProperty = 0.25f;
        magnet.ColorMeshAsset = magnet.GrayscaleMeshAsset = go.GetComponent<MeshFilter>().sharedMesh;
        return magnet;
    }

    static ColoredBox FridgeBoxPrefab(string name, Color color, Vector3 size)
    {
        GameObject go = MeshPrefab(name, size, true);
        ColoredBox box = go.AddComponent<ColoredBox>();
        box.ScaleProperty = size;
        box.ColorProperty = color;
        box.ColorMeshAsset = box.GrayscaleMeshAsset = go.GetComponent<MeshFilter>().sharedMesh;
        return box;
    }

    static GameObject MeshPrefab(string name, Vector3 size, bool withCollider)
    {
        GameObject go = Prefab(name);
        go.AddComponent<MeshFilter>().sharedMesh = BoxMesh(size);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        go.AddComponent<MagnetController>();
        if (withCollider)
        {
            go.AddComponent<BoxCollider>().size = size;
        }
        return go;
    }

    /// <summary>
    /// A mesh standing in for the prebuilt magnet meshes: only its corners, so its bounds are the
    /// given size.
    /// </summary>
    static Mesh BoxMesh(Vector3 size)
    {
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { size * -0.5f, size * 0.5f };
        return mesh;
    }

    /// <summary>
    /// The hint icon: a magnet base with the icon's image plane on it.
    /// </summary>
    static Transform HintIconPrefab(float depth)
    {
        Vector3 size = new Vector3(0.8f, depth, 0.8f);
        GameObject go = Prefab("HintIcon");
        go.AddComponent<BoxCollider>().size = size;
        ColoredMagnet magnet = FridgeMagnetPrefab("MagnetBase", Color.white, size, false);
        magnet.transform.parent = go.transform;
        GameObject plane = Quad("IconPlane", magnet.transform);
        plane.transform.localPosition = new Vector3(0f, depth, 0f);
        plane.transform.localScale = new Vector3(size.x * 0.8f, 1f, size.z * 0.8f);
        FridgeHintIcon icon = go.AddComponent<FridgeHintIcon>();
        icon.Magnet = magnet;
        icon.MagnetBase = magnet.transform;
        icon.IconPlaneBase = plane.transform;
        return go.transform;
    }
}
