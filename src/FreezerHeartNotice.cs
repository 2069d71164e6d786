/*
 * Sells one heart for coins from a freezer notice, showing either a price row (label, coin icon,
 * amount) or a purchased/"MAX HEARTS" text through a retractable element. Update slides the
 * current row in or out, and only rebuilds it after it is fully hidden and still, through
 * DestroyCostElements, CreateCostElements and PositionCostElements. Tapping either opens a
 * buy-coins interrupt when the balance is short or deducts the price, fires hearts stars and sets
 * Purchased; after PurchaseShowTime the notice returns to unpurchased. While not purchased and not
 * full, the magnet bounces once per flare orbit, and a regen countdown is shown with its layout
 * shifted by digit count.
 */
#define _DEBUG

using UnityEngine;

public class FreezerHeartNotice : FreezerHintNotice
{
    /// <summary>
    /// Text mesh of the single amount element; only DoCreatePrice sets it, so PositionPrice must
    /// run after DoCreatePrice.
    /// </summary>
    TextMesh mMoneyCost = null;

    public float PurchaseShowTime;
    /// <summary>
    /// Seconds spent purchased while the row is not moving; the Purchased setter resets it.
    /// </summary>
    private float mPurchasedElapsed;

    public Transform CoinTx;

    /// <summary>
    /// Set when the purchased row was laid out in the full-hearts state or the hearts message
    /// reports full; shouldShowPurchased needs it before showing "MAX HEARTS", and any change of
    /// Purchased clears it.
    /// </summary>
    private bool mShowingFull = false;

    public GameObject TimeParent;
    public TextMesh TimeText;
    public TextMesh OrWaitText;

    public Transform TimeTx;
    public Transform OrWaitTx;

    public FreezerHeartInterruptList HeartList;

    public FreezerBlobItem TimeBlob;

    /// <summary>
    /// Digit layout index last applied by PositionOrWait; -1 makes the first call always place the
    /// texts.
    /// </summary>
    private int mOrWaitDigits = -1;

    public bool Pulsing
    {
        get
        {
            if (Purchased) return false;
            if (HeartManager.FullPersistentHearts) return false;
            return true;
        }
    }

    private  float mPulseElapsed = 0;

    protected override void Start()
    {
        base.Start();

        Messenger.Register(typeof(MessagePersistentHeartsChanged), this.gameObject);
    }

    protected override void OnEnable()
    {
        // Cleared before the base enable runs, so each enable starts unpurchased; through the
        // setter this also resets mShowingFull and the purchase timer when it was true.
        Purchased = false;
        base.OnEnable();

        // force controller to get freezer script
        if (mController == null)
        {
            mController = GetComponentInChildren<MagnetController>();
        }

        // flare
        if (HeartManager.instance != null && HeartManager.PersistentHeartCount <= 0)
        {
            AcquireFlare();
        }

        // Resetting the pulse timer means the first bounce comes one full orbit after enabling.
        Tx.localScale = Vector3.one;
        mPulseElapsed = 0;
    }

    protected override void CreateCostElements()
    {
        mOldCost = Cost;

        // Full hearts reuse the purchased layout, whose text then reads "MAX HEARTS".
        if (Purchased || HeartManager.FullPersistentHearts)
        {
            DoCreatePurchased();
        }
        else
        {
            DoCreatePrice();
        }
    }

    protected override void PositionCostElements()
    {
        Vector3 ext = Magnet.magnetSize * 0.5f;

        // Starts at the magnet's negative half extents in x and z, moved two text spacings along
        // z, then one width spacing further left.
        Vector3 posOffset = new Vector3(-ext.x,
            PlayAreaConstants.MagnetTextOffset,
            -ext.z + HeightTextSpacing * 2);

        posOffset.x -= WidthTextSpacing;

        if (!Purchased && !HeartManager.FullPersistentHearts)
        {
            Asserts.Assert(PriceTx != null);
            PositionPrice(posOffset);
        }
        else
        {
            Asserts.Assert(mPurchasedText != null);
            PositionPurchased(posOffset);

            if (HeartManager.FullPersistentHearts)
            {
                // Records that the purchased row was built for the full state, letting
                // shouldShowPurchased show it.
                mShowingFull = true;
            }
        }
    }

    protected override void DoCreatePrice()
    {

        // Elements are only created here; PositionPrice gives them positions, scale and the price
        // text.
        PriceTx = Instantiate(MagnetMaker.SansBoldBlack) as Transform;
        PriceTx.localRotation = Quaternion.Euler(CostTextRotation);


        TextMesh priceText = PriceTx.GetComponent<TextMesh>();
        priceText.anchor = TextAnchor.LowerLeft;
        priceText.text = "Price:";

        Transform[] costElements = new Transform[1];

        float scale = MagnetMaker.Freezer.HintNoticePriceScale;

        for (int i = 0; i < 1; ++i)
        {
            costElements[i] = Instantiate(MagnetMaker.SansBlack) as Transform;
            costElements[i].localScale = new Vector3(scale,scale,scale);

            mMoneyCost = costElements[i].GetComponent<TextMesh>();
            mMoneyCost.anchor = TextAnchor.LowerLeft;
        }

        CoinTx = Instantiate(BankManager.instance.CoinPrefabTx) as Transform;
        CoinTx.localScale = new Vector3(0.65f, 0.65f, 0.65f);


        CostTx = costElements;
    }

    protected override void PositionPrice(Vector3 posOffset)
    {
        PriceTx.localPosition = posOffset;

        float scale = MagnetMaker.Freezer.HintNoticePriceScale;
        PriceTx.localScale = new Vector3(scale,scale,scale);

        if (CostTx == null || CostTx.Length == 0)
        {
            Debug.LogError("No cost elements to position");
            return;
        }


        Vector3 howMuch = PriceTx.localPosition;

        // Negative means not yet measured; the label's bounds depth is cached once.
        if (mPriceLength < 0)
        {
            Vector3 size = PriceTx.renderer.bounds.size;
            mPriceLength = size.z;
        }

        // Elements are laid along z: label length plus 1.25 spacings before the coin.
        howMuch.z += mPriceLength + HeightTextSpacing * 1.25f;

        float height = 0;
        bool text = true;
        // Icon elements are sized from their renderer extents; the amount made by DoCreatePrice is
        // text, so the font height branch is taken.
        if (CostTx[0].GetComponent<TextMesh>() == null)
        {
            Vector3 ext = CostTx[0].GetComponentInChildren<Renderer>().bounds.extents;
            howMuch.z += ext.z * 0.925f;
            howMuch.x -= ext.x * 1.075f;

            height = ext.z * 2;
            text = false;

            TextMesh cost0 = PriceTx.GetComponent<TextMesh>();
            cost0.text = string.Format("Price:", Cost);
        }
        else
        {
            float scale2 = MagnetMaker.Freezer.HintNoticePriceScale;
            float pheight = PlayAreaConstants.GetFontHeights("Sans").CharacterHeight(scale2);

            height = pheight;
        }

        // The coin is centred half its scale into the gap, and the amount starts one coin width
        // later; with howMuch.z 2 and scale 0.65, the coin sits at 2.325 and the amount at 2.65.
        Vector3 coinPos = howMuch;
        coinPos.x -= CoinTx.localScale.x * 0.5f;
        coinPos.z += CoinTx.localScale.z * 0.5f;
        CoinTx.localPosition = coinPos;

        howMuch.z += CoinTx.localScale.z;

        // set price of item
        PowerEquipmentType def = PowerManager.GetEquipment(PowerType.HEART_PURCHASE);
        // Price is read at every layout, so the shown amount follows the equipment cost; "n0" adds
        // group separators, e.g. 1500 becomes "1,500" in cultures that use commas.
        int price = def.PurchaseCost;
        mMoneyCost.text = string.Format("{0:n0}", price);

        for (int i = 0; i < CostTx.Length; ++i)
        {
            Transform ctarget = CostTx[i];
            ctarget.localPosition = howMuch;


            // Only a first element that is text uses the text rotation; icons and later elements
            // use the icon rotation.
            if (i > 0 || !text)
            {
                ctarget.localRotation = Quaternion.Euler(CostIconRotation);
            }
            else
            {
                ctarget.localRotation = Quaternion.Euler(CostTextRotation);
            }

            float posShift = height + HeightTextSpacing * 0.5f;


            howMuch.z += posShift;
        }


        // create a retractable element array
        Transform[] trans = new Transform[CostTx.Length + 2];
        trans[0] = PriceTx;
        trans[1] = CoinTx;
        for (int i = 0; i < CostTx.Length; ++i)
        {
            trans[i + 2] = CostTx[i];
        }

        mRetractable = RetractableElement.CreateRetractableElement(trans, MagnetBase, RetractableElement.RetractAxis.XAXIS, RetractableElement.RetractSign.POSITIVE, true);

        mRetractable.RetractTime = 0.1f;
        mRetractable.ShowTime = 0.1f;
    }

    public override float ItemSpacing
    {
        // give some headroom
        get { return -0.185f; }
    }

    protected override void Update()
    {
        BorderedUpdate();

        if (Pulsing)
        {
            mPulseElapsed += Time.deltaTime;
            float orbitTime = PlayAreaConstants.Flares.Flares[0].OrbitTime;
            // Bounces wait while the sink is moving; the modulo keeps the overshoot, so with orbit
            // 2 and elapsed 2.3 the next bounce comes 1.7 seconds later.
            if (mPulseElapsed >= orbitTime && !mSink.inTransit)
            {
                mPulseElapsed %= orbitTime;

                BounceMagnet();
            }
        }


        if (mRetractable != null)
        {
            if (!mRetractable.Showing)
            {
                if (shouldShowPurchased || shouldShowPrice)
                {
                    mRetractable.Showing = true;
                }
            }
            else if (mRetractable.Showing && !shouldShowPurchased && !shouldShowPrice)
            {
                mRetractable.Showing = false;
            }

            // Rebuilding only when hidden and still keeps the swap unseen; it happens when the
            // elements for the current state are missing.
            if (!mRetractable.Showing && !mRetractable.InTransit)
            {
                if ((mPurchased || HeartManager.FullPersistentHearts) && !purchaseCreated
                    || (!mPurchased && !priceCreated))
                {
                    DestroyCostElements();
                    CreateCostElements();
                    PositionCostElements();
                }
            }

            // Once the purchased row has shown for PurchaseShowTime, Purchased is cleared and the
            // row hidden, so later frames rebuild the price row.
            if (Purchased && !mRetractable.InTransit)
            {
                mPurchasedElapsed += Time.deltaTime;
                if (mPurchasedElapsed > PurchaseShowTime)
                {
                    TapResponse.ApplyTapResponse(MagnetBase.gameObject);

                    Purchased = false;
                    mRetractable.Showing = false;
                }

            }

        }

        if (TimeText != null)
        {
            UpdateTimeToWait();
        }
    }

    private void UpdateTimeToWait()
    {
        // Index into OrWaitPositions: 0 for m:ss, 1 for mm:ss, 2 for h:mm:ss; 1h 5m 7s gives
        // "1:05:07" and 2, 12m 3s gives "12:03" and 1.
        int digitsLookup = 0;
        HeartRegen regen = HeartManager.Regen;
        int hours, minutes, seconds;
        if (regen.TimeToRegen(out hours, out minutes, out seconds))
        {
            if (!TimeParent.activeInHierarchy)
            {
                GameObjectUtils.SetActiveRecursively(TimeParent, true);
            }
            if (hours > 0)
            {
                digitsLookup = 2;
                TimeText.text = string.Format("{0}:{1}:{2}", hours,
                    (minutes > 9 ? "" + minutes : "0" + minutes),
                    (seconds > 9 ? "" + seconds : "0" + seconds));
            }
            else
            {
                // no hours. min:sec
                TimeText.text = string.Format(
                    "{0}:{1}", minutes,
                    (seconds > 9 ? "" + seconds : "0" + seconds));
                digitsLookup = minutes > 9 ? 1 : 0;
            }
        }
        else if (TimeText.gameObject.activeInHierarchy && TimeParent != null)
        {
            TimeParent.SetActive(false);
        }

        PositionOrWait(digitsLookup);
    }

    protected void PositionOrWait(int digitsLookup)
    {
        if (mOrWaitDigits != digitsLookup)
        {
            Asserts.Assert(digitsLookup >= 0 && digitsLookup <= 2);
            // pos.y sets the time text's x and pos.x the "or wait" text's x; y and z are kept.
            Vector2 pos = HeartList.OrWaitPositions[digitsLookup];

            Vector3 lpos = TimeTx.localPosition;
            TimeTx.localPosition = new Vector3(pos.y, lpos.y, lpos.z);
            lpos = OrWaitTx.localPosition;
            OrWaitTx.localPosition = new Vector3(pos.x, lpos.y, lpos.z);

            mOrWaitDigits = digitsLookup;
        }
    }

    protected override bool CreateLaidOutDescription()
    {
        // Empty arrays leave this notice without a laid-out description.
        DescriptionTransforms = new Transform[0];


        DescriptionHolders = new Transform[0];


        DescriptionMats = new Material[0];
        mSinkHelpers = new SinkHelper[0];

        return true;
    }

    public override string CluePurchasedText
    {
        get
        {
            // Purchased is checked first, so it wins when hearts are also full.
            if (Purchased) return "Purchased!";
            if (HeartManager.FullPersistentHearts) return "MAX HEARTS";
            Asserts.Assert(false);

            return "Purchased!";
        }
    }

    private void MarkUnpurchased()
    {

    }

    void _PersistentHeartsChanged(MessagePersistentHeartsChanged msg)
    {
        // Hiding the row lets Update rebuild it in the full layout; gaining some hearts without
        // reaching full only removes the flare.
        if (HeartManager.FullPersistentHearts)
        {
            mRetractable.Showing = false;
            mShowingFull = true;
        }
        else if (HeartManager.HasPersistentHearts)
        {
            ClearFlare();
        }
    }

    public override bool shouldShowPurchased
    {
        get
        {
            // Full-hearts text only shows after mShowingFull is set, while a normal purchase shows
            // once its elements exist.
            if ((Purchased || HeartManager.FullPersistentHearts) && purchaseCreated && 
                (mShowingFull || !HeartManager.FullPersistentHearts)) return true;
            return false;
        }
    }

    public override bool shouldShowPrice
    {
        get
        {
            // The price row also hides when Cost changed since CreateCostElements stored mOldCost.
            return !Purchased && !HeartManager.FullPersistentHearts && priceCreated && mOldCost == Cost;
        }
    }

    public override bool Purchased
    {
        get { return base.Purchased; }
        set
        {
            // Same-value sets do nothing, so timers and mShowingFull reset only on a real change.
            if (mPurchased == value) return;

            base.Purchased = value;
            mShowingFull = false;
            mPurchasedElapsed = 0;
        }
    }

    public override bool IsAffordable
    {
        get
        {
            PowerEquipmentType equipment = PowerManager.GetEquipment(PowerType.HEART_PURCHASE);

            int price = equipment.PurchaseCost;

            // A balance exactly equal to the price counts as affordable.
            return (price <= BankManager.MoneyBalance);
        }
    }

    public override bool Tap(FingerHoldNotifier notifier)
    {

        // Affordability is checked before full hearts, so a short balance opens the buy-coins
        // interrupt and punches the bank even when hearts are full.
        if (Purchased) return false;

        if (!IsAffordable)
        {
            // Not enough, so go buy.
            PowerEquipmentType equipment = PowerManager.GetEquipment(PowerType.HEART_PURCHASE);

            int price = equipment.PurchaseCost;
            HeartManager.instance.DoBuyCoinsInterrupt(DelayedPurchaseRequest.PurchaseType.HEART, price);

            BankManager.instance.StoreBank.PunchBank(true, 2f);

            return false;
        }

        if (HeartManager.FullPersistentHearts) return false;


        PowerEquipmentType equip = PowerManager.GetEquipment(PowerType.HEART_PURCHASE);
        int cost = equip.PurchaseCost;

        // Money is deducted before effects and state change.
        BankManager.SubtractMoney(cost);

        ShootingStars stars = PlayAreaConstants.Stars;
        if (stars != null)
        {
            Vector3 points = Magnet.transform.position;
            stars.FireCollision(points, points.y, 1, stars.Hearts, -1, true);

            // Keeps the list busy for the star flight plus 0.1 seconds.
            ParentList.MarkBusy(stars.timeToTarget + 0.1f);
        }

        // The message object is created but not kept.
        new MessageHeartPurchased();
        Purchased = true;

        AudioMixer.Play("PurchaseChime");
        TapResponse.ApplyTapResponse(MagnetBase.gameObject);

        // True is returned only after a completed purchase; every refusal returns false without
        // notifying.
        notifier.OnHoldComplete(this);
        ClearInstructions();

        return true;
    }
}
