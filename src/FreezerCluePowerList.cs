/*
 * Shows a freezer list with a Back to Game magnet above a single clue power notice. Each
 * activation destroys the notice and creates a new one through LayoutMenu, while the back button
 * is created once and reused. The first back tap after a layout moves the freezer to the word hint
 * list. Later taps do nothing until the next layout.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Freezer list for showing the clue power notice
/// </summary>

public class FreezerCluePowerList : FreezerScrollableList
{
	public float BackToGameOffsetSh=5.0f;
    public FreezerCluePowerNotice ClueNotice;
    public Transform ClueNoticeTx;
    protected FreezerBorderedTextMagnet mBackToGameButton;
    
    public FridgeFreezerDisplayConnection DisplayConnect;
    
    public static string NAME = "CluePower";
    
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
		Messenger.Register(typeof(MessagePersistentHeartsChanged), gameObject);
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	public override void ClearList()
	{
		mItems = null;
		mFirstScrollApplied = false;
		mBusyTime = 0;
		PlayerScrollDistance = 0;
	}
	
	public override void OnListActivated()
    {
		// CreateMenuItems runs only while no notice exists, which is before the first layout.
		if (ClueNotice == null)
			CreateMenuItems();
		 
		DisplayConnect.OnFreezerActivated();
		
		LayoutMenu();
		
		if (mBackToGameButton)
		{
			mBackToGameButton.transform.localScale=Vector3.one;
		}
		
        base.OnListActivated();
    }
    
    public override void OnListDeactivated()
    {
        base.OnListDeactivated();
    }
    
	protected override void SetSpringPosition(float z)
	{
		base.SetSpringPosition(z);
	}
	

    public override void ActivateAllChildren()
    {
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
        mBackToGameButton.OverrideSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.HintSpacingSh);
        mBackToGameButton.OnMagnetTap = OnBackToGame;
        mBackToGameButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Create and setup all of the magnet items
	/// </summary>
	public void LayoutMenu()
	{
		// The back button and the clue notice.
		const int totalObjCount = 2;
	
		ClearList();
	 
		// Destroy receives the notice's GameObject, so the earlier notice object is
		// removed by this call.
		if (ClueNotice != null)
			Destroy(ClueNotice.gameObject);
		ClueNotice = Instantiate(MagnetMaker.Freezer.CluePowerNotice) as FreezerCluePowerNotice;
        ClueNotice.DoComponentGather();
        ClueNotice.name = "ClueNotice";
        ClueNoticeTx = ClueNotice.transform;

        FreezerScrollItem[] items = new FreezerScrollItem[totalObjCount];
        items[0] = mBackToGameButton;
        items[1] = ClueNotice;

        mAwaitingResults = true;
 
		// Starts the list at scroll zero with a zero range, then runs each item's
		// CompleteItemSetup.
		SetupList(items);
        SetToZero();
		mFirstScrollApplied = true;
		SetRanges(0, 0);

		foreach (FreezerScrollItem i in mItems)
		{
			i.CompleteItemSetup();
		}
	}
	#endregion

    #region event handlers
    private void OnResultsReceived()
    {
        mAwaitingResults = false;
    }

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
        // With no current freezer order, a back tap does nothing.
        if (FreezerInputHandler.CurOrder == null)
            return;

        FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
    }
    #endregion

    #region flares

    /// <summary>
    /// After a one-second wait, checks once per frame until the button is active in the hierarchy
    /// or the list is inactive, then flares only if the list is still active.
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
}
