/*
 * Handles finger input over the fridge phrase area. Awake builds the area rectangle from the box
 * collider, and Start registers for gestures. Down, drag and up events then become hold, tap and
 * area-selection notifications. A finger-down picks the object under the finger. When the base
 * class signals a hold through NotifyHoldBegin, a FingerHoldable is asked to begin a hold and
 * mHeldNotified is set. While not held, drags re-pick the target and restart the hold timer. While
 * held, they end the hold and move to the new target with a head start on the timer. Finger-up
 * sorts out the tap and hold end, then clears the picked state. Shrink and RestoreToPhraseBounds
 * collapse and restore the collider.
 */
using UnityEngine;

//
// FridgePhraseInput - There needs to be a colliderless area to receive the up messages for
// words that have left their collider area.
//

public class FridgePhraseInput : BasicInputHandler, FingerHoldNotifier
{
	//-----------------------------------------------
	bool mInputEnabled = true;
	public float YDeadZonePixels = 20;	// 20 pixels is about 1mm. It's some kind of dead zone.
	public float XDeadZonePixels = 30;	// 30 pixels is about 1.5mm. It's some kind of dead zone.
	/// <summary>
	/// When a held drag moves onto a different object, mHeldElapsed is pre-loaded with this
	/// fraction of HoldTimeBeforeNotify.
	/// </summary>
	public float DragHeldNextNotifyTimeCoeff;
	public BoxCollider FridgeCollider;
	
	//-----------------------------------------------
	public Rect PhraseAreaDimensions;
	/// <summary>
	/// The Rect is laid out in the world XZ plane, so its y values are z coordinates, and yMax is
	/// the top edge.
	/// </summary>
	public float AreaLeft{
		get{ return PhraseAreaDimensions.xMin;	}
	}
	public float AreaRight{
		get{ return PhraseAreaDimensions.xMax;	}
	}
	public float AreaTop{
		get{ return PhraseAreaDimensions.yMax;	}
	}
	public float AreaBottom{
		get{ return PhraseAreaDimensions.yMin;	}
	}
	public float AreaWidth{
		get{ return PhraseAreaDimensions.xMax - PhraseAreaDimensions.xMin; }
	}
	public float AreaHeight{
		get{ return PhraseAreaDimensions.yMax - PhraseAreaDimensions.yMin; }
	}
	
	//-----------------------------------------------
	public int EllipseWordPathPoints = 5;
	public float EllipseWordEndPosDistance = 1;
	public float EllipsePathHeight = 0.33f;
	public float EllipseMaxAngle = 0.1f;
	public float EllipsePathTime = 0.75f;

	//-----------------------------------------------
	public FridgePhraseLayout Layout;
	
	//-----------------------------------------------
	public float PhraseWordLookAtHeight = 0.75f;
	public float PhraseWordLookAtDistance = 1.5f;
	public Vector3 PhraseWordLookAtPoint;
	/// <summary>
	/// The look-at point is centred on the area in x, while y and z are fractions of the play-area
	/// height. With a height of 10 and the defaults, it is (mid, 7.5, 15). The z value is absolute,
	/// not offset from the area.
	/// </summary>
	void CalculateLookAtPoint()
	{
		float ourMidX = ( AreaLeft + AreaRight ) * 0.5f;
		float yHt = PlayAreaConstants.playAreaHeight * PhraseWordLookAtHeight;
		float yDt = PlayAreaConstants.playAreaHeight * PhraseWordLookAtDistance;

		PhraseWordLookAtPoint = new Vector3( ourMidX, yHt, yDt );
	}
	
	//-----------------------------------------------
	bool mHeldNotified;
	/// <summary>
	/// This holds the collider's local centre and size as captured in Awake, for
	/// RestoreToPhraseBounds to put back after Shrink.
	/// </summary>
	protected Bounds PhraseAreaColliderBounds;
	protected bool mShrank;
	public void Shrink()
	{
		if( FridgeCollider == null )
			return;

		// Only the size is zeroed; the centre is left alone, and RestoreToPhraseBounds resets
		// both.
		FridgeCollider.size = Vector3.zero;
		mShrank = true;
	}
	public void RestoreToPhraseBounds()
	{
		if( FridgeCollider == null )
			return;

		FridgeCollider.center = PhraseAreaColliderBounds.center;
		FridgeCollider.size = PhraseAreaColliderBounds.size;
		mShrank = false;
	}
	public bool IsShrunk
	{
		get { return mShrank; }
	}
	
	//-----------------------------------------------
	void Awake()
	{
		// If none is assigned, the handler falls back to a collider on this GameObject, which must
		// be a BoxCollider.
		if( null == FridgeCollider )
			FridgeCollider = collider as BoxCollider;
		Asserts.Assert( FridgeCollider != null );

		Vector3 fridgeCenter = transform.position + FridgeCollider.center;
		Vector3 fridgeExtents = FridgeCollider.size * 0.5f;
		// The rectangle adds the collider centre to the world position, ignores rotation and
		// scale, and maps world z to Rect y.
		PhraseAreaDimensions = new Rect( fridgeCenter.x-fridgeExtents.x, fridgeCenter.z-fridgeExtents.z, fridgeExtents.x * 2, fridgeExtents.z * 2 );
		
		PhraseAreaColliderBounds.center = FridgeCollider.center;
		PhraseAreaColliderBounds.size = FridgeCollider.size;
		mShrank = false;
	}

	//-----------------------------------------------
	// Start is called once before the first frame
	void Start()
	{
		CalculateLookAtPoint();
		
		// This registers the handler for all gesture types so the Receive* overrides get called.
		FridgeFreezerInput.MakeInteractive( this, FridgeFreezerInput.INTERACTIVE_LAYER.ALL_GESTURES );
	}

	//-----------------------------------------------
	// Update is called once per frame
	void Update()
	{
		// The tap check runs every frame, but the hold check runs only while something is picked.
		UpdateTapCheck( this );
		if( mFingerDownPicked != null )
			UpdateHoldCheck();
	}

	//-----------------------------------------------
	public void DisableInput()
	{
		mInputEnabled = false;
	}
	public void EnableInput()
	{
		mInputEnabled = true;
		// Enabling always clears gesture state. DisableInput does not, so a gesture in progress is
		// dropped on re-enable.
		ResetGestures();
	}
	public bool inputEnabled
	{
		get{ return mInputEnabled; }
		set
		{
			if( value != mInputEnabled )
			{
				if( value )
					EnableInput();
				else
					DisableInput();
			}
		}
	}
	
	//-----------------------------------------------
	void OnEnable()
	{
		ResetGestures();
	}
	
	//-----------------------------------------------
	void ResetGestures()
	{
		// The base state is reset first, then the local hold flag the base class does not own.
		base.ResetInput();
		mHeldNotified = false;
	}

	//-----------------------------------------------
	public override bool ReceiveFingerDown( int fingerIndex, Vector2 fingerPos )
	{
		// Sanity check
		if( inputEnabled == false )
		{
			return false;
		}
		
		// The pick may be null when nothing is under the finger. Both positions start here, so
		// later up and drag deltas are measured from this point.
		mFingerDownPicked = PickClickableObject( fingerPos );
		mDragCurPos = mFingerDownPos = fingerPos;

		ResetDragDistances();
		return true;
	}
	
	//-----------------------------------------------
	public override void ReceiveFingerUp( int fingerIndex, Vector2 fingerPos, float timeHeldDown )
	{
		// Sanity check
		if( inputEnabled == false )
		{
			return;
		}

		// Some things need to be checked on up, regardless of the type of down-press:
		if( mDragCurPos != INVALID_DRAG_START )
		{
			// This adds the final segment since the last drag move, so the cumulative drags cover
			// the whole gesture before the tap test.
			UpdateCumulativeDrags( fingerPos - mDragCurPos );
		}

		// A finger that already triggered a hold never counts as a tap.
		if( ! mHeldNotified )
		{
			if( ShouldTapCheck( fingerPos ) )
			{
				FingerHoldable holdable = mFingerDownPicked as FingerHoldable;
				FingerUpTapCheck( holdable );
				// When FingerUpTapCheck leaves nothing to tap, a tap-clear message is sent.
				if( mToTap == null )
					new MessageFridgeTapClear();
			}
		}
		// This always runs on finger-up, with false meaning the finger is up. Even without a hold,
		// this is where a selected word hears about a plain area press.
		NotifyHoldEnd( false );

		mFingerDownPicked = null;
		mDragCurPos = INVALID_DRAG_START;
	}

	//-----------------------------------------------
	public override bool ReceiveDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos )
	{
		// Sanity check
		if( inputEnabled == false )
		{
			return false;
		}

		mDragStartPos = startPos;
		// The first move is forwarded with its delta from the start position, so the movement
		// before the drag began is counted.
		ReceiveDragMove( fingerIndex, fingerPos, fingerPos-startPos );
		return true;
	}
	
	//-----------------------------------------------
	public override void ReceiveDragEnd( int fingerIndex, Vector2 fingerPos )
	{
		// Sanity check
		if( inputEnabled == false )
		{
			return;
		}
		Asserts.Assert( mDragStartPos != INVALID_DRAG_START );
		
		mDragStartPos = INVALID_DRAG_START;
	}
	
	//-----------------------------------------------
	public override void ReceiveDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		// Sanity check
		if( inputEnabled == false )
		{
			return;
		}
		Asserts.Assert( mDragStartPos != INVALID_DRAG_START );

		// This is stored so ReceiveFingerUp can add the segment from here to the release point.
		mDragCurPos = fingerPos;
		
		// Update the cumulative drags
		UpdateCumulativeDrags( delta );

		if( mHeldNotified )
			HandleDragHeld( fingerIndex, fingerPos, delta );
		else
			HandleDragDragging( fingerIndex, fingerPos, delta );
	}

	//----------------------------------------------------------------
	// If on a word already, then we need to check for a deselect. The word itself
	// will do the holding or selection work, as appropriate.
	void HandleDragDragging( int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		GestureReceiver pickedThisTime = PickClickableObject( fingerPos );
		if( pickedThisTime != mFingerDownPicked )
		{
			// Moving onto a different object, or off any object to null, restarts the hold timer.
			// Staying on the same object keeps the time already held.
			mFingerDownPicked = pickedThisTime;
			mHeldElapsed = 0;
		}
	}
	
	//----------------------------------------------------------------
	// If on a word already, then we need to check for a deselect. The word itself
	// will do the holding or selection work, as appropriate.
	void HandleDragHeld( int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		GestureReceiver pickedThisTime = PickClickableObject( fingerPos );
		if( pickedThisTime != mFingerDownPicked )
		{
			// Passing true means the finger is still down, so no area selection is signalled.
			// NotifyHoldEnd also nulls the pick and clears mHeldNotified, which is why the new
			// pick is assigned afterwards and later moves go to HandleDragDragging.
			NotifyHoldEnd( true );
			mFingerDownPicked = pickedThisTime;
			// The head start lets the next hold fire sooner than a fresh press would.
			mHeldElapsed = FridgeFreezerInput.HoldTimeBeforeNotify * DragHeldNextNotifyTimeCoeff;
		}
	}

	//-----------------------------------------------
	public void OnHoldComplete( object param )
	{
		// Gestures are reset before the parameter is checked, so even an invalid call leaves the
		// input state cleared.
		ResetGestures();
		
		PhraseWord selectedWord = param as PhraseWord;
		if( ( selectedWord == null ) )
		{
			Debug.LogError( "Invalid param to OnHoldComplete" );
			return;
		}
		
		new MessagePhraseWordSelected( selectedWord );
	}
	
	//-----------------------------------------------
 	protected override void NotifyHoldBegin()
	{
		if( mFingerDownPicked != null )
		{
			FingerHoldable holdable = mFingerDownPicked as FingerHoldable;
			// The pick is announced and the held flag set only if the holdable accepts BeginHold.
			// A refused or non-holdable pick stays unheld.
			if( holdable != null && holdable.BeginHold( this ) )
			{
				new MessageFridgeItemPicked( mFingerDownPicked );
				mHeldNotified = true;
			}
		}
	}
	
	//-----------------------------------------------
	protected override void NotifyHoldEnd( bool fingerDown )
	{
		// This becomes true only when a held FingerHoldable is sent EndHold. A finger-up that
		// ended no hold, while a word is selected, sends that word NotifyAreaSelection instead.
		bool notifyCompleted = false;
		if( mFingerDownPicked != null && mHeldNotified )
		{
			FingerHoldable holdable = mFingerDownPicked as FingerHoldable;
			if( holdable != null )
			{
				holdable.EndHold( this, fingerDown );
				notifyCompleted = true;
			}
		}
		
		// If finger went up, and nothing was involved in that up, then notify area click:
		if( !fingerDown && !notifyCompleted && (FridgePhraseWord.CurrentlySelected != null ) )
		{
			// Notify the FridgePhraseWord via its click-off code:
			FridgePhraseWord.CurrentlySelected.NotifyAreaSelection();
		}

		// The pick, timer and held flag are cleared on every call, whether or not a hold was
		// active.
		mFingerDownPicked = null;
		mHeldElapsed = 0;
		mHeldNotified = false;
	}
	
	//-----------------------------------------------
	public FridgePhraseWord GetCorrespondingWord( PhraseWord pw )
	{
		// Only active children are searched, by Unity's default, and this runs on each call. The
		// first word whose OwnerWord matches is returned, or null if none does.
		FridgePhraseWord[] fridgeWords = GetComponentsInChildren<FridgePhraseWord>();
		foreach( FridgePhraseWord fpw in fridgeWords )
		{
			if( ( fpw != null ) && ( fpw.OwnerWord == pw ) )
			{
				return fpw;
			}
		}
		
		return null;
	}

	//-----------------------------------------------
	void OnDrawGizmos()
	{
		// Label the border:
		Gizmos.color = Color.magenta;
		// Only the top edge of the area is drawn, slightly above y = 0. The sphere appears only
		// once Start has set a non-zero look-at point.
		Gizmos.DrawLine(
			new Vector3( AreaLeft, 0.1f, AreaTop ),
			new Vector3( AreaRight, 0.1f, AreaTop )
			);

		// Point at the LookAt point:
		if( PhraseWordLookAtPoint.magnitude > 0 )
			Gizmos.DrawSphere( PhraseWordLookAtPoint, 0.333f );
	}
}
