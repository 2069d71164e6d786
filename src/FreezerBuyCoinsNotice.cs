/*
 * Freezer notice that sells a coin pack under PurchaseId: a tap bounces the magnet, sets Purchased
 * and asks BillingManager to buy, and purchase result messages clear Purchased again, firing
 * shooting stars when the purchase completes. The price label and cost text sit on a retractable
 * element; Update shows it while the price or purchased text should show, and rebuilds the
 * elements for the current Purchased state only once the element is fully retracted and idle. The
 * purchased display times out after PurchaseShowTime.
 */
using UnityEngine;

/// <summary>
/// Freezer notice for buying coins.
/// </summary>
public class FreezerBuyCoinsNotice : FreezerHintNotice
{
    /// <summary>
    /// Text mesh of the single cost element; PositionPrice sets its text to CostString.
    /// </summary>
    private TextMesh mMoneyCost;

    /// <summary>
    /// How long the purchased display stays up.
    /// </summary>
    public float PurchaseShowTime;
    /// <summary>
    /// Seconds the purchased state has lasted outside retract transitions; it is reset whenever
    /// Purchased changes.
    /// </summary>
    private float mPurchasedElapsed;
    public int CoinCount;
    public string CostString;
    public string PurchaseId;

    protected override void Start()
    {
        // Costs are zeroed and the messages registered before base.Start runs.
        mOldCost = 0;
        Cost = 0;
        Messenger.Register(typeof(MessageRmtPurchaseComplete), gameObject);
        Messenger.Register(typeof(MessageRmtPurchaseCancelled), gameObject);
        Messenger.Register(typeof(MessageRmtPurchaseFailed), gameObject);
        Messenger.Register(typeof(MessageRmtNotReady), gameObject);
        Messenger.Register(typeof(MessageCoinsBought), gameObject);
        base.Start();
    }

    protected override void OnEnable()
    {
        // Cleared before base.OnEnable runs.
        Purchased = false;
        base.OnEnable();
        if (mController == null) mController = GetComponentInChildren<MagnetController>();
        Tx.localScale = Vector3.one;
    }

    protected override void CreateCostElements()
    {
        if (Purchased)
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
        Vector3 halfSize = Magnet.magnetSize * 0.5f;
        Vector3 pos = new Vector3(-halfSize.x,
          PlayAreaConstants.MagnetTextOffset, -halfSize.z
          + HeightTextSpacing * 2.0f);
        // Example: with magnet size x 4 and z 1, HeightTextSpacing 0.1 and WidthTextSpacing 0.2,
        // the position is x -2.2 and z -0.3.
        pos.x -= WidthTextSpacing;
        if (!Purchased)
        {
            Asserts.Assert(PriceTx != null);
            PositionPrice(pos);
        }
        else
        {
            Asserts.Assert(mPurchasedText != null);
            PositionPurchased(pos);
        }
    }

    protected override void DoCreatePrice()
    {
        // Create price label.
        PriceTx = Instantiate(MagnetMaker.SansBoldBlack) as Transform;
        // rotate it -90 around x-axis to make it stand on the table,
        // once positioned.
        PriceTx.localRotation = Quaternion.Euler(CostTextRotation);
        TextMesh tm = PriceTx.GetComponent<TextMesh>();
        tm.anchor = TextAnchor.LowerLeft;
        tm.text = "Price:";
        // Create the cost text.
        CostTx = new Transform[1];
        float scale = MagnetMaker.Freezer.HintNoticePriceScale;
        // Creates exactly one cost element, a green money text whose TextMesh is kept in
        // mMoneyCost.
        for (int i = 0; i < 1; ++i)
        {
            CostTx[i] = Instantiate(MagnetMaker.SansMoneyGreen) as Transform;
            CostTx[i].localScale = new Vector3(scale, scale, scale);
            mMoneyCost = CostTx[i].GetComponent<TextMesh>();
            mMoneyCost.anchor = TextAnchor.LowerLeft;
        }
    }

    protected override void PositionPrice(Vector3 posOffset)
    {
        PriceTx.localPosition = posOffset;

        // To get correct sizing, apply scale first.
        float scale = MagnetMaker.Freezer.HintNoticePriceScale;
        // The scale is applied before measuring, so the bounds below reflect the scaled label.
        PriceTx.localScale = new Vector3(scale, scale, scale);
        if (CostTx == null || CostTx.Length == 0)
        {
            Debug.LogError("No cost elements to position");
            return;
        }
        Vector3 pos = PriceTx.localPosition;

        // A negative length means not yet measured; the first measurement along z is cached and
        // reused.
        if (mPriceLength < 0)
        {
            Vector3 x = PriceTx.renderer.bounds.size;
            mPriceLength = x.z;
        }
        // Cost elements start past the label plus 1.25 text spacings.
        pos.z += mPriceLength + HeightTextSpacing * 1.25f;

        float iconSize = 0;
        bool isTM = true;
        // Layout the cost icons.
        if (CostTx[0].GetComponent<TextMesh>() == null)
        {
            // A cost element without a TextMesh is treated as an icon and offset by its renderer
            // extents; the money text made by DoCreatePrice takes the other branch and steps by
            // the font's character height.
            Vector3 extents = CostTx[0].GetComponentInChildren<Renderer>().bounds.extents;
            pos.z += extents.z * 0.925f;
            pos.x -= extents.x * 1.075f;
            iconSize = extents.z * 2.0f;
            isTM = false;
            TextMesh tm = PriceTx.GetComponent<TextMesh>();
            tm.text = "Price:";
        }
        else
        {
            float scale2 = MagnetMaker.Freezer.HintNoticePriceScale;
            float ch = PlayAreaConstants.GetFontHeights("Sans").CharacterHeight(scale2);
            iconSize = ch;

        }
        mMoneyCost.text = CostString;
        for (int i = 0; i < CostTx.Length; ++i)
        {
            Transform tx = CostTx[i];
            tx.localPosition = pos;
            if (i > 0 || !isTM)
            {
                tx.localRotation = Quaternion.Euler(CostIconRotation);
            }
            else
            {
                tx.localRotation = Quaternion.Euler(CostTextRotation);
            }
            // Each element moves z forward by its size plus half a text spacing.
            float d = iconSize + HeightTextSpacing * 0.5f;
            pos.z += d;
        }

        // The label and the cost elements retract together along positive x from MagnetBase,
        // taking 0.1 s each way.
        Transform[] all = new Transform[CostTx.Length+1];
        all[0] = PriceTx;
        for (int i = 0; i < CostTx.Length; ++i)
        {
            all[i + 1] = CostTx[i];
        }
        mRetractable = RetractableElement.CreateRetractableElement(all,
          MagnetBase, RetractableElement.RetractAxis.XAXIS,
          RetractableElement.RetractSign.POSITIVE, true);
        mRetractable.RetractTime = 0.1f;
        mRetractable.ShowTime = 0.1f;
    }

    public override float ItemSpacing
    {
        get
        {
            return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.BuyCoinSpacingSh);
        }
    }

    protected override void Update()
    {
        base.BorderedUpdate();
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
            // Elements are swapped only while fully retracted and idle, and only when the created
            // set does not match mPurchased.
            if (!mRetractable.Showing && !mRetractable.InTransit)
            {
                // Must be retracted, finally.
                if ((mPurchased && !purchaseCreated)
                  || (!mPurchased && !priceCreated))
                {
                    DestroyCostElements();
                    CreateCostElements();
                    PositionCostElements();
                }
            }
            // The purchased timer runs only while the element is not in transit; once it passes
            // PurchaseShowTime, Purchased is reset and the element retracts, after which the
            // branch above rebuilds the price.
            if (Purchased && !mRetractable.InTransit)
            {
                mPurchasedElapsed += Time.deltaTime;
                if (mPurchasedElapsed > PurchaseShowTime)
                {
                    // Time to hide "Purchased!".
                    TapResponse.ApplyTapResponse(MagnetBase.gameObject);
                    Purchased = false;
                    mRetractable.Showing = false;
                }
            }
        }
    }

    protected override bool CreateLaidOutDescription()
    {
        // Empty arrays, because this notice lays out no description; it still reports success.
        DescriptionTransforms = new Transform[0];
        DescriptionHolders = new Transform[0];
        DescriptionMats = new Material[0];
        mSinkHelpers = new SinkHelper[0];
        return true;
    }

    public override string CluePurchasedText
    {
        get { return "Purchasing..."; }
    }

    public override bool Purchased
    {
        get { return base.Purchased; }
        set
        {
            // Setting the same value is ignored, so the display timer restarts only on a real
            // change.
            if (mPurchased == value) return;
            base.Purchased = value;
            mPurchasedElapsed = 0;
        }
    }
    public override bool IsAffordable { get { return true; } }

    // Tap for purchasing.
    public override bool Tap(FingerHoldNotifier notifier)
    {
        // A tap during a pending purchase is refused, so one tap issues one Purchase call.
        if (Purchased) return false;
        TapResponse.ApplyTapResponse(MagnetBase.gameObject);  // Bounce.
        // Buy the coins.
        Purchased = true;
        BillingManager.Purchase(PurchaseId);
        return true;
    }

    private void _CoinsBought(MessageCoinsBought msg)
    {
        // Only a message for this notice's coin count fires the stars, and the busy time covers
        // their flight plus 0.1 s.
        if (msg.Coins != CoinCount) return;
        ShootingStars stars = PlayAreaConstants.Stars;
        if (stars != null)
        {
            Vector3 pos = Magnet.transform.position;
            stars.FireCollision(pos, pos.y, 1, stars.Stars, -1.0f);
            ParentList.MarkBusy(stars.timeToTarget + 0.1f);
        }
    }

    private void _RmtPurchaseComplete(MessageRmtPurchaseComplete msg)
    {
        // A completion without an item still clears Purchased, while one for another id leaves
        // this notice pending.
        if (msg.Item == null)
        {
            // Wasn't for us!
            Purchased = false;
            return;
        }
        if (msg.Item.Id == PurchaseId)
        {
            ShootingStars stars = PlayAreaConstants.Stars;
            if (stars != null)
            {
                Vector3 pos = Magnet.transform.position;  // coins fly from front of this magnet.
                stars.Fire(pos, 1);
                ParentList.MarkBusy(stars.timeToTarget + 0.1f);
            }
            Purchased = false;
        }
    }

    private void _RmtPurchaseCancelled(MessageRmtPurchaseCancelled msg)
    {
        // Same rule as for completion: no item, or a matching id, ends the pending state.
        if (msg.Item == null)
        {
            // Wasn't for us!
            Purchased = false;
            return;
        }
        if (msg.Item.Id == PurchaseId)
        {
            Purchased = false;
        }
    }

    private void _RmtPurchaseFailed(MessageRmtPurchaseFailed msg)
    {
        if (msg.Item == null)
        {
            // Wasn't for us!
            Purchased = false;
            return;
        }
        if (msg.Item.Id == PurchaseId)
        {
            Purchased = false;
        }
    }

    private void _RmtNotReady(MessageRmtNotReady msg)
    {
        // A not-ready message ends any pending purchase, whatever the item.
        Purchased = false;
    }
}
