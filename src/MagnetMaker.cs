using UnityEngine;

/// <summary>
/// Makes the magnets and text boxes of the game, and holds the prefabs and tuning they are made
/// from. The nested classes group the tuning by where it is used. Their values are plain defaults
/// that the scene may replace; the prefab fields are set by the scene.
///
/// Spacings named *Sh are in percent of the play-area height (see PlayAreaConstants.ShToWorld).
///
/// A made magnet is a copy of a ColoredMagnet (or ColoredBox) prefab, with its MagnetController,
/// sized to fit a copy of a text prefab that sits on it as MagnetTextContents.
/// </summary>
public class MagnetMaker : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake.
    /// </summary>
    public static MagnetMaker instance;

    // Text prefabs: a TextMesh each, lying flat so that it reads on a magnet's face.
    public static Transform SansBlack;
    public static Transform SansWhite;
    public static Transform SansRed;
    public static Transform SansMoneyGreen;
    public static Transform SansBoldBlack;
    public static Transform SansBoldWhite;
    public static Transform SansBigBlack;
    public static Transform SansBigWhite;
    public static Transform SerifBlack;
    public static Transform SerifBoldBlack;
    public static Transform SerifBoldRed;
    public static Transform SerifBoldTwitterBlue;
    public static Transform SerifItalicBlack;

    public static TemporaryText TempText;
    public static YesNoToast YesNoPanel;

    /// <summary>
    /// Box copied by MakeUniqueBox.
    /// </summary>
    public static ColoredBox UniqueBoxPrefab;
    /// <summary>
    /// Copied by MakeUniqueImage: a ColoredBox with its MagnetController, and a child holding the
    /// image quad's MeshRenderer with MagnetImageContents on it.
    /// </summary>
    public static Transform ImageMagnetPrefab;

    /// <summary>
    /// Icons of store equipment, indexed by PowerType and by BankPurchaseType. Clue equipment
    /// shows the icon of its hint type.
    /// </summary>
    public static Texture2D[] PowerTextures = new Texture2D[0];
    public static Texture2D[] BankTextures = new Texture2D[0];

    public static TextMagnetParams TextMagParams = new TextMagnetParams();

    public Object MagnetOutlineBorderPrefab;
    public HintPrefabList HintPrefabs = new HintPrefabList();

    /// <summary>
    /// The freezer notice prefab of each hint type, and the icon texture it shows.
    /// </summary>
    [System.Serializable]
    public class HintPrefabList {
        public HintNoticeDescriptor[] Prefabs = new HintNoticeDescriptor[0];
    }

    /// <summary>
    /// The bounce of the freezer lists and fridge hints that draws the eye to them.
    /// </summary>
    public class Bounce {
        public static bool DoBounce = true;
        public static bool DoLights = true;
        public static int NumBounces = 3;
        public static float BounceDuration = 0.75f;
        public static float BounceDistanceSh = 1.5f;
    }

    /// <summary>
    /// The main menu display.
    /// </summary>
    public class Display {
    }

    /// <summary>
    /// Freezer lists: their magnets, notices, marks and timing.
    /// </summary>
    public class Freezer {
        public static FreezerPrefabs.FreezerListParams _List;

        public static ColoredMagnet[] Colors = new ColoredMagnet[0];
        public static ColoredMagnet RedMagnet;
        public static ColoredBox RarityLabel;
        public static ColoredBox White_RarityLabel;
        public static ColoredBox Red_RarityLabel;

        public static FreezerBorderedTextMagnet BorderedTextPrefab;
        public static FreezerEligibleWord EligibleWordPrefab;
        public static FreezerInstructionItem InstructionItemPrefab;
        public static FreezerCluePowerNotice CluePowerNotice;
        public static FreezerHeartNotice HeartNotice;
        public static FreezerBuyCoinsNotice[] BuyCoinsNotices = new FreezerBuyCoinsNotice[0];
        public static Transform CorrectMarkPrefab;
        public static Transform IncorrectMarkPrefab;
        public static Transform GrayOutPrefab;

        public static float MagnetTextScale = 0.1f;
        public static float MenuTextScale = 0.1f;
        public static float InstructionTextScale = 0.08f;
        public static float RarityLabelTextScale = 0.06f;
        public static float HintNoticeTextScale = 0.08f;
        public static float HintNoticePriceScale = 0.08f;

        public static float MagnetSpacingSh = 1f;
        public static float MenuSpacingSh = 1f;
        public static float InstructionSpacingSh = 1f;
        public static float InstructionBarSpacingSh = 0.5f;
        public static float RarityLabelSpacingSh = 0.3f;
        public static float HintSpacingSh = 1f;
        public static float HintNoticeTextSpacingSh = 0.5f;
        public static float BuyCoinSpacingSh = 1f;

        public static float HintNoticeFlipTime = 0.5f;
        public static float AttractBounceSize = 0.2f;
        public static float GrayOutHeight = 0.5f;

        public static float SolvedAnimationDelay = 0.25f;
        public static float WordSolvedBounceHeight = 0.5f;
        public static float WordSolvedBounceTime = 0.5f;
        public static float WrongAnswerAnimationDelay = 0.1f;
        public static float WrongAnswerTwistDegrees = 15f;
        public static float WrongAnswerTwistTime = 0.5f;
    }

    /// <summary>
    /// Fridge hint presentations: text scales, spacing, fades and prefabs.
    /// </summary>
    public class FridgeHint {
        public static ColoredMagnet[] Colors = new ColoredMagnet[0];

        public static Transform BarPrefab;
        public static Transform DetectiveIconPrefab;
        public static Transform DetectiveMagnetPrefab;
        public static Transform HintIconPrefab;
        public static Transform InstructionPromptPrefab;
        public static bool DetectiveMagnetEnabled = true;

        public static float BodyTextScale = 0.08f;
        public static float SmallTextScale = 0.06f;
        public static float TitleTextScale = 0.1f;
        public static float PromptLeadTextScale = 0.08f;
        public static float PromptSubjectTextScale = 0.12f;
        public static float PromptSubjectTextScale_Smaller = 0.1f;
        public static float PromptSubjectTextScale_Smallest = 0.08f;

        public static float BodyTextSpacingSh = 0.5f;
        public static float TitleTextSpacingSh = 1f;
        public static float InterRegionSpacingSh = 1.5f;
        public static float MiniPromptBorderSh = 1f;
        public static float TwitterTitleSpacingSh = 1f;
        public static float TwitterRegionSpacingSh = 1.5f;
        public static float CommonWordOffset1Sh = 1.5f;
        public static float CommonWordOffset2Sh = 3f;
        public static float CommonWordSupplementSpacingSh = 0.5f;
        public static float CommonWordLargeSpacingSh = 2f;

        public static int MaxBodyLines = 6;
        public static int MaxTitleLines = 2;
        public static int PromptLeadCharsPerSec = 40;
        public static int PromptSubjectCharsPerSec = 30;

        // Fades, as fractions of the fridge sink's transit time.
        public static float TextFadeInDelay = 0.5f;
        public static float TextFadeInTimeInterp = 0.5f;
        public static float TextFadeOutDelay = 0f;
        public static float TextFadeOutTimeInterp = 0.5f;
        public static float BarFadeInDelay = 0.5f;
        public static float BarFadeInTimeInterp = 0.5f;
        public static float BarFadeOutTimeInterp = 0.5f;

        public static float FridgeHintBounceTime = 0.5f;
        public static float WordBounceDelay = 0.15f;
        public static float InstructionBounceDelay = 2f;
        public static float FridgeInstructionBounceTime = 0.5f;
        public static float FridgeInstructionBounceAmount = 0.25f;
        public static float ImageZoomPinchThreshold = 20f;
    }

    /// <summary>
    /// The phrase on the fridge.
    /// </summary>
    public class FridgePhrase {
        public static FridgePhraseInput PhraseInput;
        public static ColoredMagnet[] Colors = new ColoredMagnet[0];
        public static float MagnetTextScale = 0.12f;
        public static float WordIntroDelay = 0.1f;
        public static float NextWordTransitionTime = 0.5f;
    }

    /// <summary>
    /// Tutorial instructions and their pointer arrow.
    /// </summary>
    public class Tutorial {
        public static float InstructionHeight = 1f;
        public static float InstructionPopupTime = 0.3f;
        public static float InstructionButtonDelay = 1f;
        public static float ArrowBounceDistance = 0.25f;
        public static float ArrowBounceInterval = 0.5f;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    // ------------------------------- prefabs by type --------------------------------

    static HintNoticeDescriptor FindHintDescriptor(HintType ht)
    {
        if (instance == null)
        {
            return null;
        }
        foreach (HintNoticeDescriptor hnd in instance.HintPrefabs.Prefabs)
        {
            if (hnd.HType == ht)
            {
                return hnd;
            }
        }
        return null;
    }

    /// <summary>
    /// The freezer notice prefab of a hint type, or null when the type has none.
    /// </summary>
    public static Transform HintPrefab(HintType ht)
    {
        HintNoticeDescriptor hnd = FindHintDescriptor(ht);
        return hnd == null ? null : hnd.Prefab;
    }

    /// <summary>
    /// The icon of a hint type. It is read once from the image on the type's notice prefab;
    /// null while it is unknown.
    /// </summary>
    public static Texture HintPrefabTex(HintType ht)
    {
        HintNoticeDescriptor hnd = FindHintDescriptor(ht);
        if (hnd == null)
        {
            return null;
        }
        if (!hnd.Initialized && hnd.Prefab != null)
        {
            MagnetImageContents contents = hnd.Prefab.GetComponentInChildren<MagnetImageContents>();
            if (contents != null && contents.renderer != null && contents.renderer.sharedMaterial != null)
            {
                hnd.Tex = contents.renderer.sharedMaterial.mainTexture;
                hnd.Initialized = hnd.Tex != null;
            }
        }
        return hnd.Initialized ? hnd.Tex : null;
    }

    /// <summary>
    /// The icon shown for a piece of store equipment.
    /// </summary>
    public static Texture2D AssociatedTexture(EquipmentType eq)
    {
        ClueEquipmentType clue = eq as ClueEquipmentType;
        if (clue != null)
        {
            return HintPrefabTex(clue.ClueT) as Texture2D;
        }
        BankEquipmentType bank = eq as BankEquipmentType;
        if (bank != null)
        {
            return TextureAt(BankTextures, (int)bank.Bank);
        }
        return TextureAt(PowerTextures, (int)eq.Power);
    }

    static Texture2D TextureAt(Texture2D[] textures, int index)
    {
        if (index < 0 || index >= textures.Length)
        {
            return null;
        }
        return textures[index];
    }

    // ------------------------------- making --------------------------------

    public static MagnetController Make(string text, MagnetCreationParams p)
    {
        MagnetController mc = CopyMagnet(p.Magnet, p.Grayed);
        MagnetTextContents contents = AddText(mc, text, p.TextScale, p.TextPrefab);
        FitToText(mc, contents);
        AddCollider(mc);
        AttachText(mc, contents, p.Anchor, p.OverrideAlignment);
        PlaceUnder(mc, p.Parent);
        return mc;
    }

    public static MagnetController[] Make(string[] texts, MagnetCreationParams[] p)
    {
        MagnetController[] made = new MagnetController[texts.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            made[i] = Make(texts[i], p[i]);
        }
        return made;
    }

    /// <summary>
    /// A flat label: a copy of the box prefab sized to its text.
    /// </summary>
    public static ColoredBox Make(string text, BoxCreationParams p)
    {
        MagnetController mc = CopyMagnet(p.Box, false);
        MagnetTextContents contents = AddText(mc, text, p.TextScale, p.TextPrefab);
        FitToText(mc, contents);
        AttachText(mc, contents, p.Anchor, true);
        return mc.Behavior as ColoredBox;
    }

    public static ColoredBox[] Make(string[] texts, BoxCreationParams[] p)
    {
        ColoredBox[] made = new ColoredBox[texts.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            made[i] = Make(texts[i], p[i]);
        }
        return made;
    }

    /// <summary>
    /// A magnet of a given size rather than one fitted to its text. Without a magnet in the
    /// params, colorIndex picks one of the fridge hint colours; indexes past the palette give the
    /// red magnet. Text too long for the magnet scrolls.
    /// </summary>
    public static MagnetController MakeUnique(string text, Vector3 size, int colorIndex, MagnetCreationParams p)
    {
        MagnetBehavior source = p.Magnet;
        if (source == null)
        {
            source = PaletteMagnet(colorIndex);
        }
        return MakeSized(source, text, size, p);
    }

    /// <summary>
    /// A flat box of a given size with text on it.
    /// </summary>
    public static MagnetController MakeUniqueBox(string text, Vector3 size, int colorIndex, MagnetCreationParams p)
    {
        return MakeSized(UniqueBoxPrefab, text, size, p);
    }

    /// <summary>
    /// A flat image magnet of the given width and height, named and placed under parent, with a
    /// collider when withCollider is set. Its MagnetImageContents is sized to the magnet; the
    /// image is set later.
    /// </summary>
    public static MagnetController MakeUniqueImage(Vector2 size, string name, Transform parent, bool withCollider)
    {
        Transform tx = Object.Instantiate(ImageMagnetPrefab) as Transform;
        tx.name = name;
        MagnetController mc = tx.GetComponent<MagnetController>();
        if (mc == null)
        {
            mc = tx.gameObject.AddComponent<MagnetController>();
        }
        mc.Behavior = tx.GetComponent<MagnetBehavior>();
        mc.Geometry = mc.Behavior as MagnetGeometry;

        Vector3 sz = new Vector3(size.x, mc.Behavior.magnetDepth, size.y);
        Resize(mc, sz);
        if (withCollider)
        {
            AddCollider(mc);
        }

        MagnetImageContents contents = tx.GetComponentInChildren<MagnetImageContents>();
        mc.contents = contents;
        contents.AlignContents(mc.Behavior, TextAnchor.MiddleCenter, false);
        contents.InitializePosition(Vector3.zero);

        tx.parent = parent;
        return mc;
    }

    static MagnetController MakeSized(MagnetBehavior source, string text, Vector3 size, MagnetCreationParams p)
    {
        MagnetController mc = CopyMagnet(source, p.Grayed);
        Resize(mc, size);
        AddCollider(mc);
        MagnetTextContents contents = AddText(mc, text, p.TextScale, p.TextPrefab);
        if (TextLength(contents, mc.Behavior) > size.x)
        {
            contents = ToScrollingText(contents);
        }
        AttachText(mc, contents, p.Anchor, p.OverrideAlignment);
        PlaceUnder(mc, p.Parent);
        return mc;
    }

    static MagnetBehavior PaletteMagnet(int colorIndex)
    {
        ColoredMagnet[] colors = FridgeHint.Colors;
        if (colorIndex >= 0 && colorIndex < colors.Length)
        {
            return colors[colorIndex];
        }
        return Freezer.RedMagnet;
    }

    /// <summary>
    /// Copies a magnet prefab with its controller, at the prefab's own size until resized.
    /// </summary>
    static MagnetController CopyMagnet(MagnetBehavior source, bool grayed)
    {
        MagnetBehavior mag = Object.Instantiate(source) as MagnetBehavior;
        mag.name = source.name;
        MagnetController mc = mag.GetComponent<MagnetController>();
        if (mc == null)
        {
            mc = mag.gameObject.AddComponent<MagnetController>();
        }
        mc.Behavior = mag;
        mc.Geometry = mag as MagnetGeometry;
        mag.GrayedOut = grayed;
        return mc;
    }

    /// <summary>
    /// Moves a finished magnet under parent, at its origin. The text is measured before this, so a
    /// turned parent does not change the magnet's size.
    /// </summary>
    static void PlaceUnder(MagnetController mc, Transform parent)
    {
        if (parent != null)
        {
            mc.transform.parent = parent;
            mc.transform.localPosition = Vector3.zero;
            mc.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Gives the magnet a new size, and its box collider, when it has one, the same.
    /// </summary>
    static void Resize(MagnetController mc, Vector3 size)
    {
        ColoredMagnet magnet = mc.Behavior as ColoredMagnet;
        if (magnet != null)
        {
            magnet.ScaleNoResize(size);
        }
        else
        {
            ColoredBox box = mc.Behavior as ColoredBox;
            box.ScaleNoResize(size);
        }
        BoxCollider collider = mc.collider as BoxCollider;
        if (collider != null)
        {
            collider.size = size;
        }
    }

    /// <summary>
    /// Gives the magnet a box collider of its size, for taps and holds.
    /// </summary>
    static void AddCollider(MagnetController mc)
    {
        BoxCollider collider = mc.collider as BoxCollider;
        if (collider == null)
        {
            collider = mc.gameObject.AddComponent<BoxCollider>();
        }
        collider.size = mc.Behavior.magnetSize;
    }

    /// <summary>
    /// Places a copy of the text prefab on the magnet, at the given scale.
    /// </summary>
    static MagnetTextContents AddText(MagnetController mc, string text, float textScale, Transform textPrefab)
    {
        // The prefab's own rotation lays the text on the magnet's face.
        Transform textTx = Object.Instantiate(textPrefab) as Transform;
        textTx.name = text;
        textTx.parent = mc.transform;
        textTx.localPosition = Vector3.zero;
        textTx.localRotation = textPrefab.localRotation;
        textTx.localScale = new Vector3(textScale, textScale, textScale);

        TextMesh mesh = textTx.GetComponent<TextMesh>();
        mesh.text = text;
        MagnetTextContents contents = textTx.gameObject.AddComponent<MagnetTextContents>();
        contents.Text = mesh;
        return contents;
    }

    /// <summary>
    /// Length of the text plus the border, measured as MagnetTextContents.SetText does.
    /// </summary>
    static float TextLength(MagnetTextContents contents, MagnetBehavior mag)
    {
        return contents.Text.renderer.bounds.size.magnitude + MagnetTextContents.GetBorder(mag);
    }

    /// <summary>
    /// Widens or narrows the magnet so the text fits with a border on both sides.
    /// </summary>
    static void FitToText(MagnetController mc, MagnetTextContents contents)
    {
        Vector3 size = mc.Behavior.magnetSize;
        float textWidth = contents.Text.renderer.bounds.size.x;
        size.x = textWidth + MagnetTextContents.GetBorder(mc.Behavior) * 2f;
        Resize(mc, size);
    }

    static MagnetTextContents ToScrollingText(MagnetTextContents contents)
    {
        MagnetFadeTextContents fade = contents.gameObject.AddComponent<MagnetFadeTextContents>();
        fade.Text = contents.Text;
        fade.PostAwake();
        Object.Destroy(contents);
        return fade;
    }

    /// <summary>
    /// Hands the text to the magnet and aligns it on the magnet's face.
    /// </summary>
    static void AttachText(MagnetController mc, MagnetTextContents contents, TextAnchor anchor, bool overrideAlignment)
    {
        mc.contents = contents;
        contents.text = contents.Text.text;
        contents.AlignContents(mc.Behavior, anchor, overrideAlignment);
    }
}
