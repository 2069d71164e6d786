using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton store controller. Most static accessors read through instance, so they throw
/// NullReferenceException if called before Awake has run.
/// </summary>
public class StoreManager : LazyLoadResource
{
    
    [System.Serializable]
    public class EquipmentProperties 
    {
        public float BoundaryHeightSh;    // Height of boundary enclosing the store items in shopping screen.
        public float IconZoomTime;
        public float SelectedIcon_ZoomHeight;
        public float ZoomScale = 1.25f;   // Scale of the selected icon while in zoom mode.
        
        public EquipmentInventory CluesInventory;      // The equipment list for clues.
        public EquipmentInventory PowersInventory;     // The equipment list for powers.
    }
    
    [System.Serializable]
    public class PresentationProperties 
    {
        public float BottomOffsetSh = 2;
        public float TopOffsetSh = 2;
        public float DescriptionLineHeight = 3.5f;
        public float DescriptionTextScale = 0.16f;                          // Character height as percent of widest screen element
        public float Description_RegionSpacingSh;                           // Spacing between coin counter and description text.
        public float IconLeftRightOffsetSh = 1f;                            // Distance of side icon presentation to boundary.
        public float Bank_RegionSpacingSh;                                  // Spacing between bank power icon and coin count.
        public float Equipment_RegionSpacingSh;                             // Spacing between icon box and description/bank region.
        public float CostStarHeightStep = 0.01f;                            // Amound each star is raised from the next in purchase star upgrade region.
        public float CostStarSpacingCoeff = 0.25f;                          // Fraction of next star cost that the stars cost together.
        public float CostTilt = 0;                                          // Rotation of the star group.
        public float CostStarScale;                                         // Scale of the star worbblies in the wobbly star display.
        public float UpgradeStarScale = 0.4f;                               // Scale of a regular star relative to a wobbly star on the equipment icon.
        
        //-----------------------------------------------------------------------------------------
        // Number of whole description lines.
        //-----------------------------------------------------------------------------------------
        public int
        MaxDescriptionLines {
            // Truncates toward zero: the default DescriptionLineHeight of 3.5 gives 3 whole lines.
            get { return (int)DescriptionLineHeight; }
        }
        
        public Vector3 [][] UpgradeStarOffsets = new Vector3[][] {          // Positions of up to three regular stars in upside-down steps.
            new Vector3[] {                                                 // Steps that appear for small numbers of stars can be specified here.
                new Vector3(-0.88f, 0f, 0.8f) *   1.11111f
            },
            new Vector3[] {                                                 // Not all values are specified but may be added for custom star layouts. :]  
                new Vector3(-0.88f, 0f, 0.72f) *   1.11111f,
                new Vector3(-0.754f, 0.05f, 0.864f) *   1.11111f
            },
            new Vector3[] {                                 
                new Vector3(-0.92f, 0f, 0.624f) *   1.11111f,
                new Vector3(-0.832f, 0.05f, 0.792f) *   1.11111f,
                new Vector3(-0.654f, 0.1f, 0.864f) *   1.11111f
            }
        };  
        
        //-----------------------------------------------------------------------------------------
        // Calculate an array of regular-star offsets for when the maximum number of stars is unspecified.
        //-----------------------------------------------------------------------------------------
        public Vector3 [] 
        GetStarOffsets(int nStars) 
        {
            if (nStars <= 3) {
                // Valid only for 1 to 3 stars: nStars of 0 or less indexes UpgradeStarOffsets at
                // -1 and throws IndexOutOfRangeException.
                return UpgradeStarOffsets[nStars - 1];
            }
            
            Vector3 [] offsets = new Vector3[nStars];
                
            // For more than three stars the row widens by a halving step per extra star, so it
            // approaches but never reaches -0.845. Example: 5 stars gives -0.725 - 0.06 - 0.03 =
            // -0.815, so the stars span x from -0.815 to 0.815 before the 1.11111 scale.
            int extraStars = nStars - 3;
            float xOffset = -0.725f;
            float step = 0.06f;
            for (int ii = 0; ii < extraStars; ++ii) {
                xOffset -= step;
                step *= 0.5f;
            }
                                    
            
            float zOffset = 0.9f;
            float yOffset = 0.2f;                                               // starts just enough to not flicker within the wobbly star sorting.
            
            for (int ii = 0; ii < nStars; ++ii) {
                // nStars is at least 4 here, so the divisor nStars - 1 is never zero and coeff
                // runs from 0 for the first star to 1 for the last.
                float coeff = ii / (nStars - 1f);
                float xx = Mathf.Lerp(xOffset, -xOffset, coeff);
                // The 1.11111 factor matches the hand-written layouts above, so computed and
                // preset offsets share one scale.
                offsets[ii] = new Vector3(xx, yOffset, zOffset) * 1.11111f; 
                // Each star sits 0.001 higher than the one before so overlapping stars keep a
                // stable draw order.
                yOffset += 0.001f;
            }
            
            return offsets;
        }
        
        public float StarSize = 0.9f;
        public float StarSpacing = 0.2f;
        public float ShowPurchaseTime = 1;                                      // Hang time for "Bought!" before transitioning back to "Items available" screen.
        
        /// <summary>
        /// Indexed by star count minus one. The rows for four and five stars are all zero, so those
        /// stars get no rotation from this table.
        /// </summary>
        public float[][] UpgradeStarRotations = new float[][] {                 // Rotation for each degree, one region for each number of stars [maybe unnecessary]
            new float[] { -15 },
            new float[] { -30, 0 },
            new float[] { -30, -15, 0 },
            new float[4],
            new float[5],
        };  

        public float DescriptionHeartScale = 0.75f;         // Size of the heart drawing as part of the store item description.
        public float DescriptionCluePowerScale = 0.65f;     // Size of the clue power drawing as part of the store item description.
        public float DescriptionElementSpacingSh = 1.5f;    // Size of each element of the store display (color-coded at left).
        public float UpgradeDescriptionHeight = 0.3f;       // Fraction of description region to store the description for the next upgrade.
        public float PurchaseIconHeartScale = 0.15f;        // Fraction of screen width units for each purchase icon heart scale.
        
        public Color LostHeartColor = new Color(0.5f, 0.25f, 0.25f, 0.5f);  // Color of the big heart you lose if you buy a coin buyback. Transparency.
        
        public bool ShowUnimplemented = true;
        public StoreItemDescription UseDescription;         // How to show description for "use" power string case. 
        public StoreItemDescription UpgradeDescription;     // How to show descriptions for upgrades.
        public float DescriptionTransitTime;                // How long to wait for a "next list" operation to clear old descriptions.
        public float SecondDescriptionDelay;                // How long to hold the first description strings before showing the second description.
        
        public float FridgeTransitInTime;                   // How long before fridge transit in animation hits.
        public float FridgeTransitOutTime;                  // How long before fridge transit out animation hits.
        public float FridgeAverageSinkVelocity;             // Average speed that the screen is swept.
        
        public float ShopImageFirstHangAroundTime = 1;      // The shop image hangs around after dismissal by the fridge for a bit for an availability buffer.
        public float ShopImageNextHangAroundTime = 0.2f;    // The shop image hangs around after dismissal by the fridge for a short while.
    }
    
    [System.Serializable]
    public class StorePrefabs 
    {
        public ColoredBox EquipBox;
        public ColoredBox PurchaseBox;
        
        public EquipmentIcon EquipIcon;
        
        public PurchaseIcon PIcon;
        public PurchaseIcon HeartIcon;
        public UpgradeStar Star;
        public UpgradeStar UnimplementedStar;
        
        public Transform CostBackground;
        public Transform UpgradeHeart;
        public Transform ShoppingCart;
        public Transform UpArrow;
        
        public Texture2D EmptyTexture;
        
        public Texture2D StarTexture;
        public Texture2D StarEmptyTexture;
        public Texture2D UnimplementedTexture;
        public Texture2D UpArrowTexture;
        public Texture2D UnimplementedArrowTexture;
        
        public Texture2D ShopImage;
        public Texture2D NoHeartsImage;
        public Texture2D HasHeartsImage;
        public Texture2D CluePowerInvestigateImage;
        public Texture2D BuyCoinsImage;
        public Texture2D MainMenuImage;
        
        public Texture2D MuteSfx;
        public Texture2D UnmuteSfx;
        public Texture2D MuteMusic;
        public Texture2D UnmuteMusic;
    }
    
    [System.Serializable]
    public class DragAttributes
    {
        public EquipDragCollider DragCollider;
        public EquipDragDisplay DragDisplay;

        public float DisplayAlpha;
        public float DisplayHeight;
        public float ObjectScale = 1.25f;
        
        public Color EquipActivationColor;
        public float DisplayAboveFingerSh;
    }
    
    public static StoreManager instance;
    
    public FreezerStoreRepository FreezerRepository;
    
    public EquipmentProperties EquipProperties;
    protected bool mPriorStorePresentation;
    
    public StorePresentation CluePresentation;
    public StorePresentation PowerPresentation;
    public StorePresentation BankPresentation;
    public ShopImagePresentation ShopPresentation;
    public NoHeartsPresentation NoHeartPresentation;
    public CluePowerPresentation CluePwrPresentation;
    public BuyCoinsPresentation _BuyCoinsPresentation;
    public int MAX_UPGRADE_LEVEL;
    public PresentationProperties PresentationProps;
    
    public StorePrefabs Store_Prefabs; 

    public SinkAnimationParams FreezerSinkParams;
    public SinkAnimationParams FridgeSinkParams;
    
    public StoreScreen mScreen;
    public StoreFront mFront;
    
    private bool mViewing;
    protected float mSessionTime;
    
    public DragAttributes DragAttribs;

    public static FreezerStoreRepository
    Freezer {
        get { return instance.FreezerRepository; }
    }

    public static EquipmentProperties
    Equipage {
        get { return instance.EquipProperties; }
    }
    
    public static bool
    WasPriorStore {
        get { return instance.mPriorStorePresentation; }
        set { instance.mPriorStorePresentation = value; }
    }
    
    //---------------------------------------------------------------------------------------------
    // Return the relevant inventory for a store front.
    //---------------------------------------------------------------------------------------------
    public static EquipmentInventory
    GetInventory(StoreFront front)
    {
        switch (front) {
        case StoreFront.CLUES:  return Equipage.CluesInventory;
        case StoreFront.POWERS: return Equipage.PowersInventory;
        }
        
        return null;
    }
    
    //---------------------------------------------------------------------------------------------
    // Return the presentation window clone from the index of the display at the fridge.
    //---------------------------------------------------------------------------------------------
    public static StorePresentation
    GetPresentation(StoreFront front)
    {
        switch (front) {
        case StoreFront.CLUES:  return CluePreso;
        case StoreFront.POWERS: return PowerPreso;
        case StoreFront.BANK:   return BankPreso;
        }
        
        return null;
    }

    //-----------------------------------------------------------------------------------------
    public static StorePresentation
    CluePreso {
        get { return instance.CluePresentation; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static StorePresentation
    PowerPreso {
        get { return instance.PowerPresentation; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static StorePresentation
    BankPreso {
        get { return instance.BankPresentation; }
    }

    //-----------------------------------------------------------------------------------------
    public static ShopImagePresentation
    ShopPreso {
        get { return instance.ShopPresentation; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static NoHeartsPresentation
    NoHeartPreso {
        get { return instance.NoHeartPresentation; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static CluePowerPresentation
    CluePowerPreso {
        get { return instance.CluePwrPresentation; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static BuyCoinsPresentation
    BuyCoinsPreso {
        get { return instance._BuyCoinsPresentation; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static PresentationProperties
    Preso {
        get { return instance.PresentationProps; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static StorePrefabs
    Prefabs {
        get { return instance.Store_Prefabs; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static SinkAnimationParams
    FreezerSink {
        get { return instance.FreezerSinkParams; }
    }
    
    //-----------------------------------------------------------------------------------------
    public static SinkAnimationParams
    FridgeSink {
        get { return instance.FridgeSinkParams; }
    }
    
    //-----------------------------------------------------------------------------------------
    // Indicates the time that the store displays have been up.
    //-----------------------------------------------------------------------------------------
    public float
    SessionTime { get { return mSessionTime; } }
    
    //-----------------------------------------------------------------------------------------
    // Public access to drag attributes.
    //-----------------------------------------------------------------------------------------
    public static DragAttributes
    Drag { get { return instance.DragAttribs; } }
    
    //--------------------------------------------------------------
    // Setting this either immediately transitions or will transition the store presentation.
    protected EquipmentType
    mSelected;
    
    //--------------------------------------------------------------
    // Property for access to the store screen. Do not use, is a wrapper.
    //--------------------------------------------------------------
    public static StoreScreen
    Screen
    {
        get { return instance.ViewScreen; }
        // Queues the list change on the freezer input, but sets up the fridge presentation right
        // away. The screen value itself is applied later, when the queued operation runs
        // ChangeView.
        set { 
            FreezerInputHandler.QueueSpecialOperation(
                new ChangeScreenListOperation(value)
            );
            instance.SetupStorePresentation(value);
        }
    }
    
    //--------------------------------------------------------------
    // Determines whether the store presentation is selected.
    //--------------------------------------------------------------
    public static bool
    IsItemSelected
    {
        get { return SelectedItem != null; }
    }
    
    //--------------------------------------------------------------
    // Indicates the item selected for display.
    //--------------------------------------------------------------
    public static EquipmentType
    SelectedItem
    {
        get { return instance.mSelected; }
        set { 
            // Setting the same item again is a no-op, so the store screen is not reset needlessly.
            if (value == instance.mSelected) {
                return;
            }
            instance.UpdateSelection(value);
        }
    }
    
    // ------------------------------------------------------------
    // Indicates the item selected, if not, the item if the meat is under the finger.
    // ------------------------------------------------------------
    public static EquipmentType
    ConservativeSelectedItem
    {
        get {
            if (instance.mSelected != null) {
                return instance.mSelected;
            }
            
            // With nothing selected, only the power front is checked for an icon under the finger.
            // Clue and bank icons are never returned here.
            if (instance.PowerPresentation.isActivePreso) {
                foreach (PurchaseIcon icon in instance.PowerPresentation.Purchases) {
                    if (icon.IsTapped()) {
                        Debug.Log(icon.EquipType);
                        return icon.EquipType;
                    }
                }
            }
            
            return null;
        }
    }
    
    //--------------------------------------------------------------
    public void
    UpdateSelection(EquipmentType selection)
    {
        if (selection == null) {
            mSelected = null;
            ClearSubscreen();
        } else {
            mSelected = selection;
            // An owned item of a front with an inventory offers Equip or Unequip (with Upgrade
            // while it has one); any other item with an upgrade goes to PURCHASE, otherwise to
            // BACK_ALONE.
            if (selection.IsPurchased && GetInventory(selection.Front) != null) {
                if (selection.HasUpgrade) {
                    Screen = selection.Equipped ? StoreScreen.UPGRADE_UNEQUIP : StoreScreen.UPGRADE_EQUIP;
                } else {
                    Screen = selection.Equipped ? StoreScreen.UNEQUIP : StoreScreen.EQUIP;
                }
            } else {
                if (selection.HasUpgrade) {
                    Screen = StoreScreen.PURCHASE;
                } else {
                    Screen = StoreScreen.BACK_ALONE;
                }
            }
        }
    }
    
    //--------------------------------------------------------------
    // Indicates whether the store is presenting a subscreen besides the big list.
    //--------------------------------------------------------------
    public bool
    ShowingSubscreen
    {
        // Any screen that is not a front list, the shop image or NONE counts as a subscreen, so
        // new StoreScreen values become subscreens by default.
        get { return 
                mScreen != StoreScreen.CLUES 
            &&  mScreen != StoreScreen.POWERS
            &&  mScreen != StoreScreen.BANK
            &&  mScreen != StoreScreen.SHOP_IMAGE
            &&  mScreen != StoreScreen.NONE;
        }
    }
    
    public static StoreScreen
    ClearSubscreen()
    {
        // Returns the front's list screen after switching back. When no subscreen is shown, or the
        // front is NONE, nothing changes and the current or NONE screen is returned.
        if (instance.ShowingSubscreen) {
            StoreScreen result = StoreScreen.NONE;
            switch (instance.mFront) {
            case StoreFront.CLUES:
                result = StoreScreen.CLUES;
                Screen = result;
                break;
            case StoreFront.POWERS:
                result = StoreScreen.POWERS;
                Screen = result;
                break;
            case StoreFront.BANK:
                result = StoreScreen.BANK;
                Screen = result;
                break;
            }
            return result;
        } else {
            return instance.mScreen;
        }
    }

    //---------------------------------------------------------------------------------------------
    // Public access to currently accessed store front. 
    //---------------------------------------------------------------------------------------------
    public static StoreFront
    Front {
        get { return instance.mFront; }
    }
    
    //---------------------------------------------------------------------------------------------
    // Clear the subscreen if it is active, otherwise switch to next front display.
    //---------------------------------------------------------------------------------------------
    public static StoreFront 
    NextFront()
    {
        // The fronts come in StoreFront order, BANK wrapping to CLUES; StoreScreen begins with
        // the same three.
        if (!isViewing || Front == StoreFront.NONE) {
            return StoreFront.NONE;
        }
        if (instance.ShowingSubscreen) {
            new MessageFridgeTapClear();
            ClearSubscreen();
            return Front;
        } else {
            StoreFront next = (StoreFront)(((int)Front + 1) % 3);
            Screen = (StoreScreen)next;
            return next;
        }
    }
    
    //---------------------------------------------------------------------------------------------
    // Clear the subscreen if it is active, otherwise switch to previous front display.
    //---------------------------------------------------------------------------------------------
    public static StoreFront 
    PrevFront()
    {
        // As NextFront, the other way: CLUES wraps to BANK.
        if (!isViewing || Front == StoreFront.NONE) {
            return StoreFront.NONE;
        }
        if (instance.ShowingSubscreen) {
            new MessageFridgeTapClear();
            ClearSubscreen();
            return Front;
        } else {
            StoreFront prev = (StoreFront)(((int)Front + 2) % 3);
            Screen = (StoreScreen)prev;
            return prev;
        }
    }
    
    public static string
    FrontName(StoreFront front)
    {
        switch (front) {
        case StoreFront.CLUES:  return "Clues";
        case StoreFront.POWERS:  return "Store";
        case StoreFront.BANK: return "Bank";
        }
        return string.Empty;
    }
    
    //---------------------------------------------------------------------------------------------
    // Public access to the currently available item count.
    //---------------------------------------------------------------------------------------------
    public static int
    AffordableItems
    {
        // Only the power front is counted. Clues and bank always add 0, so this equals the
        // affordable power count.
        get { return
                instance.DoAffordableItemCount(StoreFront.CLUES) +
                instance.DoAffordableItemCount(StoreFront.POWERS) +
                instance.DoAffordableItemCount(StoreFront.BANK);
        }
    }
    
    //---------------------------------------------------------------------------------------------
    // Public static access to particular counting.
    //---------------------------------------------------------------------------------------------
    public static int
    CountAffordableItems(StoreFront front) 
    { 
        switch (front) {
        case StoreFront.POWERS: return instance.DoAffordableItemCount(front);
        }
        return 0;
    }
    
    //---------------------------------------------------------------------------------------------
    // Actual item counting, remains so for testing.
    //---------------------------------------------------------------------------------------------
    public int
    DoAffordableItemCount(StoreFront front)
    {
        // Counts items that still have an upgrade whose cost fits the current balance. An equal
        // cost counts as affordable.
        if (front != StoreFront.POWERS) {
            return 0;
        }
        int balance = BankManager.MoneyBalance;
        EquipmentType [] equipment = PowerManager.Equipment;
        int count = 0;
        foreach (EquipmentType tp in equipment) {
            if (tp.HasUpgrade && tp.PurchaseCost <= balance) {
                ++count;
            }
        }
        return count;
    }
    
    //---------------------------------------------------------------------------------------------
    // Works like count, but instead returns list of affordable equipment items.
    //---------------------------------------------------------------------------------------------
    public EquipmentType[]
    GetAffordableItems(StoreFront front)
    {
        // The array is sized from a first counting pass, then filled by a second pass with the
        // same filter. The balance and equipment must not change between the two passes, or idx
        // can overrun the array.
        int count = DoAffordableItemCount(front);
        
        // Returns an empty array, never null, so callers can loop without a null check.
        if (count == 0) {
            return new EquipmentType[0];
        }
        
        EquipmentType [] result = new EquipmentType[count];
        int balance = BankManager.MoneyBalance;
        EquipmentType [] equipment = PowerManager.Equipment;
        int idx = 0;
        foreach (EquipmentType tp in equipment) {
            if (tp.HasUpgrade && tp.PurchaseCost <= balance) {
                result[idx] = tp;
                ++idx;
            }
        }
        
        return result;
    }
    
    //--------------------------------------------------------------
    // Set the subscreen immediately. Must only be used on load or the like, never 
    // during a transition.
    public static void SetScreenImmediate(StoreScreen ss) 
    { 
        instance.ViewScreen = ss; 
    }
    
    // --------------------------------------------------------------
    // Indicates the subscreen available. 
    // --------------------------------------------------------------
    public StoreScreen
    ViewScreen
    {
        get { return mScreen; }
        set { 
            // A store-view-change message is created only when leaving NONE (opening) or entering
            // NONE (closing, with the session time). Moves between two non-NONE screens send
            // nothing.
            if (mScreen != value) {
                if (mScreen == StoreScreen.NONE) {
                    MessageStoreViewChange msc = new MessageStoreViewChange(true);
                } else if (value == StoreScreen.NONE) {
                    MessageStoreViewChange msc = new MessageStoreViewChange(false, mSessionTime);
                }
                
                mScreen = value;
                // Keeps mFront in step with mScreen. Subscreens and the shop image leave the front
                // unchanged.
                UpdateStoreScreen();
            }
        }
    }
    
    protected SinkDir mViewingSink = SinkDir.SINK_RANDOM;      // Ignored direction.
    public static SinkDir viewSink {
        get { return instance.mViewingSink; }
        set { instance.mViewingSink = value; }
    }
    
    public static bool isViewing {
        get { return instance.Viewing; }
        set {
            // Call the special setter which will wait for the game if it hasn't
            // initialized at this point.
            if (value && !instance.Viewing) {
                instance.DoWaitForResources();
            } else {
                instance.Viewing = value;
            }
        }
    }
    
    
    public bool 
    Viewing
    {
        get { return mViewing; }
        set {
            if (mViewing != value) {
                // mPriorStorePresentation ends up true when the store is closing and false when it
                // opens.
                mPriorStorePresentation = !value;
                PrepareViewingChange(value);
                mViewing = value;
            }
        }
    }
    
    // ------------------------------------------------------------
    // Call this to set store to view during a caller that is waiting during
    // the load phase.
    // ------------------------------------------------------------
    public void
    DoWaitForResources()
    {
        StartCoroutine(WaitForStoreResourcesToView());
    }
    //-------------------------------------------------------------
    IEnumerator
    WaitForStoreResourcesToView()
    {
        // Polls once per frame until LazyLoadManager reports LateComplete, then opens the store.
        while (!LazyLoadManager.instance.LateComplete) {
            yield return new WaitForEndOfFrame();
        }
        Viewing = true;
    }
    
    //--------------------------------------------------------------
    //--------------------------------------------------------------
    void
    Awake() 
    {
        // Keeps the first StoreManager that loads. Any later duplicate destroys its own GameObject
        // so the static instance always points at one object.
        if (instance != null) { 
            Destroy(gameObject);
            return;
        }
        instance = this;
        mScreen = StoreScreen.NONE;
        mFront = StoreFront.NONE;
        
        // The store state and its presentations persist across scene loads.
        DontDestroyOnLoad(this);
    }
    
    //--------------------------------------------------------------
    void
    Start() 
    {
        Messenger.Register(typeof(MessageFreezerSwiped), gameObject);
    }

    
    //--------------------------------------------------------------
    void
    Update()
    {
        if (isViewing) {
            mSessionTime += Time.deltaTime;
        }
    }
    
    FreezerListAvailability PreViewAvailability = new FreezerListAvailability();
    public string PreViewListName;
    public RootHintPresentation PreViewPreso;
    protected bool mBounceFreezerEnabled;
    
    //--------------------------------------------------------------
    public void
    InitializeInventories()
    {
        mBounceFreezerEnabled = MagnetMaker.Bounce.DoBounce;
    }
    
    //--------------------------------------------------------------
    protected override IEnumerator
    InternalLoad()
    {
        ShopPresentation = ShopImagePresentation.CreateInstance();
        ShopPresentation.gameObject.SetActive(false);
        ShopPresentation.transform.parent = transform;
        
        // Unless hearts are urgent, each presentation is created on its own frame to spread the
        // load. When urgent, all are built in a single frame.
        if (!HeartManager.instance.Urgent) {
            yield return new WaitForEndOfFrame();
        }
        
        NoHeartPresentation = NoHeartsPresentation.CreateInstance();
        NoHeartPresentation.gameObject.SetActive(false);
        NoHeartPresentation.SetToActiveHint = false;
        NoHeartPresentation.transform.parent = transform;
        
        if (!HeartManager.instance.Urgent) {
            yield return new WaitForEndOfFrame();
        }
        
        CluePwrPresentation = CluePowerPresentation.CreateInstance();
        CluePwrPresentation.gameObject.SetActive(false);
        CluePwrPresentation.SetToActiveHint = false;
        CluePwrPresentation.transform.parent = transform;
        
        if (!HeartManager.instance.Urgent) {
            yield return new WaitForEndOfFrame();
        }
        
        _BuyCoinsPresentation = BuyCoinsPresentation.CreateInstance();
        _BuyCoinsPresentation.gameObject.SetActive(false);
        _BuyCoinsPresentation.SetToActiveHint = false;
        _BuyCoinsPresentation.transform.parent = transform;
        
        if (!HeartManager.instance.Urgent) {
            yield return new WaitForEndOfFrame();
        }
        
        // The freezer lists are looked up by their NAME constants in the "GameplayOrders" order.
        // Each list must carry a FridgeFreezerDisplayConnection, or GetComponent returns null and
        // the next line throws.
        FreezerOrder heartOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        FreezerScrollableList heartList = heartOrder.GetList(FreezerHeartInterruptList.NAME);
        FreezerScrollableList cpList = heartOrder.GetList(FreezerCluePowerList.NAME);
        FreezerScrollableList bcList = heartOrder.GetList(FreezerBuyCoinsList.NAME);
        
        // Connect presos.
        FridgeFreezerDisplayConnection heartDc = heartList.GetComponent<FridgeFreezerDisplayConnection>();
        // Links both ways, so the freezer list and its fridge presentation can each reach the
        // other.
        heartDc.Fridge = NoHeartPresentation;
        NoHeartPresentation.DisplayConnect = heartDc;
        
        FridgeFreezerDisplayConnection clueDc = cpList.GetComponent<FridgeFreezerDisplayConnection>();
        clueDc.Fridge = CluePwrPresentation;
        CluePwrPresentation.DisplayConnect = clueDc;
        
        FridgeFreezerDisplayConnection coinDc = bcList.GetComponent<FridgeFreezerDisplayConnection>();
        coinDc.Fridge = _BuyCoinsPresentation;
        _BuyCoinsPresentation.DisplayConnect = coinDc;
    }
    
    //--------------------------------------------------------------
    // Create persistent store presentations in all orders of freezer list. These could
    // potentially end up in multiple lists at the same time, and would confuse the user.
    // For this reason, non-active orders are repooled. These are not meant to be repooled.
    //--------------------------------------------------------------
    public void
    CreateShopPresentations()
    {
        ShopPresentation = ShopImagePresentation.CreateInstance();
        ShopPresentation.gameObject.SetActive(false);
        ShopPresentation.transform.parent = transform;
        
        NoHeartPresentation = NoHeartsPresentation.CreateInstance();
        NoHeartPresentation.gameObject.SetActive(false);
        NoHeartPresentation.SetToActiveHint = false;
        NoHeartPresentation.transform.parent = transform;
        
        CluePwrPresentation = CluePowerPresentation.CreateInstance();
        CluePwrPresentation.gameObject.SetActive(false);
        CluePwrPresentation.SetToActiveHint = false;
        CluePwrPresentation.transform.parent = transform;
       
        _BuyCoinsPresentation = BuyCoinsPresentation.CreateInstance();
        _BuyCoinsPresentation.gameObject.SetActive(false);
        _BuyCoinsPresentation.SetToActiveHint = false;
        _BuyCoinsPresentation.transform.parent = transform;
        
        FreezerOrder heartOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        FreezerScrollableList heartList = heartOrder.GetList(FreezerHeartInterruptList.NAME);
        FreezerScrollableList cpList = heartOrder.GetList(FreezerCluePowerList.NAME);
        FreezerScrollableList bcList = heartOrder.GetList(FreezerBuyCoinsList.NAME);
        
        // Connect presos.
        FridgeFreezerDisplayConnection heartDc = heartList.GetComponent<FridgeFreezerDisplayConnection>();
        heartDc.Fridge = NoHeartPresentation;
        NoHeartPresentation.DisplayConnect = heartDc;
        
        FridgeFreezerDisplayConnection clueDc = cpList.GetComponent<FridgeFreezerDisplayConnection>();
        clueDc.Fridge = CluePwrPresentation;
        CluePwrPresentation.DisplayConnect = clueDc;
        
        FridgeFreezerDisplayConnection coinDc = bcList.GetComponent<FridgeFreezerDisplayConnection>();
        coinDc.Fridge = _BuyCoinsPresentation;
        _BuyCoinsPresentation.DisplayConnect = coinDc;
    }
    
    //---------------------------------------------------------------------------------------------
    // Creates the item description resources for the use and upgrade descriptions, spreading
    // the work over two frames unless urgent.
    //---------------------------------------------------------------------------------------------
    public IEnumerator 
    CreateItemDescriptions(bool urgent)
    {
        float l = StorePresentation.Left;
        float r = StorePresentation.Right;
        float w = r - l;
        
        // Both descriptions are laid out at 90% of the store width. Example: with Left -10 and
        // Right 10, the width passed in is 18.
        PresentationProps.UseDescription.CreateResources(MAX_UPGRADE_LEVEL, w * 0.9f); 
        
        if (!urgent) {
            yield return new WaitForEndOfFrame();
        }
        
        PresentationProps.UpgradeDescription.CreateResources(MAX_UPGRADE_LEVEL, w * 0.9f);
    }
    
    //---------------------------------------------------------------------------------------------
    // Return all equipment from the front from the front.
    //---------------------------------------------------------------------------------------------
    public static EquipmentType [] 
    GetEquipment(StoreFront front)
    {
        switch (front) {
        case StoreFront.CLUES:  return HintFactory.Equipment;
        case StoreFront.POWERS: return PowerManager.Equipment;
        case StoreFront.BANK:   return BankManager.Equipment;
        }
        
        return null;
    }
    
    //---------------------------------------------------------------------------------------------
    // Return manageable (possibly purchasable) equipment from the front from the front.
    //---------------------------------------------------------------------------------------------
    public static EquipmentType [] 
    StoreEquipment(StoreFront front)
    {
        switch (front) {
        case StoreFront.CLUES:  return HintFactory.StoreEquipment;
        case StoreFront.POWERS: return PowerManager.StoreEquipment;
        case StoreFront.BANK:   return BankManager.StoreEquipment;
        }
        
        return null;
    }
    
    
    //---------------------------------------------------------------------------------------------
    // Build the player data we'll be saving here.
    //---------------------------------------------------------------------------------------------
    public void
    CollectPlayerData(PlayerData data)
    {
        PlayerData.PlayerProgress prog = data.PProgress;
        
        PowerEquipmentType [] pwrs = PowerManager.Equipment;
        // Assumes exactly one CHOMP entry. With none, the last write overruns the array. With more
        // than one, trailing slots stay null.
        int nUpgrades = pwrs.Length - 1;           // Chomp power always at 0.
        
        prog.Upgrades = new PlayerData.StoreUpgrade[nUpgrades];
        
        int dest = 0;
        for (int src = 0; src < pwrs.Length; ++src) {
            // CHOMP is left out of the save because its upgrade level is not stored.
            if (pwrs[src].Power == PowerType.NONE) {
                continue;       // Chomp power always at 0.
            }
            
            PlayerData.StoreUpgrade save = new PlayerData.StoreUpgrade();
            save.Power = pwrs[src].Power;
            save.UpgradeLevel = pwrs[src].UpgradeLevel;
            prog.Upgrades[dest] = save;
            ++dest;
        }
    }
    
    //----------------------------------------------------------------------------------------------
    // Load the player data we've saved here.
    //----------------------------------------------------------------------------------------------
    public void
    ApplyPlayerData(PlayerData data)
    {
        // Load the store upgrade elements.
        PlayerData.PlayerProgress prog = data.PProgress;
        // Older saves may have no upgrade list; in that case the current levels are kept.
        if (prog.Upgrades == null) {
            return;
        }

        for (int ii = 0; ii < prog.Upgrades.Length; ++ii) {
            // Each saved power is looked up by enum value, so the saved order need not match
            // PowerManager's order.
            PowerEquipmentType eq = PowerManager.GetEquipment(prog.Upgrades[ii].Power);
            eq.UpgradeLevel = prog.Upgrades[ii].UpgradeLevel;
        }
    }
    
    //----------------------------------------------------------------------------------------------
    // Given a screen, find the front that is associated with it.
    //----------------------------------------------------------------------------------------------
    public static StoreFront
    AssociatedFront(StoreScreen screen)
    {
        
        // Only the three list screens map to a front. Subscreens and the shop image give NONE.
        if (screen == StoreScreen.CLUES)       { return StoreFront.CLUES; }
        else if (screen == StoreScreen.POWERS) { return StoreFront.POWERS; }
        else if (screen == StoreScreen.BANK)   { return StoreFront.BANK; }
        
        return StoreFront.NONE;
    }
    
    //-----------------------------------------------------------------------------------------
    // Update the front based on the screen.
    //-----------------------------------------------------------------------------------------
    public void
    UpdateStoreScreen()
    {
        if (mScreen == StoreScreen.CLUES)       { mFront = StoreFront.CLUES; }
        else if (mScreen == StoreScreen.POWERS) { mFront = StoreFront.POWERS; }
        else if (mScreen == StoreScreen.BANK)   { mFront = StoreFront.BANK; }
        else if (mScreen == StoreScreen.NONE)   { mFront = StoreFront.NONE; }
    }
    
    //-----------------------------------------------------------------------------------------
    // Prepare the store's behavior for upcoming transisiton.
    //-----------------------------------------------------------------------------------------
    protected void
    PrepareViewingChange(bool newViewValue)
    {
        FreezerOrder gameplayOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        FreezerOrder prevOrder = FreezerInputHandler.CurOrder;
        // Selection is always dropped on both opening and closing, so no stale subscreen survives
        // a transition.
        mSelected = null;
        
        // If another order is current, GameplayOrders is forced in. The shop image is shown, and
        // the repository's next list becomes the only available one.
        if (prevOrder == null || prevOrder.name != "GameplayOrders") {
            FreezerInputHandler.CurOrderName = "GameplayOrders";        // Force this order in.
            ViewScreen = StoreScreen.SHOP_IMAGE;
            FreezerScrollableList list = FreezerRepository.NextList;
            gameplayOrder.MakeOnlyAvailable(list);
            FreezerRepository.RotateActiveList();
        }
        
        if (newViewValue) {
            mSessionTime = 0;
            // Whatever list is available in the adjoining screen, the list which will be
            // accessed when the player closes the store, we want this to be what's available
            // when we end the store session.
            gameplayOrder.GatherAvailability(PreViewAvailability);
            PreViewListName = gameplayOrder.curListName;
            PreViewPreso = FridgeHintInput.HintListener.ActiveHint;
            Screen = StoreScreen.SHOP_IMAGE;
            FridgeHintInput.instance.FillScreen();
            MagnetMaker.FridgePhrase.PhraseInput.Shrink();
            // The bounce setting is stored on open and written back on close.
            mBounceFreezerEnabled = MagnetMaker.Bounce.DoBounce;
        } else {
            gameplayOrder.ApplyAvailability(PreViewAvailability);
            Screen = StoreScreen.NONE;
            FridgeHintInput.instance.RestoreToHintBounds();
            MagnetMaker.FridgePhrase.PhraseInput.RestoreToPhraseBounds();
            MagnetMaker.Bounce.DoBounce = mBounceFreezerEnabled;
            MagnetMaker.FridgePhrase.PhraseInput.Layout.TransitionIn(SinkAnimation.MovementMode.PLANAR);
            // Returns to the list that was current before the store opened, if one was recorded.
            if (PreViewListName != null) {
                FreezerInputHandler.OrderTo(PreViewListName);
            }
        }
    }
    
    //-----------------------------------------------------------------------------------------
    protected void
    SetupStorePresentation(StoreScreen screen)
    {
        if (screen == StoreScreen.SHOP_IMAGE) {
            RootHintPresentation rp = null;
            // The outer check already requires SHOP_IMAGE, so rp is always ShopPresentation here.
            if (screen == StoreScreen.SHOP_IMAGE) { rp = ShopPresentation; }
            else { rp = CluePowerPreso; }
            FridgeHintInput.HintListener.RequestOverride(rp, mViewingSink);
            // The sink direction is used for a single request, then reset to random.
            mViewingSink = SinkDir.SINK_RANDOM;         // Reinitialize to a valid value. (Careless.)
            return;
        }
        
        StoreFront associated = AssociatedFront(screen);
        if (associated != StoreFront.NONE) {
            // Get the presentation associated with that front.
            StorePresentation pres = null;
            switch (associated) {
            case StoreFront.CLUES:  pres = CluePresentation; break;
            case StoreFront.POWERS: pres = PowerPresentation; break;
            case StoreFront.BANK:   pres = BankPresentation; break;
            }

            if (pres == null) {
                Debug.LogError("Unknown front " + associated);
                return;
            }
            
            // If the presentation at that front is already on, don't bother
            // requesting the presentation.
            if (FridgeHintInput.HintListener.OverridePresentation != pres) {
                FridgeHintInput.HintListener.RequestOverride(pres);
            }
        }
        
        if (screen == StoreScreen.NONE) {
            FridgeHintListener hintListener = FridgeHintInput.HintListener;
            // Cancel the override.
            if (hintListener.OverridePresentation != null) {
                System.Type presType = hintListener.OverridePresentation.GetType();
                // Only store-owned override types are cleared. Any other override, such as a
                // gameplay hint, is left in place. BuyCoinsPresentation is not in this list.
                if (presType == typeof(StorePresentation)
                ||  presType == typeof(ShopImagePresentation)
                ||  presType == typeof(NoHeartsPresentation)
                ||  presType == typeof(CluePowerPresentation)
                ) {
                    // mScreen is set directly, not through ViewScreen. The close message is built
                    // here, and UpdateStoreScreen is not run.
                    mScreen = StoreScreen.NONE;     
                    MessageStoreViewChange msc = new MessageStoreViewChange(false, mSessionTime);
                    hintListener.ClearOverride();
                    // Restores the hint that was active before the store opened. If there was
                    // none, the fridge is cleared.
                    if (PreViewPreso != null) {
                        hintListener.RequestTo(PreViewPreso, SinkDir.SINK_RANDOM);
                    } else {
                        hintListener.RequestClear(true);
                    }
                }
            }
        }
    }
    
    //-------------------------------------------------------------------------------------------
    // Bounce the freezer order in the direction of the swipe.
    //-------------------------------------------------------------------------------------------
    private void 
    _FreezerSwiped(MessageFreezerSwiped msg)
    {
        // Up and down swipes are ignored.
        if (msg.Direction == FingerGestures.SwipeDirection.Left) {
            FreezerInputHandler.OrderBounce(SinkDir.SINK_LEFT);
        } else if (msg.Direction == FingerGestures.SwipeDirection.Right) {
            FreezerInputHandler.OrderBounce(SinkDir.SINK_RIGHT);
        }
    }
    
    //-------------------------------------------------------------------------------------------
    // The behavior at this point should be "sealed", so that the switching between screens
    // happens after the defined operation succeeds.
    //-------------------------------------------------------------------------------------------
    public void
    OnEquip()
    {
        if (mSelected == null) {
            Debug.LogWarning("Equip called when no item selected");
            return;
        }
        
        if (!mSelected.IsPurchased) {
            Debug.LogWarning("Equip called on unpurchased item " + mSelected);
            return;
        }
        
        // This implies the user is in possesion of an item, 
        // and wants to change equipment. 
        if (mSelected.Equipped) {
            // Tapping equip on an equipped item unequips it. Otherwise the item's own front
            // inventory equips it.
            mSelected.Equipped = false;
        } else {
            GetInventory(mSelected.Front).Equip(mSelected, true);
        }

        // Re-running selection on the same item refreshes its screen for the new state. The
        // SelectedItem setter would skip it as unchanged.
        UpdateSelection(mSelected);
    }
    
    //-------------------------------------------------------------------------------------------
    // The behavior at this point should be "sealed" so that the switching between screens
    // happens after the defined operation succeeds.
    //
    // If possible, switch directly to the upgraded layout.
    //-------------------------------------------------------------------------------------------
    public void
    OnPurchase()
    {
        if (mSelected == null) {
            Debug.LogWarning("Purchase called when no item selected");
            return;
        }
        
        // This only logs. Execution continues, and the cost check below still runs.
        if (!mSelected.HasUpgrade) {
            Debug.LogWarning("Purchase called when nothing to purchase on item " + mSelected);
        }
        
        int funds = BankManager.MoneyBalance;
        int fee = mSelected.PurchaseCost;
        bool canBuy = fee <= funds;
        if (!canBuy) {
            // If coins are short, the coin-buying interrupt opens for this fee and the bank
            // display is punched, with nothing bought.
            HeartManager.instance.DoBuyCoinsInterrupt(DelayedPurchaseRequest.PurchaseType.STORE, fee);
            BankManager.instance.StoreBank.PunchBank(true, 2f);
        } else {
            // An owned item is upgraded. An unowned item is bought for the first time.
            if (mSelected.IsPurchased) {
                mSelected.DoUpgrade();
            } else {
                mSelected.DoPurchase();
            }
            
            // Re-checked because the purchase or upgrade call may clear the selection.
            if (mSelected != null) {
                UpdateSelection(mSelected);
            }
        }
    }
    
    //-------------------------------------------------------------------------------------------
    public static void
    PerformStoreTransition()
    {
        Screen = StoreScreen.SHOP_IMAGE;
    }
    
    //-------------------------------------------------------------------------------------------
    public class ChangeScreenListOperation : FreezerListOperation
    {
        public StoreScreen Screen;
        public ChangeScreenListOperation(StoreScreen ss) { Screen = ss; Operation = ChangeView; }
        public void
        ChangeView(object p)
        {
            // Does nothing if the screen is already current, so repeated queued requests for one
            // screen rotate the lists only once.
            if (StoreManager.Screen == Screen) {
                return;
            }
            
            StoreManager.SetScreenImmediate(Screen);
            if (Screen != StoreScreen.NONE) {
                FreezerStoreRepository repo = StoreManager.Freezer;
                FreezerScrollableList nextList = repo.NextList;
                // The next list is read before rotating, so it is the list shown. It is made the
                // only one available and ordered to the center sliding left.
                repo.RotateActiveList();
                FreezerInputHandler.CurOrder.MakeOnlyAvailable(nextList);
                FreezerInputHandler.CurOrder.OrderTo(nextList, FreezerOrder.ItemAppearance.AT_CENTER, SinkDir.SINK_LEFT);
            
            } else {
                // Closing the store clears the freezer order instead of showing a list.
                FreezerInputHandler.OrderClear();
            }
        }
        
    }
}
