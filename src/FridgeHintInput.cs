/*
 * Routes touches over the freezer hint area. Finger down picks a clickable object, and drags and
 * holds are passed on to it. Taps wait until Update, so a horizontal swipe in the same frame can
 * cancel them, and left or right swipes ask the hint listener for the next or previous hint. One
 * static instance also answers layout queries for the hint title, body and icon, keeps two
 * alternating HintUrl objects and clears hint state when the game ends. The collider's original
 * bounds are saved in Awake so the collider can be switched between the whole fridge and the hint
 * area.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Input handler for the freezer hint state.
/// </summary>
public class FridgeHintInput : SwipeableInputHandler, FingerHoldNotifier, HeartPositionListener
{

    #region Members

    /// <summary>
    /// Set by the first Awake, and any later copy destroys its own game object, so every static
    /// accessor below reads this one object and needs it to have awoken.
    /// </summary>
    public static FridgeHintInput instance;

    /// <summary>
    /// One finger is press-and-holding.
    /// If the finger drags to another option, after
    /// user notification (Dequeue callback), the desired
    /// object is shown, and it is considered notified for
    /// the duration, so the next timer is prolonged.
    /// </summary>
    public float DragHeldNextNotifyTimeCoeff;
    
    /// <summary>
    /// True once NotifyHoldBegin got a holdable to accept the hold. It stops the tap check on
    /// finger up and gates EndHold in NotifyHoldEnd, which clears it along with ResetGestures.
    /// </summary>
    private bool			    mHeldNotified;
    
    //Width and stuff
    public BoxCollider FridgeCollider;
    
    /// <summary>
    /// World-space rectangle of the collider in the x/z plane, built once in Awake, so the Rect's y
    /// values hold world z; the Area properties read it.
    /// </summary>
    public Rect	HintAreaDimensions;
    
    // Common input
    public float		YDeadZonePixels = 20f;
    public float		XDeadZonePixels = 30f;
    
    public float YDeadZoneSh = 20f;         //Should be the same for both, if they match

    public float XDeadZoneSh = 30f; 
    
    /// <summary>
    /// Screen-height units, turned into world units by ShToWorld and added above AreaBottom to give
    /// HintPresoBottom.
    /// </summary>
    public float BottomSpacingSh = 15f;
    
    public FridgeHintIconRegion HintIcon;
    
    public PuzzleTitlePanel PuzzleTitle;
    
    /// <summary>
    /// Always 0 or 1, flipped with XOR so the two URL objects take turns.
    /// </summary>
    private int mActiveUrl;
    /// <summary>
    /// Null until DoUrlCreation runs after heart positions are known; ClearUrls checks for that,
    /// but CurUrl and NextUrl index it directly.
    /// </summary>
    private HintUrl[] mUrls;
    
    public Transform HintPresentationParent;
    public Transform HintMagnetParent;
    public FridgeHintListener HListener;

    public bool ShowUrls = true;

    /// <summary>
    /// Set by ReceiveSwipe when a horizontal swipe was handled; Update reads it to drop a pending
    /// tap from the same frame, then clears it.
    /// </summary>
    protected bool              mSwipeReceived;
    /// <summary>
    /// Set by drag begin and drag move; if a drag is under way and no move arrived this frame,
    /// Update queues a zero sample so the swipe queue sees the finger at rest.
    /// </summary>
    protected bool              mDragReceived;
    
    /// <summary>
    /// Collider-local center and size saved in Awake, so RestoreToHintBounds can undo FillScreen.
    /// </summary>
    protected Bounds HintAreaColliderBounds;
    
    protected bool mFullScreen;

    /// <summary>
    /// Checked at the start of the finger and drag handlers only; the swipe and pinch handlers run
    /// regardless.
    /// </summary>
    private bool mInputEnabled = true;

	#endregion

    #region Properties

    public float AreaLeft   { get { return HintAreaDimensions.xMin; } }
    public float AreaRight  { get { return HintAreaDimensions.xMax; } }
    public float AreaTop    { get { return HintAreaDimensions.yMax; } }
    public float AreaBottom { get { return HintAreaDimensions.yMin; } }

    public float AreaWidth  { get { return HintAreaDimensions.xMax - HintAreaDimensions.xMin; } }
    public float AreaHeight { get { return HintAreaDimensions.yMax - HintAreaDimensions.yMin; } }

    /// <summary>
    /// Only the missing instance gives null here; MaxHintBodyLines and _EndCurrentGame use the
    /// result without checking it.
    /// </summary>
    public static FridgeHintIconRegion Icons { get { return instance == null ? null : instance.HintIcon; } }

    public void MakeInteractive()
    {
        FridgeFreezerInput.MakeInteractive( this, FridgeFreezerInput.INTERACTIVE_LAYER.ALL_GESTURES );
    }

    public void MakeNonInteractive()
    {
        FridgeFreezerInput.RemoveInteractivity( this );
    }

    public bool IsInteractive()
    {
        return FridgeFreezerInput.IsInteractive( this );
    }

    /// <summary>
    /// Counts the body lines that fit between the icon's bottom and the URL's top, using the full
    /// SerifSpaced font height times the body text scale. For example, 3.0 world units of space at
    /// 0.4 per line gives 7 lines. One line or fewer asserts and falls back to the configured
    /// MaxBodyLines.
    /// </summary>
    public static int MaxHintBodyLines
    {
        get
        {
            float bodyTop = Icons.IconBottom;
            float bodyBottom = HintUrl.UrlTop;

            FontHeights consts = PlayAreaConstants.GetFontHeights ("SerifSpaced");

            float objScale = MagnetMaker.FridgeHint.BodyTextScale;

            float lineH = consts.FullHeight * objScale;

            float height = bodyTop - bodyBottom;

            int maxLines = (int)(height / lineH);

            if (maxLines <= 1)
            {
                Asserts.Assert( false );
                return MagnetMaker.FridgeHint.MaxBodyLines;
            }

            return maxLines;
        }
    }

    /// <summary>
    /// Unchecked; assigning anything but 0 or 1 breaks both the XOR toggle and the array indexing
    /// below.
    /// </summary>
    public static int ActiveUrlIndex { get { return instance.mActiveUrl; } set { instance.mActiveUrl = value; } }
    public static int RotateActiveUrl()
    {
        // XOR with 1 turns 0 into 1 and 1 into 0.
        instance.mActiveUrl ^= 1;
        return instance.mActiveUrl;
    }

    /// <summary>
    /// Sets up the active URL with the given description before returning it, so each call
    /// overwrites that URL's text.
    /// </summary>
    public static HintUrl CurUrl( string urlDescription )
    {
		instance.mUrls[ instance.mActiveUrl ].Setup( urlDescription );
        return instance.mUrls[ instance.mActiveUrl ];
    }

    /// <summary>
    /// The inactive URL, returned without any setup.
    /// </summary>
    public static HintUrl NextUrl { get { return instance.mUrls[ instance.mActiveUrl ^ 1 ]; } }

    public static bool PromptBarAllowed { get { return true; } }

    /// <summary>
    /// Two instances are made so the active index can alternate between them; both start with
    /// placeholder text.
    /// </summary>
    private void CreateHintUrls()
    {
        mUrls = new HintUrl[2];
        mActiveUrl = 0;

        mUrls[0] = HintUrl.CreateInstance( "temporary text", float.MaxValue );
        mUrls[1] = HintUrl.CreateInstance( "temporary text", float.MaxValue );
    }

    public static void ClearUrls()
    {
        // No-op before CreateHintUrls has run; otherwise both URLs are hidden, not destroyed.
        if( instance.mUrls == null )    return;

        instance.mUrls[0].gameObject.SetActive( false );
        instance.mUrls[1].gameObject.SetActive( false );
    }

    public static Transform PresentationParent { get { return instance.HintPresentationParent; } }
    public static Transform MagnetParent       { get { return instance.HintMagnetParent; } }

    public static float HintPresoTop
    {
        get
        {
            return instance.HintIcon.IconTop;
        }
    }
    
    public static float HintPresoTitleLeft
    {
        get
        {
            // The title starts to the right of the icon, plus the title spacing converted to world
            // units.
            return instance.HintIcon.IconRight + PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TitleTextSpacingSh);
        }
    }
    
    public static float HintPresoBodyLeft
    {
        get
        {
            return instance.HintIcon.IconLeft;
        }
    }
    
    public static float HintPresoRight
    {
        get
        {
            return PlayAreaConstants.FridgeProps.FridgeNearRight;
        }
    }
    
    public static float HintPresoBottom
    {
        get
        {
            // Shared by the upper rect and by the lower rect when no prompt presentation exists.
            return instance.AreaBottom + PlayAreaConstants.ShToWorld(instance.BottomSpacingSh);
        }
    }
    
    /// <summary>
    /// Spans from the title's left edge to the fridge's right edge, and from the icon's top down to
    /// the presentation bottom.
    /// </summary>
    public static Rect HintUpperRect
    {
        get
        {
            var left = HintPresoTitleLeft;
            var bottom = HintPresoBottom;
            var width = HintPresoRight - left; //Just use fridge right here.
            var height = HintPresoTop - bottom;
            Rect f = new Rect(left, bottom, width, height);
            return f;
        }
    }
    
    public static Rect HintLowerRect
    {
        get
        {
            // The top sits one inter-region spacing below the icon's bottom.
            float top = instance.HintIcon.IconBottom - PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh);
            var left = HintPresoBodyLeft;

            //We need to know if the active phrase exists.
            PromptPresentation activePresent = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
            float bottom;
            if( activePresent != null )
            {
                bottom = activePresent.AbovePromptSubject + PlayAreaConstants.ShToWorld(0.5f);
            }
            else
            {
                bottom = HintPresoBottom;
            }
            var width = HintPresoRight - left; //Just use fridge right here.
            var height = top - bottom;
            Rect f = new Rect(left, bottom, width, height);
            return f;
        }
    }
    
    public static Rect HintIconRect
    {
        // Same horizontal span as the upper rect, limited vertically to the icon's own top and
        // bottom.
        get
        {
            var left = HintPresoTitleLeft;
            var bottom = instance.HintIcon.IconBottom;
            var width = HintPresoRight - left; //Just use fridge right here.
            var height = instance.HintIcon.IconTop - bottom;
            Rect f = new Rect(left, bottom, width, height);
            return f;
        }
    }
    
    public static FridgeHintListener HintListener
    {
        get
        {
            return instance.HListener;
        }
    }
    
    /// <summary>
    /// Moves the collider to the fridge's midpoint in x and z and sizes it to the fridge's width
    /// and height, keeping the saved center y and height. Does nothing without a collider.
    /// </summary>
    public void FillScreen()
    {
        if (FridgeCollider == null)
        {
            return;
        }
        
        Vector3 boxCenter = HintAreaColliderBounds.center;
        boxCenter.x = (PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FridgeSize.Right) * 0.5f;
        boxCenter.z = (PlayAreaConstants.FridgeSize.Bottom + PlayAreaConstants.FridgeSize.Top) * 0.5f;
        
        float boxHeight = HintAreaColliderBounds.size.y;
        Vector3 boxSize = new Vector3(PlayAreaConstants.FridgeSize.Width, boxHeight, PlayAreaConstants.FridgeSize.Height);
        
        FridgeCollider.center = boxCenter;
        FridgeCollider.size = boxSize;
        mFullScreen = true;
    }
    
    /// <summary>
    /// Puts back the center and size saved in Awake and clears the full-screen flag.
    /// </summary>
    public void RestoreToHintBounds()
    {
        if (FridgeCollider == null)
        {
            return;
        }
        
        FridgeCollider.center = HintAreaColliderBounds.center;
        FridgeCollider.size = HintAreaColliderBounds.size;
        mFullScreen = false;
    }
    
    public bool IsFullScreen { get { return mFullScreen; } }
    #endregion

    protected override void Awake()
    {
        // A duplicate destroys its object and returns before base.Awake, so it never sets itself
        // up.
        if ( instance == null )
        {
            instance = this;
        }
        else
        {
            Destroy ( gameObject );
            return;
        }

		// Keeps this component's game object across scene loads.
		DontDestroyOnLoad( this );

		if( FridgeCollider == null )
			FridgeCollider = collider as BoxCollider;
        Asserts.Assert( FridgeCollider != null );
        // The local center is added straight to the position, so the rect matches the collider
        // only with no rotation and unit scale. For example, position x 0, center x 1 and size x 4
        // give xMin -1 and width 4.
        Vector3 center = transform.position + FridgeCollider.center;
        Vector3 extents = FridgeCollider.size * 0.5f;

		HintAreaDimensions = new Rect( center.x - extents.x , center.z - extents.z, extents.x * 2, extents.z * 2 );
        HintAreaColliderBounds.center = FridgeCollider.center;
        HintAreaColliderBounds.size = FridgeCollider.size;
        
        mFullScreen = false;

        // Runs after the collider fields are filled, once this instance is the singleton.
        base.Awake();
    }

	// Use this for initialization
	void Start ()
    {
		// Copies swipe tuning from the freezer list parameters into the base handler's fields.
		FreezerPrefabs.FreezerListParams fp = MagnetMaker.Freezer._List;
		SwipeCheckQueueSize = fp.SwipeCheckQueueSize;
		SwipeCheckQueueSamples = fp.SwipeCheckQueueSamples;
		HorizontalSwipeCheckVelocityMagnitude = fp.HorizontalSwipeCheckVelocityMagnitude;
		VerticalSwipeCheckVelocityMagnitude = fp.VerticalSwipeCheckVelocityMagnitude;
		SwipeCheckVelocityMag = new Vector2(HorizontalSwipeCheckVelocityMagnitude, VerticalSwipeCheckVelocityMagnitude);
		// With a known DPI, the minimum swipe distance is the inch setting times the DPI, and the
		// clamped screen-height value is only logged beside it. Without DPI, the clamped
		// screen-height value is used.
		if (Screen.dpi > 0)
		{
			MinSwipeCumulativeDistancePx = new Vector2(Screen.dpi * fp.SwipeDeadZoneInchesX, Screen.dpi * fp.SwipeDeadZoneInchesY);
			Vector2 vClamped = new Vector2(PlayAreaConstants.ScreenHeightToPx(fp.HorizontalSwipeMinDistanceSh), PlayAreaConstants.ScreenHeightToPx(fp.VerticalSwipeMinDistanceSh));
			vClamped = ClampSwipeValues(vClamped);
			Debug.LogWarning(""+MinSwipeCumulativeDistancePx.x + " <-> "+vClamped.x);
			Debug.LogWarning(""+MinSwipeCumulativeDistancePx.y + " <-> "+vClamped.y);
		}
		else
		{
			MinSwipeCumulativeDistancePx = new Vector2(PlayAreaConstants.ScreenHeightToPx(fp.HorizontalSwipeMinDistanceSh), PlayAreaConstants.ScreenHeightToPx(fp.VerticalSwipeMinDistanceSh));
			MinSwipeCumulativeDistancePx = ClampSwipeValues(MinSwipeCumulativeDistancePx);
		}
		SwipeCheck_MinTimeSecs = fp.SwipeCheck_MinTimeSecs;
		DragDistanceKeepTime = fp.DragDistanceKeepTime;
		// OnEnable runs before Start in Unity, which is why ResetGestures checks this list for
		// null.
		DragDeltas = new List<DragSample>();
		FridgeFreezerInput.MakeInteractive( this, FridgeFreezerInput.INTERACTIVE_LAYER.ALL_GESTURES );
	    Messenger.Register( typeof( MessageHintApplied ),       gameObject );
	    Messenger.Register( typeof( MessagePhraseWordSelected ),gameObject );
	    Messenger.Register( typeof( MessageEndCurrentGame ), gameObject );

		// The heart manager later calls OnHeartPositionsCalculated, which builds the prompt
		// presentation and the URLs.
		HeartManager.AddPositionListener(this);
    }

    // Update is called once per frame
    void Update()
    {
        if( ! mDragReceived && IsDragBegun )
        {
            QueueSample( Vector2.zero );
        }
        mDragReceived = false;

        // A tap queued during this frame fires only if no swipe was handled in the same frame. The
        // swipe flag is cleared only after this check.
        if( mToTap != null )
        {
            if( ! mSwipeReceived )
            {
                mToTap.Tap( this );
            }
            mToTap = null;
        }
        mSwipeReceived = false;
        
        // Hold timing runs only while a finger rests on a picked object.
        if( mFingerDownPicked != null )
        {
            UpdateHoldCheck();
        }
    }

    IEnumerator DoAreaPrint()
    {
        yield return new WaitForEndOfFrame();
        Debug.Log( "TOP: " + AreaTop    + " " + PlayAreaConstants.FridgeSize.Top );
        Debug.Log( "BOT: " + AreaBottom + " " + PlayAreaConstants.FridgeSize.Bottom );
        Debug.Log( "LFT: " + AreaLeft   + " " + PlayAreaConstants.FridgeSize.Left );
        Debug.Log( "RGT: " + AreaRight  + " " + PlayAreaConstants.FridgeSize.Right );
    }

    public void DisableInput()
    {
        mInputEnabled = false;
    }

    public void EnableInput()
    {
        mInputEnabled = true;
    }

    public bool inputEnabled
    {
        get { return mInputEnabled; }
        set
        {
            // Goes through EnableInput or DisableInput only when the value actually changes.
            if( value != mInputEnabled )
            {
                if( value )
                {
                    EnableInput();
                }
                else
                {
                    DisableInput();
                }
            }
        }
    }

    void OnEnable()
	{
	    // Clears gesture state whenever the component is re-enabled, so a touch left over from
	    // before does not carry on.
	    ResetGestures();
	}

    private void ResetGestures()
    {
        ResetInput();
        SwipeFingerDownStartTime = 0;
        if(DragDeltas != null)
			DragDeltas.Clear();
        mSwipeReceived = false;
        mHeldNotified = false;
    }

    void DestroyAllHints()
    {
        GameObjectUtils.DestroyAllChildren( PresentationParent );
        GameObjectUtils.DestroyAllChildren( MagnetParent );
    }

    #region Input Handlers

	public override bool ReceiveFingerDown(int fingerIndex, Vector2 fingerPos)
	{
        if( ! inputEnabled )     return false;
        
		// Records the object under the finger, the start position and time, and resets drag
		// distances for the new touch.
		mFingerDownPicked = PickClickableObject( fingerPos );
        mDragCurPos = mFingerDownPos = fingerPos;
        SwipeFingerDownStartTime = Time.time;
        ResetDragDistances();
        return true;
	}
	
	public override void ReceiveFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
        if( ! inputEnabled )     return;
        
        // Adds the last stretch from the previous drag position to the lift point, if a drag
        // position was recorded.
        if( mDragCurPos != INVALID_DRAG_START )
		{
            UpdateCumulativeDrags( fingerPos - mDragCurPos );
		}

        // The tap check is skipped after a hold was notified. If no tap was queued, a
        // MessageFridgeTapClear is created instead.
        if( ! mHeldNotified && ShouldTapCheck( fingerPos ) )
		{
            FingerUpTapCheck( mFingerDownPicked as FingerHoldable );
            if( mToTap == null )
            {
			new MessageFridgeTapClear();
            }
		}
		
        // A picked object other than this one gets a drag end on lift. NotifyHoldEnd(false) then
        // ends any hold and may pass an area selection to the selected word.
        if( mFingerDownPicked && mFingerDownPicked != this )
        {
            mFingerDownPicked.ReceiveDragEnd( fingerIndex, fingerPos );
        }
        NotifyHoldEnd( false );

        mFingerDownPicked = null;
        mDragCurPos = INVALID_DRAG_START;
	}
	
	public override bool ReceiveDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
        if( ! inputEnabled )     return false;
        
        mDragStartPos = startPos;
        // Starting a drag clears the samples, then feeds the whole offset from the start position
        // through ReceiveDragMove. The drag distance then includes the motion made before the drag
        // was detected.
        DragDeltas.Clear();
        if( mFingerDownPicked && mFingerDownPicked != this )
        {
            mFingerDownPicked.ReceiveDragBegin( fingerIndex, fingerPos, startPos );
        }
        ReceiveDragMove( fingerIndex, fingerPos, fingerPos - startPos );
        QueueSample( fingerPos - startPos );	//this gets it started when action is done only by drag end
        mDragReceived = true;
        return true;
	}
	
	public override void ReceiveDragEnd(int fingerIndex, Vector2 fingerPos)
	{
        if( ! inputEnabled )     return;
        
        // Precondition: ReceiveDragBegin has set a start position.
        Asserts.Assert( mDragStartPos != INVALID_DRAG_START );
        
        if( mFingerDownPicked && mFingerDownPicked != this )
        {
            mFingerDownPicked.ReceiveDragEnd( fingerIndex, fingerPos );
        }
        
        mDragStartPos = INVALID_DRAG_START;
    }
	
	public override void ReceiveDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
        if( ! inputEnabled )     return;
        
        Asserts.Assert( mDragStartPos != INVALID_DRAG_START );
        
        mDragCurPos = fingerPos;
        UpdateCumulativeDrags( delta );
        QueueSample( delta );
        mDragReceived = true;
        
        if( mFingerDownPicked && mFingerDownPicked != this )
        {
            mFingerDownPicked.ReceiveDragMove( fingerIndex, fingerPos, delta );
        }
	}
	
	public override void ReceiveSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
        // Only horizontal swipes are handled; the velocity is positive for right and negative for
        // left.
        if( direction == FingerGestures.SwipeDirection.Left || direction == FingerGestures.SwipeDirection.Right )
        {
            mSwipeReceived = HandleSwipeLeftRight( fingerIndex, startPos, direction,
                                                   ( direction == FingerGestures.SwipeDirection.Right ) ? velocity : -velocity );
        }
	}
	
	public override bool ReceivePinchBegin( Vector2 fingerPos1, Vector2 fingerPos2 )
	{
        // A pinch is accepted only while the active hint is an image hint.
        return GetActiveImageHint() != null;
	}

	public override void ReceivePinchMove( Vector2 fingerPos1, Vector2 fingerPos2, float delta )
	{
	}
	
	public override void ReceivePinchEnd( Vector2 fingerPos1, Vector2 fingerPos2, float overallDelta )
	{
        ImageHintPresentation imgPreso = GetActiveImageHint();
        if( imgPreso != null )
        {
            // Spreading beyond the threshold taps the image magnet only if it is not yet tapped,
            // and pinching in beyond the negative threshold taps it only if it is. Smaller pinches
            // do nothing.
            if( overallDelta > MagnetMaker.FridgeHint.ImageZoomPinchThreshold )
            {
                if( ! imgPreso.ImgMagnet.IsTapped() )
                {
                    imgPreso.ImgMagnet.Tap( this );
                }
            }
            else if( overallDelta < -MagnetMaker.FridgeHint.ImageZoomPinchThreshold )
            {
                if( imgPreso.ImgMagnet.IsTapped() )
                {
                    imgPreso.ImgMagnet.Tap( this );
                }
            }
        }
	}

    protected ImageHintPresentation GetActiveImageHint()
    {
        if( HListener.ActiveHint != null )
        {
            // The as-cast gives null for any other kind of hint.
            return HListener.ActiveHint as ImageHintPresentation;
        }
        return null;
    }

    private void HandleDragDragging( int fingerIndex, Vector2 fingerPos, Vector2 delta )
    {
        GestureReceiver clicked = PickClickableObject( fingerPos );
        if( clicked != mFingerDownPicked )
        {
            mFingerDownPicked = clicked;
            mHeldElapsed = 0;
        }
        QueueSample( delta );
    }

    private void HandleDragHeld( int fingerIndex, Vector2 fingerPos, Vector2 delta )
    {
        GestureReceiver clicked = PickClickableObject( fingerPos );
        if( clicked != mFingerDownPicked )
        {
            NotifyHoldEnd( true );
            
            mFingerDownPicked = clicked;
            mHeldElapsed = FridgeFreezerInput.HoldTimeBeforeNotify * DragHeldNextNotifyTimeCoeff;
        }
    }

    protected bool HandleSwipeLeftRight( int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity )
    {
        // With an override presentation, the hint does not change, but the swipe message is still
        // sent and true is returned, which cancels the pending tap. Otherwise, the velocity is
        // converted from pixels to world units, the swipe handlers are called, and left asks for
        // the next hint while right asks for the previous one.
        if( SwipeEligible( 0 ) )
		{
			if (HListener.OverridePresentation == null)
			{
				float velocityMagnitude = SelectVelocity (0, velocity);
				velocityMagnitude = PlayAreaConstants.PxHeightToWorld (velocityMagnitude);
				CallSwipeHandlers (fingerIndex, startPos, direction, velocityMagnitude);
				if (direction == FingerGestures.SwipeDirection.Left)
				{
					HListener.RequestNextHint();
				}
				else
				{
					HListener.RequestPrevHint();
				}
			}
            new MessageFridgeSwiped( fingerIndex, startPos, direction, velocity );
            return true;
        }
        return false;
    }
	#endregion

    public void OnHoldComplete( object param )
    {
        // Gesture state is reset first. A param that is not a PhraseWord is logged and ignored.
        ResetGestures();
        PhraseWord word = param as PhraseWord;
        if( word == null )
        {
            Debug.LogError( "Invalid param to OnHoldComplete" );
            return;
        }
        new MessagePhraseWordSelected( word );
    }

    protected override void NotifyHoldBegin()
    {       
        if( mFingerDownPicked != null )
        {
            // Only a picked FingerHoldable whose BeginHold returns true sends the picked message
            // and marks the hold as notified.
            FingerHoldable holdable = mFingerDownPicked as FingerHoldable;
            if( holdable   != null &&
                holdable.BeginHold( this ) )
            {
                new MessageFridgeItemPicked( mFingerDownPicked );
                mHeldNotified = true;
            }
        }
    }

    protected override void NotifyHoldEnd( bool fingerDown )
    {
        bool fingerHoldableDragEnded = false;
        // EndHold is called only for a hold that BeginHold accepted.
        if( mFingerDownPicked != null && mHeldNotified )
        {
            FingerHoldable holdable = mFingerDownPicked as FingerHoldable;
            if( holdable != null )
            {
                holdable.EndHold( this, fingerDown );
                fingerHoldableDragEnded = true;
            }
        }
        if( MagnetMaker.instance != null )
        {
            FridgePhraseLayout phraseLayout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
            // On a finger lift that ended no hold, the currently selected word is notified of an
            // area selection, provided the phrase layout is on the board and not busy.
            if( ! fingerDown &&
                ! fingerHoldableDragEnded &&
                 FridgePhraseWord.CurrentlySelected != null &&
                 phraseLayout.OnBoard              &&
                ! phraseLayout.isBusy )
            {
                FridgePhraseWord.CurrentlySelected.NotifyAreaSelection();
            }
        }

        // The picked object, hold timer and hold flag are always cleared, even when nothing was
        // held.
        mFingerDownPicked = null;
        mHeldElapsed = 0;
        mHeldNotified = false;
    }

    #region Message Listeners

    void _HintApplied(MessageHintApplied msg)
	{	//We currently just catch messages.
	}

    void _PhraseWordSelected(MessagePhraseWordSelected msg)
    {
    }

    void _EndCurrentGame(MessageEndCurrentGame msg)
    {
        // Ends the game by destroying hint children, hiding the URLs and resetting icons. The
        // listener is left unsuspended, with auto prompt on and no active, override or pending
        // hint.
        DestroyAllHints();
        ClearUrls();
        Icons.DeactivateAllIcons();
        Icons.EnableCategories = false;
        Icons.HideLoading();
        Icons.IsLoadingSetup = false;
        HListener.Suspend = false;
        HListener.ActiveHint = null;
        HListener.AutoPrompt = true;
        HListener.OverridePresentation = null;
        HListener.ClearPendingHint();
        PhraseWord.SelectedWord = null;
    }

    #endregion

	#region HeartPositionListener implementation
	public IEnumerator OnHeartPositionsCalculated ()
	{
		// Builds the prompt presentation only for an active phrase that has a prompt. Then it
		// starts URL creation and ends at once.
		if(PhraseObject.ActivePhrase != null)
		{
			PhraseObject phrase = PhraseObject.ActivePhrase;
			if( phrase.Prompt != null )
			{
				phrase.CreatePromptPresentation();
			}
		}
		StartCoroutine( DoUrlCreation() );
		yield break;
	}

	IEnumerator DoUrlCreation()
	{
		// Waits until the end of the frame. The URLs are created only once, since mUrls stays set
		// afterwards.
		yield return new WaitForEndOfFrame();
		
		if(mUrls == null)
		{
			CreateHintUrls();
		}
	}

	#endregion
}
