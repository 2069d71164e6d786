/*
 * Builds the layout of one freezer store list from the items the store hands out for the current
 * screen. Start subscribes to MessageStoreReady, whose handler registers the list with
 * StoreManager.Freezer and takes the returned index into its name. OnListActivated asks the store
 * for items and passes them to SetupList. SetupList stacks the items along z with gaps, centres
 * the stack on zero, and sets up each item's freezer sink. When a done button is requested, it
 * must be the last item; it is left out of the stack and pinned near the bottom of the play area.
 */
using UnityEngine;

public class FreezerBaseStoreList : FreezerScrollableList
{
    /// <summary>
    /// Index returned by StoreManager.Freezer.RegisterList in _StoreReady; it is also appended to
    /// the GameObject name.
    /// </summary>
    private int mRepositoryIndex;

    /// <summary>
    /// Item count at which SetupList doubles every spacing. The count is taken from Items, so a
    /// done button counts toward it.
    /// </summary>
    private const int KTL_POWERS_LIST_LEN = 2;
    
	public static string NAME = "StoreList";
    public int RepositoryIndex { get { return mRepositoryIndex; } }
    
    public override float TransitOutBusyTime { get { return StoreManager.FreezerSink.TransitOutTime; } }
    public override float TransitInBusyTime  { get { return StoreManager.FreezerSink.TransitInTime; } }
    
	/// <summary>
	/// The list starts unavailable and unscrollable.
	/// </summary>
	protected virtual void Awake()
	{
		Available = false;
		ScrollingEnabled = false;
	}
	
	protected override void Start()
	{
		base.Start();
		
		Messenger.Register( typeof(MessageStoreReady), this.gameObject ); // Get the notification to connect to the Repository
	}
	
	protected override void Update()
	{
		base.Update();
	}

    /// <summary>
    /// Only drops the item array and resets scroll state; the items themselves are not detached or
    /// destroyed here.
    /// </summary>
    public override void ClearList()
    {
        mItems = null;
        mFirstScrollApplied = false;
        mBusyTime = 0.0f;
        PlayerScrollDistance = 0.0f;
    }

    public override void OnListActivated()
    {
        base.OnListActivated();
        AssembleListForView();
    }

    public override void OnListDeactivated()
    {
        base.OnListDeactivated();
    }

    protected override void SetSpringPosition( float z )
    {
        base.SetSpringPosition( z );
    }

	// params is an object we can read through the FingerHoldNotifier
	public override void OnHoldComplete( object param )
	{
		base.OnHoldComplete( param );
        // Any parameter that is not a FreezerEligibleWord logs an error and returns.
        FreezerEligibleWord wp = param as FreezerEligibleWord;
        if ( wp == null )
        {
            Debug.LogError("Passed non-string input parameter");
            return;
        }
	}
    
    #region Messaging
    /// <summary>
    /// For example, an index of 2 from RegisterList renames the list "StoreList2".
    /// </summary>
    private void _StoreReady( MessageStoreReady msg )
    {
        mRepositoryIndex = StoreManager.Freezer.RegisterList( this );
        name = NAME + mRepositoryIndex;
    }
    #endregion

    public void AssembleListForView()
    {
        StoreScreen screen = StoreManager.Screen;
        // Only the BANK, CLUES and POWERS screens reserve their last item for a done button.
        bool includesDoneButton = screen == StoreScreen.BANK
            || screen == StoreScreen.CLUES
            || screen == StoreScreen.POWERS;
        
        this.AssembleListForView( StoreManager.Screen, includesDoneButton );
    }

    public void AssembleListForView( StoreScreen screen, bool includesDoneButton )
    {
        bool highlit = true;
        // With no selected item, items are requested highlit; otherwise the flag follows the
        // selection's Equipped state.
        if ( StoreManager.SelectedItem != null )
            highlit = StoreManager.SelectedItem.Equipped;

        FreezerScrollItem[] listItems = StoreManager.Freezer.GetResources( StoreManager.Screen, highlit );
		this.SetupList( listItems, includesDoneButton );
    }
    
    protected float SetupList( FreezerScrollItem[] listItems, bool includesDoneButton, 
        Transform overrideItemParent = null )
    {
        // mItems is replaced even when the new array is null or empty; in that case nothing is
        // laid out and 0 is returned.
        mItems = listItems;

		if ( listItems == null || listItems.Length == 0 )
			return 0f;

        int nItems = listItems.Length;
        float[] wordZs = new float[ nItems ];
        float maxX = 0f, zTotal = 0f;
        Transform parent = this.transform;
		float zMaxIncludingGutter = 0;
		float spacingFromPreviousStep = 0f;
		float maxItemHeight = 0f;
		Transform itemParent = overrideItemParent == null ? parent : overrideItemParent;
		
		// When a done button is present, the last entry is left out of the stack and placed
		// separately below.
		int limit = includesDoneButton ? Items.Length - 1 : Items.Length;
        for ( int i = 0; i < limit; i++ )
        {
			FreezerScrollItem listItem = listItems[ i ];
            float desiredSpacing = listItem.ItemSpacing;
            if ( Items.Length == KTL_POWERS_LIST_LEN )  // Widely spaced out
                desiredSpacing *= 2.0f;

            if ( i > 0 )
	            zMaxIncludingGutter += Mathf.Max( desiredSpacing, spacingFromPreviousStep );

            Vector3 wordBounds = listItem.GetBounds().size;
            maxX = Mathf.Max( maxX, wordBounds.x );
            maxItemHeight = Mathf.Max( maxItemHeight, wordBounds.z );

            zTotal += wordBounds.z;
	        
            listItem.ItemTx.parent = itemParent;
            // Records the item centre measured from the top of the stack, then advances past the
            // item's full depth.
            wordZs[ i ] = zMaxIncludingGutter + wordBounds.z*0.5f;
            zMaxIncludingGutter += wordBounds.z;
            
            spacingFromPreviousStep = desiredSpacing;
        }

		// Worked example with two items of depth 1 and a gap of 0.5: the centres are 0.5 and 2.0
		// and the total is 2.5, so midListLength is 1.25.
		float midListLength = zMaxIncludingGutter * 0.5f;
        FreezerPlainMagnet doneButton = null;
        float option2Shift = 0.0f;
        if ( includesDoneButton )
        {
            // The done button is read as the last array entry. If it is not a FreezerPlainMagnet,
            // an error is logged, no shift is applied, and it is never placed.
            doneButton = listItems[listItems.Length-1] as FreezerPlainMagnet;
            if ( doneButton == null )
                Debug.LogError( "Inappropriate setup of FreezerBaseStoreList without done button!" );
            else
                option2Shift = doneButton.magnetHeight*0.75f;
        }

		// Now clean up those visuals.
        for ( int i = 0; i < limit; i++ )
        {
            FreezerScrollItem fsi = listItems[i]; 
            // Flips the stack so it is centred on zero. With the numbers above, the items land at
            // z 0.75 and -0.75, each raised by option2Shift.
            float z = midListLength - wordZs[ i ] + option2Shift;
            // An item that was set up before is renormalized before it is reattached and
            // repositioned.
            if ( fsi.isSetupComplete )
                fsi.RenormalizeToInterfacePosition();
            fsi.AttachToList( this );
            fsi.PlaceAtZ( z );
            fsi.CompleteItemSetup();
            StandardFreezerSink sink = fsi.SinkAnim as StandardFreezerSink;
            sink.Setup(PlayAreaConstants.instance.FreezerGeometry, fsi, fsi.GetBounds().extents,
                StoreManager.FreezerSink, PlayAreaConstants.FreezerProps.AngleOfTilt, fsi );
            FreezerInterfaceItem ifaceItem = fsi as FreezerInterfaceItem;
            // Interface items are also given the shared freezer sink, in addition to the
            // StandardFreezerSink setup above.
            if ( ifaceItem != null )
                ifaceItem.SetupSink( StoreManager.FreezerSink );
        }

        const float down = 0.5f;
        float hiLenDiv2 = PlayAreaConstants.playAreaHeight * down;

        if ( doneButton != null )
        {           
            // The bottom edge is at -half the play-area height. Adding 3 × 0.75 × magnetHeight
            // raises the button 2.25 magnet heights. For example, a height of 10 and a
            // magnetHeight of 1 give z = -2.75.
            float z = -hiLenDiv2 + option2Shift*3.0f; 
            // The done button always goes under the list itself, even when overrideItemParent is
            // given.
            doneButton.ItemTx.parent = parent;
            if ( doneButton.isSetupComplete )
                doneButton.RenormalizeToInterfacePosition();
            doneButton.AttachToList( this );
            doneButton.PlaceAtZ( z );
            doneButton.CompleteItemSetup();
            StandardFreezerSink sink = doneButton.SinkAnim as StandardFreezerSink;
            sink.Setup(PlayAreaConstants.instance.FreezerGeometry, doneButton,
                doneButton.GetBounds().extents,
                StoreManager.FreezerSink, PlayAreaConstants.FreezerProps.AngleOfTilt, doneButton );
        }
		
		SetRanges( 0.0f, 0.0f );
		
		SetToCenter();
        
        OnListItemsSetup();
		
		// Returns the stacked length including gaps; the done button is not counted.
		return zMaxIncludingGutter; 
	}
}
