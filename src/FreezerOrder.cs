/*
 * Keeps a ring of scrollable lists with one current list, tracked by mOrderIndex, which is -1
 * after OrderOut. OrderLeft, OrderRight and OrderTo move to another available list with
 * wrap-around. They slide the current list out at once and start a coroutine that brings the
 * target in after a delay. If no other list is available, the current list bounces instead. Each
 * list has an Available flag that the name helpers set. Any move is refused while a list is busy.
 * One order hands over to another through OnOrderEnable: Update waits until the prior order is no
 * longer busy, then DoOrderEnable shows a list without animation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

public class FreezerOrder : MonoBehaviour {
	public FreezerScrollableList[] OrderedLists;
	/// <summary>
	/// ApplyItemAppearance resolves these: DEFAULT and a first-time RESTORE become
	/// DefaultAppearance, a later RESTORE keeps the current scroll, and the rest call the matching
	/// list method.
	/// </summary>
	public enum ItemAppearance {
		RESTORE,
		DEFAULT,
		SCROLL_TO_TOP,
		SCROLL_TO_BOTTOM,
		AT_TOP,
		AT_CENTER,
		AT_BOTTOM,
	}
	public ItemAppearance DefaultAppearance = ItemAppearance.SCROLL_TO_TOP;

	private delegate void ScrollItemActor( FreezerScrollItem item );

	/// <summary>
	/// The order being left; while it is set and busy, Update keeps this order from enabling.
	/// </summary>
	protected FreezerOrder mPriorOrder;

	/// <summary>
	/// The preferred list to show on enable; OnOrderDisable sets it to the list that was active, so
	/// the order comes back to it.
	/// </summary>
	public FreezerScrollableList ListToEnableOnActivate;

	public bool Contains( FreezerScrollableList list ){
		if( OrderedLists == null || list == null )
			return false;
		foreach( FreezerScrollableList crnt in OrderedLists ){
			if( list == crnt )
				return true;
		}
		return false;
	}
	
	public bool Contains( string listName ){
		return GetList( listName ) != null;
	}
	
	/// <summary>
	/// Prefers the remembered list if it is still available, else the first available list in array
	/// order; returns null if none is available.
	/// </summary>
	public FreezerScrollableList GetActivationList(){
		if( ListToEnableOnActivate != null && ListToEnableOnActivate.Available ){
			Asserts.Assert( Contains( ListToEnableOnActivate ) );
			return ListToEnableOnActivate;
		}
		
		for( int i = 0; i < OrderedLists.Length; ++i ){
			if( OrderedLists[ i ].Available )
				return OrderedLists[ i ];
		}
		return null;
	}
		
	public int count{ get{ return OrderedLists.Length; } }
	protected int mOrderIndex;
	public FreezerScrollableList curList{
		get{
			if( mOrderIndex < 0 )
				return null;
			return OrderedLists[ mOrderIndex ];
		}
	}
	
	public string curListName{
		get{
			if( mOrderIndex < 0 )
				return null;
			return OrderedLists[ mOrderIndex ].name;
		}
	}

	/// <summary>
	/// Ignores availability; with index -1 this gives list 0.
	/// </summary>
	public FreezerScrollableList nextList{
		get{
			return OrderedLists[ (mOrderIndex + 1) % OrderedLists.Length ];
		}
	}
	public FreezerScrollableList prevList{
		get{
			int oi = mOrderIndex - 1;
			return OrderedLists[ ( oi < 0 ) ? OrderedLists.Length - 1 : oi ];
		}
	}
	
	public int curIndex{ get{ return mOrderIndex; } }
	
	/// <summary>
	/// Scans the other Length-1 entries forward with wrap. With 4 lists and current 2, it checks 3,
	/// 0, 1. It returns mOrderIndex when none is available, which OrderLeft treats as a bounce.
	/// </summary>
	public int nextAvailableIndex{
		get{
			for( int li = mOrderIndex + 1; li < mOrderIndex + OrderedLists.Length; ++li ){
				int i = li % OrderedLists.Length;
				if( OrderedLists[ i ].Available )
					return i;
			}
			return mOrderIndex;
		}
	}

	/// <summary>
	/// Scans backward with wrap. With 4 lists and current 1, li runs 0, -1, -2, giving indices 0,
	/// 3, 2.
	/// </summary>
	public int prevAvailableIndex{
		get{
			for( int li = mOrderIndex - 1; li > mOrderIndex - OrderedLists.Length; --li ){
				int i = li < 0 ? li + OrderedLists.Length : li;
				if( OrderedLists[ i ].Available )
					return i;
			}
			return mOrderIndex;
		}
	}
	
	public bool isBusy{	
		get{ 
			foreach( FreezerScrollableList bc in OrderedLists ){
				if( bc.isBusy )
					return true;
			}
			return false;
		} 
	}
	
	public bool IsCurrent( FreezerScrollableList list ){
		return list == curList;
	}
	
	public int ListIndex( FreezerScrollableList list ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			if( list == OrderedLists[ i ] ){
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// The match ignores case; -1 on a miss makes OrderTo treat the name as out of range.
	/// </summary>
	public int ListIndex( string listName ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			if( string.Compare( OrderedLists[ i ].name, listName, true ) == 0 ){
				return i;
			}
		}
		Debug.LogWarning( "List " + listName + " not found." );
		return -1;
	}

	public FreezerScrollableList GetList( string listName ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			if( string.Compare( OrderedLists[ i ].name, listName, true ) == 0 ){
				return OrderedLists[ i ];
			}
		}
		return null;
	}
	
	public FreezerScrollableList GetAvailableList( string listName ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			if( string.Compare( OrderedLists[ i ].name, listName, true ) == 0 && OrderedLists[ i ].Available ){
				return OrderedLists[ i ];
			}
		}
		return null;
	}

	/// <summary>
	/// The current list is changed through FreezerInputHandler.OrderTo, not directly on this order.
	/// </summary>
	public FreezerScrollableList MakeAvailable( string listName, bool makeCurrent ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			if( string.Compare( OrderedLists[ i ].name, listName, true ) == 0 ){
				OrderedLists[ i ].Available = true;
				if( makeCurrent )
					FreezerInputHandler.OrderTo( listName );
				return OrderedLists[ i ];
			}
		}
		return null;
	}

	/// <summary>
	/// Moves off the list only when it was current and changeIfCur is set.
	/// </summary>
	public FreezerScrollableList MakeUnavailable( string listName, bool changeIfCur ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			if( string.Compare( OrderedLists[ i ].name, listName, true ) == 0 ){
				OrderedLists[ i ].Available = false;
				if( i == mOrderIndex && changeIfCur ){
					FreezerInputHandler.OrderRight();
				}
				return OrderedLists[ i ];
			}
		}
		return null;
	}
	
	public void MakeAllUnavailable(){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			OrderedLists[ i ].Available = false;
		}
	}
	
	public void MakeOnlyAvailable( string listName ){
		MakeOnlyAvailable( GetList( listName ) );
	}

	public void MakeOnlyAvailable( FreezerScrollableList list ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			OrderedLists[ i ].Available = OrderedLists[ i ] == list;
		}
	}
	
	public void PrintAvailableLists(){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			Debug.Log( OrderedLists[ i ].name + ": " + OrderedLists[ i ].Available );
		}
	}
	
	/// <summary>
	/// Unlike GetList, names here must match case exactly. A null array clears every list, and
	/// unknown names are ignored.
	/// </summary>
	public void MakeSubsetAvailable( params string[] listNames ){
		if( listNames == null ){
			MakeAllUnavailable();
			return;
		}
		
		for( int curOrderIndex = 0; curOrderIndex < OrderedLists.Length; ++curOrderIndex ){
			FreezerScrollableList curOrder = OrderedLists[ curOrderIndex ];
			bool found = false;
			for( int lniNdx = 0; lniNdx < listNames.Length; ++lniNdx ){
				if( curOrder.name == listNames[ lniNdx ] ){
					found = true;
					break;
				}
			}
			curOrder.Available = found;
		}
	}
	
	/// <summary>
	/// Name matching here is case-sensitive, and only the first match is changed.
	/// </summary>
	public bool AddAvailability( string listName ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			FreezerScrollableList curOrder = OrderedLists[ i ];
			if( curOrder.name == listName ){
				curOrder.Available = true;
				return true;
			}
		}
		return false;
	}

	public bool RemoveAvailability( string listName ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			FreezerScrollableList curOrder = OrderedLists[ i ];
			if( curOrder.name == listName ){
				curOrder.Available = false;
				return true;
			}
		}
		return false;
	}

	public bool IsAvailable( string listName ){
		for( int i = 0; i < OrderedLists.Length; ++i ){
			if( string.Compare( OrderedLists[ i ].name, listName, true ) == 0 )
				return OrderedLists[ i ].Available;
		}
		return false;
	}
	
	public void GatherAvailability( FreezerListAvailability a ){
		if( a == null )
			return;
		a.SetupAvailability( OrderedLists );
	}
	
	/// <summary>
	/// Flags are applied by index, so the availability must have been gathered from a list array of
	/// the same length and order.
	/// </summary>
	public void ApplyAvailability( FreezerListAvailability a ){
		if( a == null )
			return;
		if( a.Availability.Length != OrderedLists.Length ){
			Debug.LogError( string.Format( "Unable to apply availability because OrderedLists.Length={0} and Availability.Length={1}", OrderedLists.Length, a.Availability.Length ) );
			return;
		}
		for( int i = 0; i < OrderedLists.Length; ++i ){
			OrderedLists[ i ].Available = a.Availability[ i ];
		}
	}
	
	protected void IncOrderIndex(){
		mOrderIndex = (mOrderIndex + 1) % OrderedLists.Length;
	}
	
	protected void DecOrderIndex(){
		mOrderIndex = mOrderIndex - 1;
		mOrderIndex = ( mOrderIndex < 0 ) ? OrderedLists.Length - 1 : mOrderIndex;
	}
	
	protected FreezerScrollableList listAt( int ndx ){
		return OrderedLists[ ndx ];
	}
	
	void Start(){
		mOrderIndex = 0;
	}
	
	private float mCurBounceDistance;
	
	/// <summary>
	/// mPriorOrder is cleared before DoOrderEnable so the deferred enable runs only once.
	/// </summary>
	void Update(){
		if( mPriorOrder != null ){
			if( !mPriorOrder.isBusy ){
				mPriorOrder = null;
				DoOrderEnable();
			}
		}
	}
	
	public string StringHierarchy(){
		if( OrderedLists == null || OrderedLists.Length == 0 )
			return "\t" + name + "\n\t\t(empty)\n";
		
		StringBuilder sb = new StringBuilder( OrderedLists.Length * 8 );
		sb.Append( "\t" );
		sb.Append( name );
		sb.Append( "\n" );
		
		foreach( FreezerScrollableList scrollOrder in OrderedLists ){
			sb.Append( "\t\t" );
			sb.Append( scrollOrder.name );
			sb.Append( "\n" );
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// Resets to index 0, not -1, and forgets the prior order and the remembered list.
	/// </summary>
	public void ClearOrder(){
		foreach( FreezerScrollableList scrollOrder in OrderedLists ){
			if( scrollOrder != null )
				scrollOrder.ClearList();
		}
		
		mOrderIndex = 0;
		mPriorOrder = null;
		ListToEnableOnActivate = null;
	}
	
	/// <summary>
	/// Moves forward to the next available index. The current list leaves with planar motion, and
	/// the new one enters vertically after TransitionEntranceDelay. mOrderIndex changes at once,
	/// although the list arrives later.
	/// </summary>
	public FreezerScrollableList OrderLeft( ItemAppearance appear = ItemAppearance.RESTORE ){
		if( isBusy ){
			Debug.LogError( "Unable to OrderLeft while busy" );
			return curList;
		}
		int curIndex = this.curIndex;
		int nextIndex = nextAvailableIndex;
		if( curIndex == nextIndex ){
			// Unavailable. Bounce.
			return OrderBounce( SinkDir.SINK_LEFT );
		}
		FreezerScrollableList scrollOrderNext = OrderedLists[ nextIndex ];
		TransitionOut( curList, SinkAnimation.MovementMode.PLANAR );
		StartCoroutine( TransitionIn(
				scrollOrderNext, 
				SinkAnimation.MovementMode.VERTICAL, 
				PlayAreaConstants.FreezerProps.TransitionEntranceDelay,
				appear ) );
		mOrderIndex = nextIndex;
		return curList;
	}
	
	/// <summary>
	/// The mirror of OrderLeft: it moves backward, the list leaves vertically and the new one
	/// enters planar.
	/// </summary>
	public FreezerScrollableList OrderRight( ItemAppearance appear = ItemAppearance.RESTORE ){
		if( isBusy ){
			Debug.LogError( "Unable to OrderRight while busy" );
			return curList;
		}
		int curIndex = this.curIndex;
		int prevIndex = prevAvailableIndex;
		if( curIndex == prevIndex ){
			// Unavailable. Bounce.
			return OrderBounce( SinkDir.SINK_RIGHT );
		}
		FreezerScrollableList scrollOrderPrev = OrderedLists[ prevIndex ];
		TransitionOut( curList, SinkAnimation.MovementMode.VERTICAL );
		StartCoroutine( TransitionIn(
				scrollOrderPrev, 
				SinkAnimation.MovementMode.PLANAR,
				PlayAreaConstants.FreezerProps.TransitionEntranceDelay,
				appear ) );
		mOrderIndex = prevIndex;
		return curList;
	}
	
	/// <summary>
	/// No list comes in; index -1 makes curList and curListName null.
	/// </summary>
	public void OrderOut(){
		if( curList == null )
			return;
		TransitionOut( curList, SinkAnimation.MovementMode.PLANAR );
		mOrderIndex = -1;
	}
	
	public FreezerScrollableList OrderTo( 
				int targetNdx,
				[Optional,DefaultParameterValue(ItemAppearance.RESTORE)] ItemAppearance appear,
				[Optional,DefaultParameterValue(SinkDir.SINK_CHOOSE)] SinkDir sinkDir ){
		// This also catches -1 from a failed ListIndex lookup.
		if( targetNdx < 0 || targetNdx >= OrderedLists.Length )
			return curList;
		// Redundant order call.  Do nothing.
		if( targetNdx == mOrderIndex )
			return curList;
		if( isBusy ){
			Debug.LogError( "Unable to OrderTo while busy" );
			return curList;
		}
		FreezerScrollableList destOrder = listAt( targetNdx );
		if( !destOrder.Available ){
			// Unavailable. Bounce.
			Debug.Log( string.Format( "{0} unable to transition to unavailable order {1}", name, destOrder.name ) );
			return OrderBounce( SinkDir.SINK_RANDOM );
		}
		bool animateLeft;
		// dToOrder counts forward steps and dFromOrder backward steps. With 5 lists, current 4 and
		// target 1, they are 2 and 3, so the move goes left (forward) like OrderLeft. With 4
		// lists, 0 to 2 gives 2 and 2, so the direction is random.
		if( sinkDir == SinkDir.SINK_CHOOSE || sinkDir == SinkDir.SINK_RANDOM ){
			// Gather the two directions we could use to get to the target.
			int dDirect = targetNdx - mOrderIndex;
			int dWrap = mOrderIndex - targetNdx;
			
			// Adjust for negative values doing modulo. 
			int dToOrder = dDirect;
			if( dToOrder < 0 )
				dToOrder += count;
			int dFromOrder = dWrap;
			if( dFromOrder < 0 )
				dFromOrder += count;
			
			// Assert them.
			Asserts.Assert( dToOrder >= 0 && dToOrder < count );
			Asserts.Assert( dFromOrder >= 0 && dFromOrder < count );
			
			// Constructed for the Right-To=>Left direction.
			if( dToOrder < dFromOrder ){
				animateLeft = true;
			} else if( dFromOrder < dToOrder ){
				animateLeft = false;
			} else {
				Asserts.Assert( count > 2 );  // Already handled count==1, count==2 has to be unequal.
				// If count == 2 then equivalence is impossible (one is right and one is left).
				// If count == 1 then nothing happens at all.
				animateLeft = UnityEngine.Random.value >= 0.5f;
			}
		} else {
			// An explicit direction other than SINK_LEFT animates as a right move.
			animateLeft = sinkDir == SinkDir.SINK_LEFT;
		}
		if( animateLeft ){
			TransitionOut( curList, SinkAnimation.MovementMode.PLANAR );
			StartCoroutine( TransitionIn( 
						destOrder, 
						SinkAnimation.MovementMode.VERTICAL,
						PlayAreaConstants.FreezerProps.TransitionEntranceDelay,
						appear ) );
		} else {
			TransitionOut( curList, SinkAnimation.MovementMode.VERTICAL );
			StartCoroutine( TransitionIn( 
						destOrder, 
						SinkAnimation.MovementMode.PLANAR,
						PlayAreaConstants.FreezerProps.TransitionEntranceDelay,
						appear ) );
		}
		mOrderIndex = targetNdx;
		return curList;
	}
	
	public FreezerScrollableList OrderTo( FreezerScrollableList list,
				[Optional,DefaultParameterValue(ItemAppearance.RESTORE)] ItemAppearance appear,
				[Optional,DefaultParameterValue(SinkDir.SINK_CHOOSE)] SinkDir sinkDir ){
		return OrderTo( ListIndex( list ), appear, sinkDir );
	}

	public FreezerScrollableList OrderTo( string listName,
				[Optional,DefaultParameterValue(ItemAppearance.RESTORE)] ItemAppearance appear,
				[Optional,DefaultParameterValue(SinkDir.SINK_CHOOSE)] SinkDir sinkDir ){
		return OrderTo( ListIndex( listName ), appear, sinkDir );
	}
	
	/// <summary>
	/// SINK_RANDOM picks a side at random. A left bounce negates the distance so the list swings
	/// toward negative x. Marking the list busy for the bounce makes order calls refuse to move
	/// until it ends.
	/// </summary>
	public FreezerScrollableList OrderBounce( SinkDir dir ){
		if( dir == SinkDir.SINK_RANDOM )
			dir = MathUtils.RandBool ? SinkDir.SINK_LEFT : SinkDir.SINK_RIGHT;
		
		float bounceDistance = PlayAreaConstants.ShToWorld( MagnetMaker.Bounce.BounceDistanceSh );
		if( dir == SinkDir.SINK_LEFT ){
			if( MagnetMaker.Bounce.DoLights )
				FreezerInputHandler.ShowLeftEndLight();
			bounceDistance = -bounceDistance;
		} else {
			if( MagnetMaker.Bounce.DoLights )
				FreezerInputHandler.ShowRightEndLight();
		}
		
		mCurBounceDistance = bounceDistance;
		if( MagnetMaker.Bounce.DoBounce && curList != null ){
			iTween.ValueTo( curList.gameObject, iTween.Hash( 
					"from", 0,
					"to", (float)MagnetMaker.Bounce.NumBounces,
					"time", MagnetMaker.Bounce.BounceDuration,
					"easetype", iTween.EaseType.linear,
					"onupdate", "UpdateBounce",
					"onupdatetarget", gameObject,
					"oncomplete", "CompleteBounce",
					"oncompletetarget", gameObject ) );
			curList.MarkBusy( MagnetMaker.Bounce.BounceDuration );
		}
		return curList;
	}
	
	/// <summary>
	/// s runs from 0 to NumBounces. The amplitude falls linearly to 0 while sin(pi/2 * s) swings,
	/// so with NumBounces 2 and distance D, s = 1 gives x = D/2 and s = 2 gives 0.
	/// </summary>
	void UpdateBounce( float s ){
		float piOver2T = Mathf.PI/2.0f * s;
		float curPos = Mathf.Lerp( mCurBounceDistance, 0.0f, s / MagnetMaker.Bounce.NumBounces );
		float x = Mathf.Sin( piOver2T ) * curPos;		
		
		// Bounce!
		Transform tx = curList.transform;
		Vector3 p = tx.localPosition;
		tx.localPosition = new Vector3( x, p.y, p.z );
	}
	
	/// <summary>
	/// Snaps x back to 0 in case the last update stopped short.
	/// </summary>
	void CompleteBounce(){
		Transform tx = curList.transform;
		Vector3 p = tx.localPosition;
		tx.localPosition = new Vector3( 0, p.y, p.z );
	}
	
	/// <summary>
	/// Input is taken off the list before it is marked busy, and each item gets the movement mode
	/// and TRANSIT_OUT state.
	/// </summary>
	private void TransitionOut( FreezerScrollableList list, SinkAnimation.MovementMode dir ){
		if( list != null ){
			FreezerInputHandler.DeactivateList( list );
			list.MarkBusy( list.TransitOutBusyTime );
			ApplyActionToListItems( delegate( FreezerScrollItem x ){
					x.MoveMode = dir;
					x.transitState = TransitionState.TRANSIT_OUT;
				}, list );
			PlayOutSound( dir );
		}
	}
	
	private IEnumerator TransitionOut( FreezerScrollableList list, SinkAnimation.MovementMode dir, float exitDelay ){
		if( exitDelay > 0 )
			yield return new WaitForSeconds( exitDelay );
		TransitionOut( list, dir );
	}
	
	/// <summary>
	/// After the delay, the appearance is applied before input goes to the list and before the
	/// items are set to TRANSIT_IN with the given mode.
	/// </summary>
	private IEnumerator TransitionIn( FreezerScrollableList list, SinkAnimation.MovementMode dir, float entranceDelay, ItemAppearance appear ){
		if( entranceDelay > 0 )
			yield return new WaitForSeconds( entranceDelay );
		
		list.OnListActivated();
		
		ApplyItemAppearance( list, appear );
		
		FreezerInputHandler.ActivateList( list, true );
		
		list.MarkBusy( list.TransitInBusyTime );
		
		ApplyActionToListItems( delegate( FreezerScrollItem x ){
				x.MoveMode = dir;
				x.transitState = TransitionState.TRANSIT_IN;
			}, list );
		
		PlayInSound( dir );
		
		StartCoroutine( CompleteListEnable( list, FridgeFreezerInput.instance.FreezerSinkParams.TransitInTime ) );
	}
	
	private void PlayOutSound( SinkAnimation.MovementMode dir ){
		if( dir == SinkAnimation.MovementMode.PLANAR ){ 
			AudioMixer.Play( "PlainTiles" );
		} else {
			AudioMixer.Play( "PlainTiles", FridgeFreezerInput.instance.FreezerVertOutSoundDelay );
		}
	}
	
	private void PlayInSound( SinkAnimation.MovementMode dir ){
		if( dir == SinkAnimation.MovementMode.PLANAR ){ 
			AudioMixer.Play( "PlainTiles", FridgeFreezerInput.instance.FreezerPlanarInSoundDelay );
			FreezerInputHandler.MarkSoundBusy( FridgeFreezerInput.instance.FreezerPlanarInSoundDelay + 0.225f ); // 0.225f is roughly delay from sound-to-gun-release
		} else {
			AudioMixer.Play( "PlainTiles", FridgeFreezerInput.instance.FreezerVertInSoundDelay );
			FreezerInputHandler.MarkSoundBusy( FridgeFreezerInput.instance.FreezerVertInSoundDelay + 0.1f );
		}
	}

	/// <summary>
	/// With a prior order, enabling waits in Update until that order is no longer busy; with none,
	/// it happens at once.
	/// </summary>
	public void OnOrderEnable( FreezerOrder priorOrder ){
		mPriorOrder = priorOrder;
		if( mPriorOrder == null ){
			DoOrderEnable();
		}
	}
	
	/// <summary>
	/// Acts only when the input handler's active list belongs to this order. It remembers that list
	/// for the next enable and slides it out.
	/// </summary>
	public void OnOrderDisable(){
		FreezerScrollableList curList = FreezerInputHandler.curList;
		if( curList == null )
			return;
		mPriorOrder = null;
		if( Contains( curList ) ){
			ListToEnableOnActivate = curList;
			TransitionOut( curList, SinkAnimation.MovementMode.PLANAR );
		} else {
			Debug.LogWarning( "Order disabled when active list does not belong to it.  Not illegal, but be sure this is what you want." );
			return;
		}
	}
	
	/// <summary>
	/// Shows the activation list immediately, without a transit animation. It places the list at
	/// the world origin, puts the items in their interface positions, and syncs mOrderIndex to it.
	/// </summary>
	protected void DoOrderEnable(){
		FreezerScrollableList toShow = GetActivationList();
		if( toShow == null )
			return;
		
		toShow.OnListActivated();
		
		toShow.ActivateAllChildren();

		ApplyItemAppearance( toShow, DefaultAppearance );
		
		toShow.transform.position = Vector3.zero;
		
		toShow.AssignItemsToInterfacePositions();
		
		mOrderIndex = ListIndex( toShow );
		
		FreezerInputHandler.ActivateList( toShow, true );
		
		CompleteListEnable( toShow, 0 );
	}
	
	/// <summary>
	/// Null Items is an error except on the phrase word list, which is skipped without logging.
	/// </summary>
	private void ApplyActionToListItems( ScrollItemActor f, FreezerScrollableList list ){
		if( list == null ){
			Debug.LogError( "Null list!" );
			return;
		}
		if( list.Items == null ){
			if( list.name != FreezerPhraseWordList.NAME )
				Debug.LogError( "Null items in list " + list.name );
			return;
		}
		foreach( FreezerScrollItem i in list.Items ){
			f( i );
		}
	}
	
	private IEnumerator CompleteListEnable( FreezerScrollableList list, float delay ){
		if( delay > 0 )
			yield return new WaitForSeconds( delay );
	}
	
	/// <summary>
	/// A RESTORE that survives becomes the default case and changes nothing.
	/// </summary>
	private void ApplyItemAppearance( FreezerScrollableList list, ItemAppearance appear ){
		if( !list.FirstScrollApplied && appear == ItemAppearance.RESTORE ){
			appear = DefaultAppearance;
		} else if( appear == ItemAppearance.DEFAULT ){
			appear = DefaultAppearance;
		}
		
		// Special case for eligible words.
		if( appear == DefaultAppearance && list.GetType() == typeof( FreezerEligibleWordList ) ){
			FreezerEligibleWordList ewList = list as FreezerEligibleWordList;
			ewList.ScrollToSolved();
		} else {		
			switch( appear ){
			case ItemAppearance.SCROLL_TO_TOP:
				list.SetToScrollToTop();
				break;
			case ItemAppearance.SCROLL_TO_BOTTOM:
				list.SetToScrollToBottom();
				break;
			case ItemAppearance.AT_TOP:
				list.SetToTop();
				break;
			case ItemAppearance.AT_CENTER:
				list.SetToCenter();
				break;
			case ItemAppearance.AT_BOTTOM:
				list.SetToBottom();
				break;
			default:
				break;
			}
		}
	}
}
