/*
 * Shows a scrollable freezer list with a Back to Game magnet and two coin-purchase notices, and
 * keeps a pending DelayedPurchaseRequest while a real-money purchase is under way. Each activation
 * rebuilds the notices through LayoutMenu and registers their purchase ids and coin counts with
 * BankManager. DelayedRequestSetup stores a request. A purchase-complete message applies it one
 * frame later. Cancel, failure and not-ready messages drop it, and the last two also spawn an
 * instruction prefab. mAwaitingResults lets the back button route away once per layout.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Freezer coin buy list for letting the player buy coins
/// </summary>

public class FreezerBuyCoinsList : FreezerScrollableList
{
    public FreezerBuyCoinsNotice[] BuyCoins;
    public Transform[] ClueNoticeTx;
    protected FreezerBorderedTextMagnet mBackToGameButton;

    public FridgeFreezerDisplayConnection DisplayConnect;

    /// <summary>
    /// Request to carry out after a successful purchase. It is cleared on deactivation, on every
    /// purchase outcome message, and on activation when its TimeValid check fails.
    /// </summary>
    public DelayedPurchaseRequest PurchaseRequest;
	public RmtPurchaseInstruction RmtFailInstruction;
	public RmtPurchaseInstruction RmtConnectionFailInstruction;

    public static string NAME = "BuyCoins";

    /// <summary>
    /// Set by LayoutMenu and cleared by any back tap, so only the first tap after a layout calls
    /// DoBackToGame.
    /// </summary>
    protected bool mAwaitingResults;

    #region freezer overrides
    protected void Awake()
    {
        name = NAME;
        Available = false;
    }

    protected override void Start()
    {
        base.Start();

		// These four message types match the parameter types of the handlers in the message
		// handlers region.
		Messenger.Register(typeof(MessageRmtPurchaseComplete), gameObject);
		Messenger.Register(typeof(MessageRmtPurchaseCancelled), gameObject);
		Messenger.Register(typeof(MessageRmtPurchaseFailed), gameObject);
		Messenger.Register(typeof(MessageRmtNotReady), gameObject);
    }
    
    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Resets scroll bookkeeping only. No item objects are destroyed here; LayoutMenu destroys the
    /// old notices itself.
    /// </summary>
    public override void ClearList()
    {
        mItems = null;
        mFirstScrollApplied = false;
        mBusyTime = 0;
        PlayerScrollDistance = 0;
    }
    
    public override void OnListActivated()
    {
		// The back button is built once and reused, while LayoutMenu rebuilds the notices on every
		// activation.
		if (mBackToGameButton == null)
			CreateMenuItems();

        DisplayConnect.OnFreezerActivated();

		LayoutMenu();
		
		if (mBackToGameButton)
		{
			mBackToGameButton.transform.localScale=Vector3.one;
		}

        // A request whose TimeValid check fails is dropped, so a later purchase completion cannot
        // apply it.
        if (PurchaseRequest != null && !PurchaseRequest.TimeValid)
        {
            PurchaseRequest = null;
        }

        base.OnListActivated();
    }

    public override void OnListDeactivated()
    {
        base.OnListDeactivated();

        PurchaseRequest = null;
    }

    protected override void SetSpringPosition(float z)
    {
        base.SetSpringPosition(z);
    }
    

    /// <summary>
    /// Left empty, so this list does nothing when asked to activate all its children.
    /// </summary>
    public override void ActivateAllChildren()
    {
    }

    /// <summary>
    /// Replaces any earlier pending request and passes this list to the new request's constructor.
    /// </summary>
    public void DelayedRequestSetup(DelayedPurchaseRequest.PurchaseType pt, int coinCost)
    {
        PurchaseRequest = new DelayedPurchaseRequest(pt, coinCost, this);
    }

    public override void OnHoldComplete(System.Object param)
    {
        base.OnHoldComplete(param);
    }

    #endregion
    #region magnet menu setup and layout
    public void CreateMenuItems()
    {
        mBackToGameButton=FreezerBorderedTextMagnet.CreateInstance("Back to Game", MagnetMaker.Freezer.RedMagnet, MagnetMaker.SansBoldBlack);
        mBackToGameButton.OverrideSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.BuyCoinSpacingSh);
        mBackToGameButton.OnMagnetTap = OnBackToGame;
        mBackToGameButton.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Create and setup all of the magnet items
    /// </summary>
    public void LayoutMenu()
    {
        const int totalObjCount = 3;

        ClearList();

        // Notices from the previous layout are destroyed before new ones are made, so repeated
        // activations do not leave old copies behind.
        if (BuyCoins != null)
        {
            foreach (FreezerBuyCoinsNotice cn in BuyCoins)
                Destroy(cn.gameObject);
            BuyCoins = null;
        }
        // Uses the first two prefabs in MagnetMaker.Freezer.BuyCoinsNotices. ClueNoticeTx holds
        // each notice's transform at the same index.
        int buyCoinCount = 2;
        BuyCoins = new FreezerBuyCoinsNotice[buyCoinCount];
        ClueNoticeTx = new Transform[buyCoinCount];
        
        for (int i = 0; i < buyCoinCount; ++i)
        {
            BuyCoins[i] = Instantiate(MagnetMaker.Freezer.BuyCoinsNotices[i]) as FreezerBuyCoinsNotice;
            BuyCoins[i].DoComponentGather();
            BuyCoins[i].name = "ClueNotice";
            ClueNoticeTx[i] = BuyCoins[i].transform;
        }

        FreezerScrollItem[] items = new FreezerScrollItem[totalObjCount];
        items[0] = mBackToGameButton;
        items[1] = BuyCoins[0];
        items[2] = BuyCoins[1];

        // A missing item is only logged by its slot, for example '0 is null' when the back button
        // was never created; setup still continues.
        for (int i = 0; i < items.Length; ++i)
        {
            if (items[i] == null)
                Debug.LogWarning(i + " is null");
        }

        mAwaitingResults = true;

        SetupList(items);
        // Starts the list at scroll zero with a zero range, and marks the first scroll as already
        // applied.
        SetToZero();
        mFirstScrollApplied = true;
        SetRanges(0, 0);

        foreach (FreezerScrollItem i in mItems)
        {
            i.CompleteItemSetup();
        }
        
        // Runs on every layout, so BankManager receives each notice's purchase id and coin count
        // again each time the list is activated.
        foreach (FreezerBuyCoinsNotice cn in BuyCoins)
            BankManager.instance.AddCoinPurchase(cn.PurchaseId, cn.CoinCount);
    }
    #endregion

    #region event handlers
    private void OnResultsReceived()
    {
        mAwaitingResults = false;
    }

    /// <summary>
    /// The first tap after a layout routes back. Every tap clears mAwaitingResults, so further taps
    /// do nothing until LayoutMenu sets it again.
    /// </summary>
    private void OnBackToGame(System.Object o)
    {
        if (mAwaitingResults)
        {
            DoBackToGame();
        }
        OnResultsReceived();
    }

    private void DoBackToGame()
    {
        if (FreezerInputHandler.CurOrder == null)
            return;

        if (StoreManager.isViewing)
        {
            // order us back to a clearer order, so we don't end up back in Scratch on the return
            FreezerInputHandler.OrderClear();

            StoreManager.PerformStoreTransition();
        }
        else
        {
            // Outside the store, the freezer moves to the word hint list instead.
            FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
        }
    }
    #endregion
	
	#region flares
	
	/// <summary>
	/// Waits one second, then checks once per frame until the back button is active in the
	/// hierarchy or this list stops being active. The flare is acquired only if the list is still
	/// active.
	/// </summary>
	System.Collections.IEnumerator DelayedFlareEnable()
	{
		yield return new WaitForSeconds(1.0f);
		while (!mBackToGameButton.gameObject.activeInHierarchy && isActive)
		{
			yield return new WaitForEndOfFrame();
		}
		if (isActive)
			mBackToGameButton.DoFlareAcquire();
	}
	#endregion
    #region view transitions
    public void TransitionView(DelayedPurchaseRequest req)
    {
        StartCoroutine(DoTransitionView(req));
    }

    /// <summary>
    /// A NONE request ends at once. Any other type waits 0.75 s and then does nothing if the list
    /// is busy at that moment.
    /// </summary>
    public System.Collections.IEnumerator DoTransitionView(DelayedPurchaseRequest req)
    {
        if (req.Type == global::DelayedPurchaseRequest.PurchaseType.NONE)
            yield break;

        yield return new WaitForSeconds(0.75f);
        
        if (isBusy)
            yield break;

        Debug.LogWarning("Transition view to " + req.Type);


        // CLUE and HEART hand off to HeartManager interrupts, and STORE to the store transition;
        // any other type is only logged.
        if (req.Type == global::DelayedPurchaseRequest.PurchaseType.CLUE)
        {
            HeartManager.instance.DoCluePurchaseInterrupt();
        }
        else if (req.Type == global::DelayedPurchaseRequest.PurchaseType.HEART)
        {
            HeartManager.instance.DoNoHeartInterrupt();
        }
        else if (req.Type == global::DelayedPurchaseRequest.PurchaseType.STORE)
        {
            StoreManager.PerformStoreTransition();
        }
    }

    #endregion
    #region message handlers
    /// <summary>
    /// The request is passed to the coroutine before the field is cleared, so it is still applied.
    /// A completion with no pending request is ignored.
    /// </summary>
    private void _RmtPurchaseComplete(MessageRmtPurchaseComplete msg)
    {
        if (PurchaseRequest != null)
        {
            StartCoroutine(CheckApplication(PurchaseRequest));
            PurchaseRequest = null;
        }
    }
    private void _RmtPurchaseCancelled(MessageRmtPurchaseCancelled msg)
    {
        PurchaseRequest = null;
    }
    private void _RmtPurchaseFailed(MessageRmtPurchaseFailed msg)
    {
        PurchaseRequest = null;

        // The new instruction is attached to the current game flow. If the instantiated object is
        // not an RmtPurchaseInstruction, the cast yields null and nothing more happens.
        RmtPurchaseInstruction instruction = Instantiate(RmtFailInstruction) as RmtPurchaseInstruction;
        if (instruction != null)
            instruction.FlowParent = GameStateManager.GameFlow.CurFlow;
    }

    private void _RmtNotReady(MessageRmtNotReady msg)
    {
        PurchaseRequest = null;

        RmtPurchaseInstruction instruction = Instantiate(RmtConnectionFailInstruction) as RmtPurchaseInstruction;
        if (instruction != null)
            instruction.FlowParent = GameStateManager.GameFlow.CurFlow;
    }

    /// <summary>
    /// Apply runs at the end of the frame after the completion message, not inside the message
    /// handler.
    /// </summary>
    private IEnumerator CheckApplication(DelayedPurchaseRequest dpr)
    {
        yield return new WaitForEndOfFrame();
        if (dpr != null)
            dpr.Apply();
    }

    #endregion
}
