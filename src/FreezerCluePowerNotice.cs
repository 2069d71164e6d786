/*
 * Sells a clue power-up for coins as a freezer hint notice. It builds a "Price:" label, a coin
 * icon and one cost text, lays them out in a line along z beside the magnet, and wraps them in a
 * retractable element that Update shows or hides. A tap that the balance cannot cover opens a
 * buy-coins interrupt and punches the bank. Otherwise the tap subtracts the price, fires stars,
 * adds clue power and sets Purchased. Update then times the purchased display, clears Purchased
 * after PurchaseShowTime and rebuilds the elements for the current state once the element is fully
 * retracted.
 */
#define _DEBUG

using UnityEngine;

public class FreezerCluePowerNotice : FreezerHintNotice
{
	private TextMesh mMoneyCost;

    public int MoneyCost
    {
        // The price is read live from HeartManager.Clues on every access, so the label, the
        // affordability check and the charge all use the current value.
        get { return HeartManager.Clues.PowerPurchasePrice; }
    }

    public float PurchaseShowTime;

    /// <summary>
    /// Seconds spent in the purchased state; the Purchased setter resets it to zero on every real
    /// change.
    /// </summary>
    private float mPurchasedElapsed;
    public Transform CoinTx;

    protected override void Start()
    {
        base.Start();
    }
    
    protected override void OnEnable()
    {
        // Clearing Purchased before base.OnEnable makes a re-enabled notice start from the price
        // state rather than a leftover purchased state.
        Purchased = false;
        base.OnEnable();
        if (null == mController) mController = GetComponentInChildren<MagnetController>();
        // A flare is acquired only when a HeartManager exists and the player has no persistent
        // hearts left.
        if (null != HeartManager.instance && HeartManager.PersistentHeartCount <= 0)
        {
            AcquireFlare();
        }
		Tx.localScale = Vector3.one;
    }

    protected override void CreateCostElements()
    {
        // Records the price these elements were built for.
        mOldCost = MoneyCost;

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
        Vector3 magnetExtents = 0.5f * Magnet.magnetSize;
        // The first line starts at the magnet's left edge in x, at the text height offset in y,
        // and two text spacings in from the near z edge; it is then pushed further left by
        // WidthTextSpacing.
        Vector3 firstLinePos = new Vector3(-magnetExtents.x, PlayAreaConstants.MagnetTextOffset, -magnetExtents.z + HeightTextSpacing * 2);

        firstLinePos.x -= WidthTextSpacing;

        if (!Purchased)
        {
            Asserts.Assert(null != PriceTx);
            PositionPrice(firstLinePos);
        }
        else
        {
            Asserts.Assert(null != mPurchasedText);
            PositionPurchased(firstLinePos);
        }
    }

    protected override void DoCreatePrice()
    {
        PriceTx = Object.Instantiate(MagnetMaker.SansBoldBlack) as Transform;
        PriceTx.localRotation = Quaternion.Euler(CostTextRotation);

        var textMesh = PriceTx.GetComponent<TextMesh>();
        textMesh.anchor = TextAnchor.LowerLeft;
        textMesh.text = "Price:";


        // Only one cost text is made, so mMoneyCost ends up pointing at that single TextMesh.
        const int NUM_COSTS = 1;
        var costTransforms = new Transform[NUM_COSTS];
        var scale = MagnetMaker.Freezer.HintNoticePriceScale;
        for (var i = 0; i < NUM_COSTS; i++)
        {
            costTransforms[i] = Object.Instantiate(MagnetMaker.SansBlack) as Transform;
            costTransforms[i].localScale = new Vector3(scale, scale, scale);
			mMoneyCost = costTransforms[i].GetComponent<TextMesh>();
			mMoneyCost.anchor = TextAnchor.LowerLeft;
        }

		// The coin icon is kept apart from CostTx; PositionPrice places it between the label and
		// the cost and adds it to the retractable list.
		CoinTx = Object.Instantiate(BankManager.instance.CoinPrefabTx) as Transform;
		CoinTx.localScale = new Vector3(0.65f, 0.65f, 0.65f);


        CostTx = costTransforms;
    }

    protected override void PositionPrice(Vector3 posOffset)
    {
        PriceTx.localPosition = posOffset;
        var scale = MagnetMaker.Freezer.HintNoticePriceScale;
        PriceTx.localScale = new Vector3(scale, scale, scale);

        if (null == CostTx || CostTx.Length == 0)
        {
            Debug.LogError("No cost elements to position");
            return;
        }

        var offset = PriceTx.localPosition;
        // A negative mPriceLength means the label has not been measured yet; it is measured once
        // from the renderer's z size and then reused.
        if (mPriceLength < 0f)
        {
            var priceBounds = PriceTx.renderer.bounds.size;
            mPriceLength = priceBounds.z;
        }

        // The cost line begins past the label's length plus 1.25 text spacings.
        offset.z += mPriceLength + HeightTextSpacing * 1.25f;
        float textHeights = 0;
        var costIsText = true;

        // This branch is for a cost element with no TextMesh, i.e. an icon. Its renderer extents
        // set the offset and line height, and costIsText becomes false so it gets
        // CostIconRotation below.
        if (null == CostTx[0].GetComponent<TextMesh>())
        {
            var costBounds = CostTx[0].GetComponentInChildren<Renderer>().bounds.extents;
            
            offset.z += costBounds.z * 0.925f;
            offset.x -= costBounds.x * 1.075f;

            textHeights = costBounds.z * 2;

            costIsText = false;
            var priceText = PriceTx.GetComponent<TextMesh>();
            priceText.text = string.Format("Price:", MoneyCost);
        }
        else
        {
            var scale2 = MagnetMaker.Freezer.HintNoticePriceScale;
            // For text, the line height is the Sans character height at the price scale.
            var fontHeight = PlayAreaConstants.GetFontHeights("Sans").CharacterHeight(scale2);
            textHeights = fontHeight;
        }
		// The coin is centred half its scale past the current offset, and then the offset moves on
		// by its full scale, so with scale 0.65 the coin centre sits 0.325 along z and the cost
		// text starts 0.65 along.
		Vector3 coinOffset = offset;
		coinOffset.x -= CoinTx.localScale.x * 0.5f;
		coinOffset.z += CoinTx.localScale.z * 0.5f;
		CoinTx.localPosition = coinOffset;

		offset.z += CoinTx.localScale.z;

        var cost = MoneyCost;
        Cost = cost;
        // "{0:n0}" gives group separators and no decimals, so 12500 shows as "12,500" under an
        // en-US culture.
        mMoneyCost.text = string.Format("{0:n0}", cost);

        for (var i = 0; i < CostTx.Length; ++i)
        {
            var costTx = CostTx[i];
            costTx.localPosition = offset;

            // The first element gets the text rotation unless it is an icon; every later element
            // gets the icon rotation.
            if (i > 0 || !costIsText)
            {
                costTx.localRotation = Quaternion.Euler(CostIconRotation);
            }
            else
            {
                costTx.localRotation = Quaternion.Euler(CostTextRotation);
            }

            // Each element moves the next one along z by its line height plus half a text spacing.
            float offsetSpacing = textHeights + (HeightTextSpacing * 0.5f);
            offset.z += offsetSpacing;
        }


        // The order is label, coin, then cost elements; all of them retract together along
        // positive x, with 0.1 s to show or retract.
        var transformList = new Transform[CostTx.Length + 2];
        transformList[0] = PriceTx;
		transformList[1] = CoinTx;

        for (var i = 0; i < CostTx.Length; ++i)
        {
            transformList[i + 2] = CostTx[i];
        }

        mRetractable = RetractableElement.CreateRetractableElement(transformList, MagnetBase, RetractableElement.RetractAxis.XAXIS, RetractableElement.RetractSign.POSITIVE, true);
        mRetractable.RetractTime = .1f;
        mRetractable.ShowTime = .1f;
    }

    public override float ItemSpacing
    {
        get { return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.HintSpacingSh); }
    }

    protected override void Update()
    {
        BorderedUpdate();
        if (null != mRetractable)
        {
            // The element is shown while either the purchased or the price flag wants it, and
            // hidden once neither does.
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

            // Elements are swapped only while fully hidden and not moving, and only when the set
            // for the current Purchased state has not been created yet.
            if(!mRetractable.Showing && !mRetractable.InTransit)
            {
                if((mPurchased && !purchaseCreated) ||
                    (!mPurchased && !priceCreated))
                {
                    DestroyCostElements(); 
                    CreateCostElements();
                    PositionCostElements();
                }
            }

            // The purchased timer runs only when the element is not in transit, so the show
            // animation does not eat into PurchaseShowTime.
            if(Purchased && !mRetractable.InTransit)
            {
                mPurchasedElapsed += Time.deltaTime;

                if(mPurchasedElapsed > PurchaseShowTime)
                {
                    TapResponse.ApplyTapResponse(MagnetBase.gameObject);
                    // Clearing Purchased and hiding here lets a later Update, once the element has
                    // retracted, rebuild the price elements.
                    Purchased = false;
                    mRetractable.Showing = false;
                }
            }
        }

        return;
    }

    protected override bool CreateLaidOutDescription()
    {
        // Empty arrays give this notice no description content.
        DescriptionTransforms = new Transform[0];
        DescriptionHolders = new Transform[0];
        DescriptionMats = new Material[0];
        mSinkHelpers = new SinkHelper[0];
        return true;
    }

    public override string CluePurchasedText { get { return "Purchased!"; } }

    public override bool Purchased
    {
        get { return base.Purchased; }
        set
        {
            // Setting the same value again returns early, so the timer is not restarted.
            if(mPurchased == value) return;

            base.Purchased = value;
            mPurchasedElapsed = 0;
        }
    }

    public override bool IsAffordable
    {
        get
        {
            var price = MoneyCost;
            // A price equal to the balance counts as affordable.
            return price <= BankManager.MoneyBalance;
        }
    }

    public override bool Tap(FingerHoldNotifier notifier)
    {
        // Taps are ignored while the purchase confirmation is shown.
        if(Purchased)
        {
            return false;
        }

        if(!IsAffordable)
        {
            HeartManager.instance.DoBuyCoinsInterrupt(DelayedPurchaseRequest.PurchaseType.CLUE, MoneyCost);
			BankManager.instance.StoreBank.PunchBank(true, 2f);
			return false;
        }

		int money = MoneyCost;
        // The money is taken before any effect or power is granted.
        BankManager.SubtractMoney(money);

        // "purchase" clues.
        ShootingStars stars = PlayAreaConstants.Stars;
        if (null != stars)
        {
            Vector3 target = Magnet.transform.position;
            stars.FireCollision(target, target.y, 1, stars.Stars, -1, true);
            // The parent list is marked busy for the stars' flight time plus 0.1 s.
            ParentList.MarkBusy(stars.timeToTarget + 0.1f);
        }

        HeartManager.Clues.AddPower(HeartManager.Clues.PowerPurchaseAmount);
		// Setting Purchased resets mPurchasedElapsed; Update swaps to the purchased elements after
		// the price retracts.
		Purchased = true;
        AudioMixer.Play("PurchaseChime");
        new MessageBounceCluePower(1);
        TapResponse.ApplyTapResponse(MagnetBase.gameObject);
        notifier.OnHoldComplete(this);
        ClearInstructions();
        return true;
    }
}
