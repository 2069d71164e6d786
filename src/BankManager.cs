/*
 * Keeps the player's coin balance in a persistent singleton and runs the bank's store front. Heart
 * deposits, store purchases and completed real-money purchases change the balance at once, and
 * then every registered BankDisplay gets the new balance and the change to animate. Positive
 * deposits also build a consecutive-deposit chain, which Update clears after a quiet spell.
 * Requests to slide the store bank in or out are only recorded at first and are carried out by
 * Update on a later frame, so an opposite request made before then can cancel a pending one. The
 * static accessors read the instance set in Awake, so a BankManager must have awakened before they
 * are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BankManager : StoreFrontManager<BankPurchaseType>, HeartPositionListener
{
    public float InsufficientFundsPunchAmount = 0.25f;
    public float InsufficientFundsPunchTime = 0.1f;

    /// <summary>
    /// The single live BankManager, set by the first Awake; every static member reads through it.
    /// </summary>
    public static BankManager instance;
    public float mDollarDropDeactivateTime = 2.6f;

    private BasicTimer mStartupTimer = null;

    public int StartingMoney;


    public BankManager()
    {
    }

    public override StoreFront Front
    {
        get { return StoreFront.BANK; }
    }

    public static float DollarDeactivateTime
    {
        get { return instance.mDollarDropDeactivateTime; }
    }

    [System.Serializable]
    public class BankPurchaseDescriptor
    {
        public BankPurchaseType BType;
        public Texture Tex;

        public BankPurchaseDescriptor() { }
    }

    public BankPurchaseDescriptor[] Purchases = new BankPurchaseDescriptor[0];

    /// <summary>
    /// Returns the texture of the first descriptor whose BType matches, or null when none matches
    /// or Purchases is empty.
    /// </summary>
    public static Texture GetTexture(BankPurchaseType bpt)
    {
        foreach (BankPurchaseDescriptor bpd in instance.Purchases)
        {
            if (bpd.BType == bpt)
            {
                return bpd.Tex;
            }
        }
        return null;
    }
    public ParticleSystem DollarDropper = null;

    //
    // Location of the Bank's various pieces.
    //
    public Transform BankLogo;
    public Transform CoinPrefabTx;
    public float CoinNormalizedRadius;
    public Transform BalanceBackground;

    public static Transform Logo
    {
        get { return instance.BankLogo; }
    }

    public static Transform CoinPrefab
    {
        get { return instance.CoinPrefabTx; }
    }

    public static Transform Background
    {
        get { return instance.BalanceBackground; }
    }

    protected Vector3 mGameplayPosition;
    protected Vector3 mVictoryDefeatPosition;
    public Vector3 GameplayPos { get { return mGameplayPosition; } }
    public Vector3 VictoryDefeatPos { get { return mVictoryDefeatPosition; } }

    public float DisplayWidth;

    public bool EnableBankPunching = true;
    public bool EnableFloatingText;
    public bool ShowFlareOnAddMoney;
    public Transform DepositFloatingText = null;
    public float DisplayTextRightOffsetSh = 0.8f;

    public float FloatingTextScaleUp;
    public int FloatingTextExtraGreen;
    public float FloatingInFront;
    /// <summary>
    /// Largest balance the displays are sized for; Start derives MaxMoneyDigits from it.
    /// </summary>
    public int MaximumMoney = 9999;
    public int MaxMoneyDigits;

    public Vector3 BalanceTextDimensions = new Vector3(0.21f, 0.24f, 0.24f);

    /// <summary>
    /// Every display that mirrors the balance; UpdateBankDisplays pushes each change to all of them
    /// in list order.
    /// </summary>
    public List<BankDisplay> AllDisplays = new List<BankDisplay>(2);

    public void AddDisplay(BankDisplay display)
    {
        AllDisplays.Add(display);
    }

    public void ClearAllDisplays()
    {
        AllDisplays.Clear();
    }

    //
    // BankDepositFilling
    //
    public static int HeartDepositValue
    {
        get { return instance.mDepositValue; }
        set { instance.mDepositValue = value; }
    }
    public static int PuzzleSolveValue
    {
        get { return instance.mSolvedValue; }
    }
    public static int ReplayDepositValue
    {
        get { return instance.mReplayDepositValue; }
        set { instance.mReplayDepositValue = value; }
    }
    public static int ReplaySolveValue
    {
        get { return instance.mReplaySolvedValue; }
    }

    public int SolveValue { get { return mSolvedValue; } }
    public int DepositValue { get { return mDepositValue; } }

    public BankDisplay StoreBank = null;


    /// <summary>
    /// Coin amounts for solving and depositing, with separate smaller replay values; only the two
    /// deposit values can be set from outside.
    /// </summary>
    protected int mSolvedValue = 5;
    protected int mReplaySolvedValue = 2;
    protected int mDepositValue = 1;
    protected int mReplayDepositValue = 0;
    /// <summary>
    /// Current coins; only AddMoney, SubtractMoney, Awake and ApplyPlayerData assign it.
    /// </summary>
    private int mMoneyBalance;
    /// <summary>
    /// Number of positive deposits since the last reset, passed to displays as a chain count;
    /// mConsecutiveDepositElapsed holds the seconds since the latest one.
    /// </summary>
    private int mConsecutiveDeposits = 0;
    private float mConsecutiveDepositElapsed = 0.0f;

    public PunchParams Punch;

    /// <summary>
    /// Coins granted per real-money product id, looked up by _RmtPurchaseComplete.
    /// </summary>
    private List<CoinPurchase> CoinPurchaseList = new List<CoinPurchase>();

    public List<CoinPurchase> CoinPurchases { get { return CoinPurchaseList; } }

    /// <summary>
    /// Linear search that returns the first entry with a matching id, or null.
    /// </summary>
    public CoinPurchase GetPurchase(string purchaseId)
    {
        for (int i = 0; i < CoinPurchaseList.Count; ++i)
        {
            if (CoinPurchaseList[i].PurchaseId == purchaseId)
            {
                return CoinPurchaseList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Calling with ("pack", 100) adds a new entry and returns false; calling again with ("pack",
    /// 200) overwrites it to 200 and returns true, so there is never more than one entry per id.
    /// </summary>
    public bool AddCoinPurchase(string purchaseId, int coinCount)
    {
        CoinPurchase existing = GetPurchase(purchaseId);
        if (existing == null)
        {
            CoinPurchaseList.Add(new CoinPurchase(purchaseId,coinCount));
            return false;
        }
        existing.CoinCount = coinCount;
        return true;
    }

    /// <summary>
    /// Removes only the first matching entry and reports whether one was found.
    /// </summary>
    public bool RemoveCoinPurchase(string purchaseId)
    {
        for (int i = 0; i < CoinPurchaseList.Count; ++i)
        {
            if (CoinPurchaseList[i].PurchaseId == purchaseId)
            {
                CoinPurchaseList.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public void ClearAllCoinPurchases()
    {
        CoinPurchaseList.Clear();
    }

    public class CoinPurchase
    {
        public string PurchaseId;
        public int CoinCount;
        public CoinPurchase(string pi, int cc)
        {
            PurchaseId = pi;
            CoinCount = cc;
        }
    }

    //
    // Money Balancing
    //
    // Deposits and purchases alter the balance immediately; the bank
    // displays are then told about the change so they can animate it.
    //

    public static int MoneyBalance { get { return instance.mMoneyBalance; } }

    /// <summary>
    /// Only positive amounts restart the quiet timer and lengthen the chain; zero or negative
    /// amounts still change the balance and the displays.
    /// </summary>
    public static void AddMoney(int money)
    {
        instance.mMoneyBalance += money;
        if (money > 0)
        {
            instance.mConsecutiveDepositElapsed = 0.0f;
            ++instance.mConsecutiveDeposits;
        }
        instance.UpdateBankDisplays(money, true);
    }

    /// <summary>
    /// Displays get the change as a negative number and a chain count of 0, because spending never
    /// lengthens a deposit chain.
    /// </summary>
    public static void SubtractMoney(int money)
    {
        instance.mMoneyBalance -= money;
        instance.UpdateBankDisplays(-money, false);
    }

    private int mUpdateCount = 0;

    /// <summary>
    /// Counts seconds while running; OnApplicationPause takes back the one capped frame that
    /// spans a pause.
    /// </summary>
    public double TotalPlayTime = 0.0f;

    /// <summary>
    /// Moment the app was paused; DateTime.MaxValue means no pause is pending.
    /// </summary>
    private DateTime mPauseStart;

    /// <summary>
    /// Pending slide request for the store bank; Update consumes it and DoStoreBankIn or
    /// DoStoreBankOut puts it back to NONE.
    /// </summary>
    protected RequestState mRequestState = RequestState.NONE;

    //
    // Bank Items
    //
    // A list of objects that may be displayed - charm type things that
    // bank out money.
    //
    public BankEquipmentType[] BankEquipment;

    public static BankEquipmentType[] Equipment { get { return instance.BankEquipment; } }
    
    /// <summary>
    /// Returns the first equipment whose Bank matches, or null.
    /// </summary>
    public static BankEquipmentType GetEquipment(BankPurchaseType bpt)
    {
        foreach (BankEquipmentType bet in instance.BankEquipment)
        {
            if (bet.Bank == bpt)
                return bet;
        }
        return null;
    }

    public static BankEquipmentType[] StoreEquipment
    {
        get
        {
            // Builds a new array in StoreAvailable order; an entry is null when no equipment
            // matches that purchase type.
            int length = instance.StoreAvailable.Count;
            BankEquipmentType[] eqarray = new BankEquipmentType[length];
            for (int i = 0; i < length; ++i)
            {
                eqarray[i] = GetEquipment(instance.StoreAvailable[i]);
            }
            return eqarray;
        }
    }
    
    /// <summary>
    /// Returns the equipment currently available in the store.
    /// </summary>
    public override EquipmentType[] GetAvailableEquipment
    {
        get { return StoreEquipment; }
    }

    //
    // Slogan bits
    //
    public bool EnableSlogans = true;
    public float SloganShowDuration = 2.0f;

    /// <summary>
    /// The first BankManager becomes the instance, and any later one destroys its own game object
    /// and returns before touching shared state. DontDestroyOnLoad keeps the survivor, and so the
    /// balance, across scene loads.
    /// </summary>
    private void Awake()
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
        TotalPlayTime = 0.0f;

        StoreFrontManager<BankPurchaseType>.BaseInstance = this;
        DontDestroyOnLoad(this);

        SetAvailabilityTo(StoreFrontManager<BankPurchaseType>.StartingAvailabile, false);

        if (DollarDropper)
        {
            // Dollar particles start silent until something raises the emission rate.
            DollarDropper.emissionRate = 0;
        }
        // Starting balance, which ApplyPlayerData replaces when saved data is applied.
        mMoneyBalance = StartingMoney;
        mStartupTimer = new BasicTimer("Startup");
    }

	private void Start ()
    {
        MaxMoneyDigits = MathUtils.DigitCount(MaximumMoney);

        // Subscribes this object to the view, deposit, store and real-money message types that the
        // underscore handlers below take.
        Messenger.Register(typeof(MessageViewArrive), gameObject);
        Messenger.Register(typeof(MessageViewDepart), gameObject);
        Messenger.Register(typeof(MessageHeartDeposited), gameObject);
        Messenger.Register(typeof(MessageStorePurchase), gameObject);

        Messenger.Register(typeof(MessageRmtPurchaseCancelled), gameObject);
        Messenger.Register(typeof(MessageRmtPurchaseComplete), gameObject);
        Messenger.Register(typeof(MessageRmtPurchaseFailed), gameObject);

        // Registers for heart layout so OnHeartPositionsCalculated can size the display area.
        HeartManager.AddPositionListener(this);
        mPauseStart = DateTime.MaxValue;

        mStartupTimer.PrintAndMarkFresh("Awake -> Start");
    }

    private void Update()
    {
        // The chain breaks after twice the heart deposit wait without a new deposit; with
        // DepositWaitTime 0.5, one second of quiet resets it.
        if (mConsecutiveDeposits > 0)
        {
            mConsecutiveDepositElapsed += Time.deltaTime;
            if (mConsecutiveDepositElapsed > HeartManager.instance.DepositWaitTime * 2.0f)
            {
                ResetConsecutiveDeposits();
            }
        }

        // At most one request is acted on per frame; an IN request waits, and is checked again
        // each frame, while the fridge hint mini prompt is visible.
        if (mRequestState == RequestState.OUT)
        {
            DoStoreBankOut();
        }
        else if (mRequestState == RequestState.IN)
        {
            CheckBankTransitIn();
        }

        // Startup timing is logged for the first three frames only.
        if (mUpdateCount == 0)
        {
            mStartupTimer.PrintAndMarkFresh("Start -> Update0");
        }
        else if (mUpdateCount == 1)
        {
            mStartupTimer.PrintAndMarkFresh("Update0 -> Update1");
        }
        else if (mUpdateCount == 2)
        {
            mStartupTimer.PrintAndMarkFresh("Update1 -> Update2");
        }
        mUpdateCount++;

        TotalPlayTime += Time.deltaTime;

        // Clamps at zero, since OnApplicationPause subtracts from this total.
        TotalPlayTime = MathUtils.Max(TotalPlayTime, 0d);
    }

    private void CheckBankTransitIn()
    {
        if (!FridgeHintInput.Icons.MiniPromptVisible)
        {
            DoStoreBankIn();
        }
    }


    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            mPauseStart = DateTime.UtcNow;
        }
        else if (mPauseStart != DateTime.MaxValue)
        {
            // After a 30-second pause with maximumDeltaTime at 0.33, only 0.33 is subtracted, the
            // capped frame the resume adds; a negative clock difference counts as 0.
            double deltaSeconds = DateTime.UtcNow.Subtract(mPauseStart).TotalSeconds;
            deltaSeconds = MathUtils.Max(deltaSeconds, 0d);
            TotalPlayTime -= Math.Min(deltaSeconds, (double)Time.maximumDeltaTime);
            mPauseStart = DateTime.MaxValue;
        }
    }

    private void UpdateBankDisplays(int change, bool useConsecutive)
    {
        // Only deposits pass the chain count; other changes show as a chain of 0.
        int count = useConsecutive ? mConsecutiveDeposits : 0;

        foreach (BankDisplay display in AllDisplays)
        {
            // Balance is set before the animated update so each display holds the final value
            // while it animates toward it.
            display.Balance = mMoneyBalance;
            display.UpdateDisplayValue(mMoneyBalance, change, true, count);
        }
    }
    /// <summary>
    /// Puts each display straight to the balance with no animation and resets its counter.
    /// </summary>
    private void SetBankDisplays()
    {
        foreach (BankDisplay display in AllDisplays)
        {
            display.Balance = mMoneyBalance;
            display.SetBalanceString(mMoneyBalance);
            display.ResetCounter();
        }
    }

    public void ResetConsecutiveDeposits()
    {
        mConsecutiveDeposits = 0;
        mConsecutiveDepositElapsed = 0.0f;
    }

    //
    // PlayerDataProvider Functions
    //    
    public void CollectPlayerData(PlayerData data)
    {
        PlayerData.PlayerProgress pp = data.PProgress;
        pp.BankBalance = mMoneyBalance;
    }

    public void ApplyPlayerData(PlayerData data)
    {
        PlayerData.PlayerProgress pp = data.PProgress;
        PlayerData.PuzzleProgress zp = data.ZProgress;

        // When valid puzzle progress says the puzzle can't resume from a load, the balance
        // recorded at the puzzle's start is restored instead of the saved one.
        if (zp != null && zp.isValid && !zp.PuzzlePermitsBeginFromLoad)
        {
            mMoneyBalance = zp.PuzzleStartBankBalance;
        }
        else
        {
            mMoneyBalance = pp.BankBalance;
        }
    }

    /// <summary>
    /// Process a store purchase.
    /// </summary>
    /// <param name="eq"></param>
    private void HandleBankStorePurchase(EquipmentType eq)
    {
        // Purchase types not listed here need no extra handling and fall through with no effect.
        switch (eq.Bank)
        {
            case BankPurchaseType.EXPAND_CLUE_STORE:
                ClearBankPresoTaps();
                // Adds one slot to the clue store and switches to that screen so the new slot is
                // seen.
                StoreManager.GetInventory(StoreFront.CLUES).SlotCount = StoreManager.GetInventory(StoreFront.CLUES).SlotCount + 1;
                StoreManager.Screen = StoreScreen.CLUES;
                break;
            case BankPurchaseType.EXPAND_POWER_STORE:
                ClearBankPresoTaps();
                StoreManager.GetInventory(StoreFront.POWERS).SlotCount = StoreManager.GetInventory(StoreFront.POWERS).SlotCount + 1;
                StoreManager.Screen = StoreScreen.POWERS;
                break;
            case BankPurchaseType.EXPAND_BANK_STORE:
                ExpandBankInventory();
                break;
        }
    }

    private void ClearBankPresoTaps()
    {
        if (StoreManager.Front == StoreFront.BANK)
        {
            StoreManager.BankPreso.ClearTaps();
            StoreManager.BankPreso.PreventDescriptions = true;
        }
    }

    private void ExpandBankInventory()
    {
        // Opens three more bank items, but only while the bank front is showing.
        if (StoreManager.Front == StoreFront.BANK)
        {
            ExpandAvailability(3);
        }
    }
    
    public void CreateStoreBank()
    {
        // Gives the store bank this manager's dollar particle system.
        StoreBank = BankDisplay.MakeBank(false);
        StoreBank.name = "StoreBank";
        StoreBank.DollarDropper = DollarDropper;
    }

    public IEnumerator OnHeartPositionsCalculated()
    {

        //
        // This math doesn't need to be perfect - it's only for visuals.
        //
        float border = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.MiniPromptBorderSh);
        // Example: with HeartManager Right at 4, a border of 1 world unit and playAreaRight at 10,
        // left is 4.5, right is 9.5 and DisplayWidth is 5.
        float left = HeartManager.instance.Right + (PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.MiniPromptBorderSh) / 2);
        float right = PlayAreaConstants.playAreaRight-(border/2);
        DisplayWidth = right - left;

        MenuComponent mc = MenuValues.GetMenu("VictoryDefeatMenu");
        // Adds the menu's local offset to the stored position, so each call moves it again.
        mVictoryDefeatPosition += mc.transform.localPosition;
        yield break;
    }

    private void _ViewArrive(MessageViewArrive msg)
    {
        if (msg.ArriveView == SceneView.GAMEPLAY)
        {
        }
    }

    private void _ViewDepart(MessageViewDepart msg)
    {
        if (msg.ArriveView == SceneView.VICTORY_DEFEAT)
        {
            if (GameStateManager.GameFlow.AllowHeartDeposit)
            {
            }
        }
    }

    private void _HeartDeposited(MessageHeartDeposited msg)
    {
        AddMoney(msg.DepositValue);
    }

    private void _StorePurchase(MessageStorePurchase msg)
    {
        int cost = msg.PurchaseCost;
        // Asserts that the cost doesn't exceed the balance.
        Asserts.Assert(cost <= mMoneyBalance);
        SubtractMoney(cost);

        if (msg.Equipment != null && msg.Equipment.Front == StoreFront.BANK)
        {
            HandleBankStorePurchase(msg.Equipment);
        }


        if (msg.Equipment != null)
        {
            // Logged after the subtraction, so the balance reported is what is left.
            AnalyticEvents.LogItemPurchase(msg.Equipment.Power.ToString(), msg.PurchaseCost, MoneyBalance);
        }
    }

    private void _RmtPurchaseCancelled(MessageRmtPurchaseCancelled msg)
    {
        // Cancel and fail both play the click; analytics are logged only when the item is known.
        AudioMixer.Play( "ButtonClick" );

        if ( msg.Item != null )
        {
            AnalyticEvents.LogRmtCancelled(msg.Item.Id, msg.Item.localizedPriceString);
        }  
    }

    private void _RmtPurchaseFailed(MessageRmtPurchaseFailed msg)
    {
        AudioMixer.Play("ButtonClick");
        
        if (msg.Item != null)
        {
            AnalyticEvents.LogRmtFailed(msg.Item.Id, msg.Item.localizedPriceString, msg.Error);
        }        
    }

    private void _RmtPurchaseComplete(MessageRmtPurchaseComplete msg)
    {
        // A completion with no item credits nothing.
        if (msg.Item == null)
        {
            return;
        }

        string purchaseId = msg.Item.Id;

        // Coins come from the CoinPurchaseList entry for the product id; an unregistered id logs a
        // warning and credits nothing.
        CoinPurchase purchase = GetPurchase(purchaseId);
        if(purchase == null)
        {
            Debug.LogWarning("No purchase matches id " + purchaseId);
            return;
        }

        AddMoney(purchase.CoinCount);

        // Progress is saved right after crediting, so the purchased coins are kept.
        GameStateManager.instance.SaveProgress();

        AnalyticEvents.LogRmtTransaction(purchaseId, msg.Item.localizedPriceString);
    }

    public void TransitInStoreBank()
    {
        // When the bank is already showing, no IN is needed, and a pending OUT is cancelled so the
        // bank stays on screen.
        if (StoreBank.isShowing)
        {
            if (mRequestState == RequestState.OUT)
            {
                mRequestState = RequestState.NONE;
            }
            return;
        }
        mRequestState = RequestState.IN;
    }

    private void DoStoreBankIn()
    {
        // Starts the bank at the above position, moves it on screen over DescriptionTransitTime,
        // and marks it busy for that same time.
        mRequestState = RequestState.NONE;
        Vector3 above = StoreManager.PowerPreso.BankAbovePos;
        Vector3 onScreen = StoreManager.PowerPreso.BankOnscreenPos;
        BankDisplay disp = StoreBank;
        GameObjectUtils.SetActiveRecursively(disp.gameObject, true);
        Transform disptx = disp.transform;

        disptx.localPosition = above;
        iTween.MoveTo(disp.gameObject,
            iTween.Hash("position", onScreen,
                "time", StoreManager.Preso.DescriptionTransitTime,
                "easetype", iTween.EaseType.linear));

        AudioMixer.Play("TilePlanarIn");

        StoreBank.MarkBusy(StoreManager.Preso.DescriptionTransitTime);
    }

    public void TransitOutStoreBank()
    {
        // When the bank is already hidden, no OUT is needed, and a pending IN is cancelled.
        if (!StoreBank.isShowing)
        {
            if (mRequestState == RequestState.IN)
            {
                mRequestState = RequestState.NONE;
            }
            return;
        }
        mRequestState = RequestState.OUT;
    }

    private void DoStoreBankOut()
    {
        mRequestState = RequestState.NONE;

        Vector3 above = StoreManager.PowerPreso.BankAbovePos;
        BankDisplay disp = StoreBank;
        // When the move finishes, iTween sends DeactivateDisplay to the moved object.
        iTween.MoveTo(disp.gameObject,
            iTween.Hash("position", above,
                "time", StoreManager.Preso.DescriptionTransitTime,
                "easetype", iTween.EaseType.linear,
                "oncomplete", "DeactivateDisplay"));

        AudioMixer.Play("TilePlanarOut");

        StoreBank.MarkBusy(StoreManager.Preso.DescriptionTransitTime);
    }

    /// <summary>
    /// Slide request for the store bank; NONE means nothing is pending.
    /// </summary>
    protected enum RequestState
    {
        OUT,
        IN,
        NONE
    }
}
