/*
 * Builds the startup scene's economy in code: hearts and clue power, the bank, the store with its
 * two inventories and three front presentations, the power and clue catalogs, and the celebration
 * effects. BuildStore is the entry point. It creates each manager with SceneObject and links them:
 * hearts and clue power point at each other, and PowerManager and HintFactory use the same
 * inventories the store presents. It then calls BuildStoreEffects, which writes into the shared
 * sArea and sFlowManager. Small helpers make blank meshes, tap areas, icon prefabs and purchase
 * levels, so each drawn object gets bounds of the requested size without prebuilt assets. The last
 * step edits every LazyLoadManager already in sAwakeOrder, so the core objects must be built
 * before BuildStore runs.
 */
using UnityEngine;

/// <summary>
/// Scene 0, the economy: HeartManager, CluePowerManager, BankManager, PowerManager, HintFactory, StoreManager and the store's prefabs and equipment.
/// </summary>
public static partial class StartupScene
{
    /// <summary>
    /// Size of a store icon's magnet (x wide, y deep, z high).
    /// </summary>
    static readonly Vector3 StoreIconSize = new Vector3(1f, 0.1f, 1f);

    /// <summary>
    /// One purchase level of a store item: its cost and what it does.
    /// </summary>
    static EquipmentType.PurchaseLevel StoreLevel(int cost, string description)
    {
        // A new level object is made on every call, so no two catalog entries share a level that
        // could be edited through the other.
        EquipmentType.PurchaseLevel level = new EquipmentType.PurchaseLevel();
        level.Cost = cost;
        level.Description = description;
        return level;
    }

    static ClueEquipmentType StoreClue(HintType type, int cost, string description)
    {
        ClueEquipmentType clue = new ClueEquipmentType();
        clue.ClueT = type;
        // Each clue built here has exactly one purchase level, unlike powers and bank items, which
        // take any number.
        clue.PurchaseLevels = new EquipmentType.PurchaseLevel[] { StoreLevel(cost, description) };
        return clue;
    }

    static PowerEquipmentType StorePower(PowerType type, params EquipmentType.PurchaseLevel[] levels)
    {
        PowerEquipmentType power = new PowerEquipmentType();
        power.PowerT = type;
        // With no levels passed, as for PowerType.NONE, params gives an empty array rather than
        // null.
        power.PurchaseLevels = levels;
        return power;
    }

    static BankEquipmentType StoreBankItem(BankPurchaseType type, params EquipmentType.PurchaseLevel[] levels)
    {
        BankEquipmentType item = new BankEquipmentType();
        item.BankT = type;
        item.PurchaseLevels = levels;
        return item;
    }

    /// <summary>
    /// A blank drawn object of the given size: a mesh whose bounds are that size, and its renderer
    /// with a plain material.
    /// </summary>
    static GameObject StoreMesh(GameObject go, Vector3 size)
    {
        // Only two opposite corners and no triangles: nothing is drawn, but the mesh bounds span
        // the size. For example, (1, 0.1, 1) gives bounds from (-0.5, -0.05, -0.5) to (0.5, 0.05,
        // 0.5).
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { size * -0.5f, size * 0.5f };
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        // Each call makes its own material, so changing one object's colour or texture leaves the
        // others unchanged.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        return go;
    }

    /// <summary>
    /// A tap area child: a box collider and the element that owns it.
    /// </summary>
    static T StoreTapArea<T>(string name, Transform parent) where T : ResourcePurchaseElement
    {
        GameObject go = SceneObject(name, parent);
        // The collider's size is left as added. The element on the same object is what the
        // managers keep a reference to.
        go.AddComponent<BoxCollider>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A plain store box of the given size (x wide, y deep, z high) on a blank mesh.
    /// </summary>
    static ColoredBox StoreBox(GameObject go, Vector3 size)
    {
        ColoredBox box = StoreMesh(go, size).AddComponent<ColoredBox>();
        box.ScaleProperty = size;
        box.ColorProperty = Color.white;
        // MFilter is only available once StoreMesh has added the filter, so this assignment has to
        // come after the StoreMesh call.
        box.MFilter = go.GetComponent<MeshFilter>();
        // Both mesh slots point at the same blank mesh, so the colour and grayscale looks share
        // its bounds.
        box.ColorMeshAsset = box.GrayscaleMeshAsset = box.MFilter.sharedMesh;
        return box;
    }

    /// <summary>
    /// A store icon prefab: the icon behaviour over a box magnet that redirects its gestures to the
    /// icon and holds the item's image.
    /// </summary>
    static T StoreIconPrefab<T>(string name) where T : StoreIcon
    {
        GameObject icon = Prefab(name);
        Vector3 size = StoreIconSize;
        // The icon root has no mesh of its own. Everything drawn and tapped sits on the "Magnet"
        // child, which is StoreIconSize.
        ColoredBox box = StoreBox(SceneObject("Magnet", icon.transform), size);
        BoxCollider collider = box.gameObject.AddComponent<BoxCollider>();
        // The collider matches the magnet's size, so the tap area is the whole 1 by 1 face.
        collider.size = size;
        box.gameObject.AddComponent<RedirectGestureReceiver>();
        MagnetController controller = box.gameObject.AddComponent<MagnetController>();
        // Zero depth makes the image a flat plane over the magnet's top face, as wide and high as
        // the magnet.
        GameObject image = StoreMesh(SceneObject("Image", box.transform), new Vector3(size.x, 0f, size.z));
        MagnetImageContents contents = image.AddComponent<MagnetImageContents>();
        contents.ImageObj = image;
        // The image is linked to the magnet's controller, so it belongs to that magnet rather than
        // to the icon root.
        contents.ParentMagnet = controller;
        T t = icon.AddComponent<T>();
        t.Magnet = box;
        t.MagnetTx = box.transform;
        // The purchase collider is set only when T is a PurchaseIcon. For any other icon type the
        // as cast yields null and this step is skipped.
        PurchaseIcon purchase = t as PurchaseIcon;
        if (purchase != null)
        {
            purchase.PurchaseCollider = collider;
        }
        return t;
    }

    /// <summary>
    /// An item description panel over its blank background, which SetupBackground sizes.
    /// </summary>
    static StoreItemDescription StoreDescription(string name, Transform parent)
    {
        GameObject go = SceneObject(name, parent);
        StoreItemDescription description = go.AddComponent<StoreItemDescription>();
        // The background starts as a unit box, so scaling it sets its size directly.
        description.Background = StoreMesh(SceneObject("Background", go.transform), Vector3.one).transform;
        return description;
    }

    /// <summary>
    /// A particle system child, emitting nothing until used.
    /// </summary>
    static ParticleSystem StoreParticles(string name, Transform parent)
    {
        return SceneObject(name, parent).AddComponent<ParticleSystem>();
    }

    /// <summary>
    /// An equipment inventory with its framed slot background.
    /// </summary>
    static EquipmentInventory StoreInventory(string label, int slots, Transform parent)
    {
        // The object name joins the label and "Inventory", for example "CluesInventory" for the
        // clue store.
        EquipmentInventory inv = SceneObject(label + "Inventory", parent).AddComponent<EquipmentInventory>();
        inv.Label = label;
        inv.StartingSlotCount = slots;
        // With a zero size, the bounds collapse to a single point, so the background has no extent
        // until it is scaled up.
        GameObject back = StoreMesh(SceneObject("Background", inv.transform), Vector3.zero);
        // ScaleAppearDisappear is attached before the background behaviour, on the same object,
        // which is the one the inventory keeps.
        back.AddComponent<ScaleAppearDisappear>();
        inv.Background = back.AddComponent<StoreInventoryBackground>();
        return inv;
    }

    /// <summary>
    /// A store front's presentation on the fridge.
    /// </summary>
    static StorePresentation StoreFrontPresentation(StoreFront front, int rows, int perRow, EquipmentInventory inv, Transform parent)
    {
        StorePresentation preso = SceneObject(StoreManager.FrontName(front) + "Presentation", parent).AddComponent<StorePresentation>();
        preso.Front = front;
        preso.IconRows = rows;
        // The rows and per-row counts cap how many icons a front shows: clues get 2 by 4 = 8,
        // powers and bank 2 by 3 = 6.
        preso.IconsPerRow = perRow;
        preso.Inventory = inv;
        return preso;
    }

    /// <summary>
    /// Runs after the core objects are in sAwakeOrder, because its last step rewrites their
    /// LazyLoadManager lists.
    /// </summary>
    static void BuildStore()
    {
        // Hearts, with their regeneration, sound icons and tap area.
        GameObject heartsGo = SceneObject("HeartManager");
        HeartManager hearts = heartsGo.AddComponent<HeartManager>();
        // With UseCluePower on, the hearts share their display with clue power. CpMgr is set
        // below, once the clue power manager exists.
        hearts.UseCluePower = true;
        hearts.HeartSpacingSh = 0.5f;
        hearts.HeartInFrontSpacing = 0.2f;
        hearts.HRegen = SceneObject("HeartRegen", heartsGo.transform).AddComponent<HeartRegen>();
        // The heart tap area is a child of the heart manager, with a collider, so a tap on it
        // reaches the purchase element.
        hearts.PurchaseCollider = StoreTapArea<HeartPurchaseElement>("HeartPurchase", heartsGo.transform);
        SoundIcons sounds = SceneObject("SoundIcons", heartsGo.transform).AddComponent<SoundIcons>();
        sounds.SfxIcon = StoreMesh(SceneObject("SfxIcon", sounds.transform), Vector3.one).transform;
        sounds.MusicIcon = StoreMesh(SceneObject("MusicIcon", sounds.transform), Vector3.one).transform;
        hearts.SndIcons = sounds;
        // The breaker heart is a prefab, built once here and handed to the manager to copy.
        hearts.BreakerHeartPrefab = BreakerHeart();

        // Clue power, shown beside the hearts.
        GameObject cluesGo = SceneObject("CluePowerManager");
        CluePowerManager clues = cluesGo.AddComponent<CluePowerManager>();
        // The link runs both ways: clues.Hearts here and hearts.CpMgr below. Both fields are set
        // before either manager wakes.
        clues.Hearts = hearts;
        clues.CluePowerIcon = StoreMesh(SceneObject("CluePowerIcon", cluesGo.transform), Vector3.one).transform;
        clues.PurchaseCollider = StoreTapArea<CluePowerPurchaseElement>("CluePowerPurchase", cluesGo.transform);
        clues.CoinsPurchase = StoreTapArea<BuyCoinsPurchaseElement>("CoinsPurchase", cluesGo.transform);
        hearts.CpMgr = clues;

        // The bank and its items.
        GameObject bankGo = SceneObject("BankManager");
        BankManager bank = bankGo.AddComponent<BankManager>();
        // Starting money of 20 covers, for example, two heart purchases at 10 each, or one
        // part-of-speech level at 20.
        bank.StartingMoney = 20;
        bank.CoinNormalizedRadius = 1f;
        bank.DollarDropper = StoreParticles("DollarDropper", bankGo.transform);
        bank.CoinPrefabTx = StoreMesh(Prefab("Coin"), new Vector3(1f, 0.1f, 1f)).transform;
        // Only EXPAND_POWER_STORE has a second level, at 100. The other two bank items can each be
        // bought once.
        bank.BankEquipment = new BankEquipmentType[] {
            StoreBankItem(BankPurchaseType.EXPAND_CLUE_STORE, StoreLevel(50, "One more clue slot")),
            StoreBankItem(BankPurchaseType.EXPAND_POWER_STORE, StoreLevel(50, "One more power slot"), StoreLevel(100, "Another power slot")),
            StoreBankItem(BankPurchaseType.EXPAND_BANK_STORE, StoreLevel(75, "More bank items")),
        };
        bank.AvailabilityOrder = new BankPurchaseType[] {
            BankPurchaseType.EXPAND_CLUE_STORE, BankPurchaseType.EXPAND_POWER_STORE, BankPurchaseType.EXPAND_BANK_STORE
        };
        // A count of 3 equals the length of AvailabilityOrder, so all three bank items are offered
        // from the start.
        bank.StartingAvailabilityCount = 3;

        // The store, its two inventories and its presentations.
        GameObject storeGo = SceneObject("StoreManager");
        StoreManager store = storeGo.AddComponent<StoreManager>();
        // The clue inventory starts with 3 slots and the power inventory with 2. Buying
        // EXPAND_CLUE_STORE or EXPAND_POWER_STORE is what adds slots.
        EquipmentInventory clueInv = StoreInventory("Clues", 3, storeGo.transform);
        EquipmentInventory powerInv = StoreInventory("Powers", 2, storeGo.transform);
        store.EquipProperties.CluesInventory = clueInv;
        store.EquipProperties.PowersInventory = powerInv;
        store.EquipProperties.BoundaryHeightSh = 1f;
        store.EquipProperties.IconZoomTime = 0.3f;
        store.EquipProperties.SelectedIcon_ZoomHeight = 0.5f;
        store.FreezerRepository = SceneObject("FreezerStoreRepository", storeGo.transform).AddComponent<FreezerStoreRepository>();
        // The store repository's load lays the three fronts out.
        store.CluePresentation = StoreFrontPresentation(StoreFront.CLUES, 2, 4, clueInv, storeGo.transform);
        store.PowerPresentation = StoreFrontPresentation(StoreFront.POWERS, 2, 3, powerInv, storeGo.transform);
        // The bank front has no inventory, so bought bank items are not equipped into slots.
        store.BankPresentation = StoreFrontPresentation(StoreFront.BANK, 2, 3, null, storeGo.transform);
        // An upgrade cap of 3 matches the three purchase levels most powers are given below.
        store.MAX_UPGRADE_LEVEL = 3;
        StoreManager.PresentationProperties props = store.PresentationProps;
        props.UseDescription = StoreDescription("UseDescription", storeGo.transform);
        props.UpgradeDescription = StoreDescription("UpgradeDescription", storeGo.transform);
        props.CostStarScale = 1f;
        props.Description_RegionSpacingSh = 1f;
        props.Bank_RegionSpacingSh = 1f;
        props.Equipment_RegionSpacingSh = 1f;
        props.DescriptionTransitTime = 0.5f;
        props.SecondDescriptionDelay = 1f;
        props.FridgeTransitInTime = 0.5f;
        props.FridgeTransitOutTime = 0.5f;
        props.FridgeAverageSinkVelocity = 10f;
        StoreManager.StorePrefabs prefabs = store.Store_Prefabs;
        prefabs.EquipBox = StoreBox(Prefab("EquipBox"), StoreIconSize);
        prefabs.PurchaseBox = StoreBox(Prefab("PurchaseBox"), StoreIconSize);
        prefabs.EquipIcon = StoreIconPrefab<EquipmentIcon>("EquipIcon");
        // The equip collider is a trigger child of the EquipIcon prefab, so every copy of the icon
        // carries its own.
        GameObject slot = SceneObject("EquipCollider", prefabs.EquipIcon.transform);
        slot.AddComponent<BoxCollider>().isTrigger = true;
        prefabs.EquipIcon.EquipCollider = slot.AddComponent<EquipmentCollider>();
        prefabs.PIcon = StoreIconPrefab<PurchaseIcon>("PurchaseIcon");
        prefabs.HeartIcon = StoreIconPrefab<HeartPurchaseIcon>("HeartPurchaseIcon");
        prefabs.Star = StoreMesh(Prefab("UpgradeStar"), new Vector3(1f, 0.05f, 1f)).AddComponent<UpgradeStar>();
        prefabs.UpgradeHeart = StoreMesh(Prefab("UpgradeHeart"), HeartManager.HEART_SIZE).transform;
        // Blank 2 by 2 textures fill every image slot, so no slot is left null.
        prefabs.EmptyTexture = new Texture2D(2, 2);
        prefabs.StarTexture = new Texture2D(2, 2);
        prefabs.StarEmptyTexture = new Texture2D(2, 2);
        prefabs.UnimplementedTexture = new Texture2D(2, 2);
        prefabs.ShopImage = new Texture2D(2, 2);
        prefabs.NoHeartsImage = new Texture2D(2, 2);
        prefabs.HasHeartsImage = new Texture2D(2, 2);
        prefabs.CluePowerInvestigateImage = new Texture2D(2, 2);
        prefabs.BuyCoinsImage = new Texture2D(2, 2);
        prefabs.MainMenuImage = new Texture2D(2, 2);
        prefabs.MuteSfx = new Texture2D(2, 2);
        prefabs.UnmuteSfx = new Texture2D(2, 2);
        prefabs.MuteMusic = new Texture2D(2, 2);
        prefabs.UnmuteMusic = new Texture2D(2, 2);

        // The drag pieces are made under the store object and start inactive (see StoreDrag).
        StoreDrag(store.DragAttribs, storeGo.transform);

        // Powers: one entry per power type; the heart is bought again and again at level 1's cost.
        // The saved game and its prefs copy keep one level per entry but the one NONE entry
        // (StoreManager.CollectPlayerData, PlayerData.LoadSettingsFromPlayerPrefs), which is never
        // offered.
        GameObject powersGo = SceneObject("PowerManager");
        PowerManager powers = powersGo.AddComponent<PowerManager>();
        powers.Inventory = powerInv;
        powers.PowerEquipment = new PowerEquipmentType[] {
            StorePower(PowerType.HEART_PURCHASE, StoreLevel(10, "One more heart for this puzzle")),
            StorePower(PowerType.PART_OF_SPEECH, StoreLevel(20, "Shows the part of speech of the first word"),
                  StoreLevel(40, "Shows the part of speech of two words"), StoreLevel(80, "Shows the part of speech of three words")),
            StorePower(PowerType.EXTRA_CLUE_POWER, StoreLevel(25, "One more clue power at the start of a puzzle"),
                  StoreLevel(50, "One more clue power for every solved word"), StoreLevel(100, "Two more clue power at the start of a puzzle")),
            StorePower(PowerType.BUTTERFLIES, StoreLevel(15, "Butterflies"), StoreLevel(30, "More butterflies"),
                  StoreLevel(60, "Butterflies after every solved puzzle")),
            StorePower(PowerType.SHOOTING_STARS, StoreLevel(15, "A shooting star on a solved word"), StoreLevel(30, "Two shooting stars"),
                  StoreLevel(60, "Three shooting stars")),
            StorePower(PowerType.CONFETTI, StoreLevel(10, "Two kinds of confetti"), StoreLevel(20, "Three kinds of confetti"),
                  StoreLevel(40, "Four kinds of confetti")),
            StorePower(PowerType.NONE),
        };
        // Seven entries minus one gives 6 offered. The loop copies every entry except the last, so
        // the NONE entry must stay last or a real power would drop out of the order.
        int offered = powers.PowerEquipment.Length - 1;
        powers.AvailabilityOrder = new PowerType[offered];
        for (int i = 0; i < offered; ++i)
        {
            powers.AvailabilityOrder[i] = powers.PowerEquipment[i].PowerT;
        }
        // All six powers are offered from the start, because the count equals the order's length.
        powers.StartingAvailabilityCount = powers.AvailabilityOrder.Length;

        // Clues: one entry per word clue type the puzzles offer.
        GameObject hintsGo = SceneObject("HintFactory");
        HintFactory hints = hintsGo.AddComponent<HintFactory>();
        hints.Inventory = clueInv;
        // Costs run from 0 for Twitter up to 25 for hacker jargon. PHRASE_WEB_SEARCH and
        // WORD_MOUSE_HOUSE_HINT have hint notices but no entry here.
        hints.HintEquipment = new ClueEquipmentType[] {
            StoreClue(HintType.WORD_TWITTER_SEARCH, 0, "Tweets that use the word"),
            StoreClue(HintType.WORD_WEB_SEARCH, 10, "A web page about the word"),
            StoreClue(HintType.WORD_IMAGE_SEARCH, 15, "A picture of the word"),
            StoreClue(HintType.WORD_NEWS_HINT, 15, "A news story with the word"),
            StoreClue(HintType.WORD_WIKI_SEARCH, 20, "An encyclopedia entry for the word"),
            StoreClue(HintType.WORD_COMMON_HINT, 20, "A song title with the word"),
            StoreClue(HintType.WORD_HACKER_HINT, 25, "Hacker jargon for the word"),
        };
        // The availability order follows the array order, so with all seven clues available the
        // store lists them cheapest first.
        hints.AvailabilityOrder = new HintType[hints.HintEquipment.Length];
        for (int i = 0; i < hints.HintEquipment.Length; ++i)
        {
            hints.AvailabilityOrder[i] = hints.HintEquipment[i].ClueT;
        }
        // All seven clues are offered from the start.
        hints.StartingAvailabilityCount = hints.AvailabilityOrder.Length;
        hints.HackerClueCan = hintsGo.AddComponent<CannedHackerClues>();
        hints.ImageDownloadErrorTex = new Texture2D(2, 2);
        // A pool of 5 candidate results, with both relevance limits set at 1.
        hints.WebSearchP.SolutionPoolSize = 5;
        hints.WebSearchP.RelevanceThreshold = 1f;
        hints.WebSearchP.SelectionRelevanceMinimum = 1f;

        // Effects are built last. They only touch the shared sArea and sFlowManager and none of
        // the managers above.
        BuildStoreEffects();

        // The core's LazyLoadManager loads the hearts before a chapter begins and the store after.
        foreach (GameObject go in sAwakeOrder)
        {
            // Objects without a LazyLoadManager are skipped. Each one that has it gets the
            // economy's loads added once.
            LazyLoadManager lazy = go.GetComponent<LazyLoadManager>();
            if (lazy != null)
            {
                // The hearts join the early list, so they load before a chapter begins.
                lazy.EarlyResources = StoreLoads(lazy.EarlyResources, hearts);
                // Both the store and its repository join the late list, in that order, after the
                // core's own late loads.
                lazy.LateResources = StoreLoads(lazy.LateResources, store, store.FreezerRepository);
            }
        }
    }

    /// <summary>
    /// The core's lazy loads followed by the economy's.
    /// </summary>
    static LazyLoadResource[] StoreLoads(LazyLoadResource[] core, params LazyLoadResource[] mine)
    {
        // The new array is sized for both lists: for example, 2 core loads plus 2 economy loads
        // gives 4, with the core's kept first in their original order.
        LazyLoadResource[] all = new LazyLoadResource[core.Length + mine.Length];
        core.CopyTo(all, 0);
        mine.CopyTo(all, core.Length);
        return all;
    }

    /// <summary>
    /// Dragging an owned item onto an inventory slot: the drag collider and the item's display,
    /// both shown only during a drag.
    /// </summary>
    static void StoreDrag(StoreManager.DragAttributes drag, Transform parent)
    {
        drag.DisplayAlpha = 0.6f;
        drag.DisplayHeight = 1f;
        drag.DisplayAboveFingerSh = 5f;
        drag.EquipActivationColor = Color.green;

        GameObject colliderGo = SceneObject("EquipDragCollider", parent);
        colliderGo.AddComponent<BoxCollider>().isTrigger = true;
        // In Unity, trigger events need a Rigidbody on one of the two objects. Gravity is off so
        // the collider does not fall away while it follows the drag.
        colliderGo.AddComponent<Rigidbody>().useGravity = false;
        // One chained assignment stores the collider both on the drag attributes and in the local
        // variable.
        EquipDragCollider collider = drag.DragCollider = colliderGo.AddComponent<EquipDragCollider>();
        collider.Tx = colliderGo.transform;

        GameObject displayGo = StoreBox(SceneObject("EquipDragDisplay", parent), StoreIconSize).gameObject;
        EquipDragDisplay display = drag.DragDisplay = displayGo.AddComponent<EquipDragDisplay>();
        display.Tx = displayGo.transform;
        display.Magnet = displayGo.AddComponent<MagnetController>();
        GameObject image = StoreMesh(SceneObject("Image", displayGo.transform), new Vector3(StoreIconSize.x, 0f, StoreIconSize.z));
        display.Img = image.AddComponent<MagnetImageContents>();
        display.Img.ImageObj = image;
        display.Img.ParentMagnet = display.Magnet;
        // The display and the collider reference each other, so either one can reach the other
        // during a drag.
        display.DragCo = collider;
        collider.DragDisplay = display;

        // Both start inactive. They are shown only while an item is being dragged.
        colliderGo.SetActive(false);
        displayGo.SetActive(false);
    }

    /// <summary>
    /// A butterfly flight path, its nodes relative to the point under the camera.
    /// </summary>
    static void StoreButterflyPath(string name, Transform parent, params Vector3[] nodes)
    {
        // The path's name is the same as its object's name, so it can be found by that name.
        iTweenPath path = SceneObject(name, parent).AddComponent<iTweenPath>();
        path.pathName = name;
        path.nodes.AddRange(nodes);
    }

    /// <summary>
    /// The heart that breaks apart: a whole heart that is swapped for its pieces on a wrong guess.
    /// </summary>
    static Transform BreakerHeart()
    {
        Vector3 size = HeartManager.HEART_SIZE;
        Transform whole = StoreMesh(Prefab("WholeHeart"), size).transform;

        GameObject broken = Prefab("BrokenHeart");
        HeartBreakupOrder order = broken.AddComponent<HeartBreakupOrder>();
        // Four quarter-size pieces on a 2 by 2 grid: i % 2 picks the column and i / 2 the row. For
        // example, i = 0 sits at (-0.25 x, 0, -0.25 z) of the heart size and i = 3 at (+0.25 x, 0,
        // +0.25 z).
        for (int i = 0; i < 4; ++i)
        {
            GameObject piece = StoreMesh(SceneObject("Piece" + i, broken.transform), size * 0.5f);
            piece.transform.localPosition = new Vector3((i % 2 - 0.5f) * size.x * 0.5f, 0f, (i / 2 - 0.5f) * size.z * 0.5f);
            // Each piece gets its own Rigidbody, so the pieces can fall independently once the
            // heart breaks apart.
            piece.AddComponent<Rigidbody>();
        }
        // CalculateOrder runs only after the loop, when all four pieces are already children of
        // the broken heart.
        order.CalculateOrder(Vector3.back);

        GameObject breaker = Prefab("BreakerHeart");
        FallApartHeart fah = breaker.AddComponent<FallApartHeart>();
        // The breaker holds its own full-size heart, alongside the whole-heart and broken-heart
        // prefabs it switches between.
        fah.HeartTx = StoreMesh(SceneObject("Heart", breaker.transform), size).transform;
        fah.WholeHeartPrefab = whole;
        fah.BreakupHeartPrefab = broken.transform;
        return breaker.transform;
    }

    /// <summary>
    /// Confetti, shooting stars, butterflies and flares, set on the core's PlayAreaConstants and
    /// GameFlowManager.
    /// </summary>
    static void BuildStoreEffects()
    {
        GameObject confettiGo = SceneObject("Confetti");
        ConfettiController confetti = confettiGo.AddComponent<ConfettiController>();
        // Four confetti systems, matching the four kinds of confetti named in the CONFETTI power's
        // top level.
        confetti.ConfettiSystems = new ParticleSystem[4];
        for (int i = 0; i < confetti.ConfettiSystems.Length; ++i)
        {
            confetti.ConfettiSystems[i] = StoreParticles("Confetti" + i, confettiGo.transform);
        }

        GameObject starsGo = SceneObject("ShootingStars");
        ShootingStars stars = starsGo.AddComponent<ShootingStars>();
        // Four star systems, plus separate visible and invisible heart systems.
        stars.AllStars = new ParticleSystem[4];
        for (int i = 0; i < stars.AllStars.Length; ++i)
        {
            stars.AllStars[i] = StoreParticles("Stars" + i, starsGo.transform);
        }
        stars.Hearts = StoreParticles("Hearts", starsGo.transform);
        stars.InvisoHearts = StoreParticles("InvisoHearts", starsGo.transform);
        stars.CollisionPlane = SceneObject("CollisionPlane", starsGo.transform).transform;

        GameObject butterfliesGo = SceneObject("ButterflySpawner");
        ButterflySpawner butterflies = butterfliesGo.AddComponent<ButterflySpawner>();
        GameObject butterfly = Prefab("Butterfly");
        butterfly.AddComponent<Animation>();
        ButterflyPath path = butterfly.AddComponent<ButterflyPath>();
        path.Butterfly = StoreMesh(SceneObject("Wings", butterfly.transform), new Vector3(0.5f, 0f, 0.5f)).transform;
        path.Brend = path.Butterfly.GetComponent<Renderer>();
        butterflies.ButterflyPrefab = path;
        // Three butterfly species, each with blank textures, a half-unit size and a one-second
        // spawn interval.
        butterflies.Species = new ButterflySpecies[3];
        for (int i = 0; i < butterflies.Species.Length; ++i)
        {
            ButterflySpecies species = butterflies.Species[i] = new ButterflySpecies();
            species.DiffuseTex = new Texture2D(2, 2);
            species.NormalTex = new Texture2D(2, 2);
            species.Size = new Vector3(0.5f, 0.5f, 0.5f);
            species.SpawnInterval = 1f;
        }
        butterflies.MoveUnitsPerSecond = 2f;
        butterflies.SpawnInterval = 1f;
        butterflies.SpecialSpawnInterval = 0.5f;
        butterflies.LookTime = 0.2f;
        butterflies.KillTime = 1f;
        // Flight paths around the screen centre: into the centre, across, and top to bottom.
        StoreButterflyPath("center1", butterfliesGo.transform, new Vector3(-10f, 1f, -4f), new Vector3(-4f, 1f, -1f), new Vector3(0f, 1f, 0f));
        StoreButterflyPath("left1", butterfliesGo.transform, new Vector3(-10f, 1f, -2f), new Vector3(0f, 1f, 1f), new Vector3(10f, 1f, 2f));
        StoreButterflyPath("top1", butterfliesGo.transform, new Vector3(-2f, 1f, 7f), new Vector3(1f, 1f, 0f), new Vector3(2f, 1f, -7f));

        GameObject flaresGo = SceneObject("Flares");
        // Two orbiting flares. The coin flare is built separately below, with its own timing.
        FlareOrbit[] flares = new FlareOrbit[2];
        for (int i = 0; i < flares.Length; ++i)
        {
            GameObject flare = SceneObject("Flare" + i, flaresGo.transform);
            flares[i] = flare.AddComponent<FlareOrbit>();
            flares[i].Flare = flare.AddComponent<LensFlare>();
        }
        GameObject coinFlareGo = SceneObject("CoinFlare", flaresGo.transform);
        CoinFlare coinFlare = coinFlareGo.AddComponent<CoinFlare>();
        coinFlare.Flare = coinFlareGo.AddComponent<LensFlare>();
        coinFlare.OrbitRadius = 0.5f;
        coinFlare.NumOrbits = 2f;
        // The coin flare shows for 2 seconds, fading in and out over 0.25 seconds each.
        coinFlare.ShowTime = 2f;
        coinFlare.MaxBrightness = 1f;
        coinFlare.FlareInTime = 0.25f;
        coinFlare.FlareOutTime = 0.25f;

        // The effects are stored on the core's shared objects, not on the economy's managers.
        sArea.FlareSettings.Flares = flares;
        sArea.FlareSettings.Coin = coinFlare;
        sArea.StarsObject = stars;
        sArea.ButterflySpawnerObject = butterflies;
        sFlowManager.PuzzleSolvedConfetti = confetti;
    }
}
