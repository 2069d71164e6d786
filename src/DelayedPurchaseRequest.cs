using UnityEngine;

/// <summary>
/// A purchase the player could not afford, remembered while the buy-coins list is open. Once
/// coins arrive, Apply takes the player back to where that purchase was made.
/// </summary>
public class DelayedPurchaseRequest
{
    public enum PurchaseType
    {
        NONE,
        CLUE,
        HEART,
        STORE
    }

    /// <summary>
    /// How long after it is made a request may still be picked up by the buy-coins list opening.
    /// </summary>
    public static float ValidSeconds = 10f;

    protected PurchaseType mType;
    protected int mCoinCost;
    protected FreezerBuyCoinsList mList;
    protected float mRequestTime;

    /// <summary>
    /// coinCost is the price that was short; below 0 means unknown.
    /// </summary>
    public DelayedPurchaseRequest(PurchaseType pt, int coinCost, FreezerBuyCoinsList list)
    {
        mType = pt;
        mCoinCost = coinCost;
        mList = list;
        mRequestTime = Time.time;
    }

    public PurchaseType Type { get { return mType; } }

    public bool TimeValid
    {
        get { return Time.time - mRequestTime <= ValidSeconds; }
    }

    /// <summary>
    /// When the balance now covers the cost (or the cost is unknown), the buy-coins list hands the
    /// view back to the purchase that was waiting.
    /// </summary>
    public void Apply()
    {
        if (mCoinCost >= 0 && mCoinCost > BankManager.MoneyBalance) {
            return;
        }
        mList.TransitionView(this);
    }
}
