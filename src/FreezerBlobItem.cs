/*
 * Makes a freezer item that ignores input: it never grays out, holds and taps on it are refused
 * and do nothing, and its spacing is just ExtraSpacing. It measures its bounds as the combined
 * bounds of its children, activating the object for the measurement if it is inactive.
 * SetupCollider measures only once, while RecalculateBounds always measures again with the
 * rotation cleared. RealignContentsToRight uses those bounds to place the item against the right
 * edge.
 */
using UnityEngine;

public class FreezerBlobItem : FreezerInterfaceItem {
	public float ExtraSpacing;
	
	/// <summary>
	/// Runs base setup only while Tx is unassigned, and measures bounds only once;
	/// mBoundsInitialized stops a later Awake from replacing bounds already computed.
	/// </summary>
	protected override void Awake(){
		if( Tx == null ){
			base.Awake();
		}
		if( !mBoundsInitialized ){
			mBounds = new Bounds();
		}
		if( !mBoundsInitialized ){
			SetupCollider();
		}
	}
	
	public Bounds BlobBounds{
		get{ return mBounds; }
		set{ mBounds = value; }
	}
	
	protected override void Start(){
		base.Start();
	}
	
	protected virtual void OnEnable(){
		Tx.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Activates the hierarchy around SetupCollider so that it measures active children, then
	/// restores the inactive state if it had to activate.
	/// </summary>
	public void GatherItemComponents(){
		DoComponentGather();
		bool deactivate = false;
		if( !gameObject.activeInHierarchy ){
			GameObjectUtils.SetActiveRecursively( gameObject, true );
			deactivate = true;
		}
		SetupCollider();
		if( deactivate )
			gameObject.SetActive( false );
	}
	
	public override bool GrayedOut{
		get{ return false; }
		set{}
	}
	
	public override float ItemSpacing{
		get{ return ExtraSpacing; }
	}
	
	public override bool BeginHold (FingerHoldNotifier notifier)
	{
		return false;
	}	
	public override void EndHold (FingerHoldNotifier notifier, bool fingerDown)
	{
	}	
	public override void ReceiveTap (int fingerIndex, Vector2 fingerPos)
	{
	}
	public override bool Tap (FingerHoldNotifier notifier)
	{
		return false;
	}		
	public override bool IsTapped ()
	{
		return false;
	}
	
	protected override void SetupCollider(){
		if( mBoundsInitialized )
			return;
		
		bool deactivate = false;
		if( !gameObject.activeInHierarchy ){
			GameObjectUtils.SetActiveRecursively( gameObject, true );
			deactivate = true;
		}
		
		mBounds = InterfaceUtils.CombinedOverallBoundsFromChildren( transform, PlayAreaConstants.instance.MagnetDepth );
		mBoundsInitialized = true;
		
		if( deactivate )
			gameObject.SetActive( false );
	}
	
	public void RecalculateBounds(){
		bool deactivate = false;
		if( !gameObject.activeInHierarchy ){
			GameObjectUtils.SetActiveRecursively( gameObject, true );
			deactivate = true;
		}
		// The rotation is cleared while measuring so the bounds are taken unrotated, then put
		// back.
		Quaternion stagedRot = Tx.localRotation;
		Tx.localRotation = Quaternion.identity;
		mBounds = InterfaceUtils.CombinedOverallBoundsFromChildren( transform, PlayAreaConstants.instance.MagnetDepth );
		Tx.localRotation = stagedRot;
		if( deactivate )
			gameObject.SetActive( false );
	}

	
	public override void RealignContentsToRight(){
		bool deactivate = false;
		if( !gameObject.activeInHierarchy ){
			GameObjectUtils.SetActiveRecursively( gameObject, true );
			deactivate = true;
		}
		
		// Position so that the furthest right edge of the content is at RightAlignX.
		float contentHalfWidth = mBounds.extents.x;
		// The z extent is rotated by the local rotation, and its x part shifts the position. With
		// no rotation emOff.x is 0, so RightAlignX 5 and extents.x 1.5 give xpos 3.5.
		Vector3 emOff = Tx.localRotation * ( new Vector3( 0, 0, mBounds.extents.z ) );
		float xpos = PlayAreaConstants.FreezerProps.RightAlignX - contentHalfWidth + emOff.x;
		
		Vector3 curPos = Tx.localPosition;
		Tx.localPosition = new Vector3( xpos, curPos.y, curPos.z );
		
		// Stores the new world center and interface position so later layout uses the moved spot.
		mBounds.center = Tx.position;
		mInterfacePos = Tx.localPosition;

		if( deactivate )
			gameObject.SetActive( false );
	}
}
