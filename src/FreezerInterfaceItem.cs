/*
 * Abstract base for freezer list items that wrap a magnet, adding list attachment, tilt, right
 * alignment, collider sizing, sink setup, tap gating and check or X marks. CompleteItemSetup is
 * the finishing step: it requires initialized bounds (normally from the magnet size in Awake),
 * tilts, aligns, sizes the collider, configures the sink, registers tap input and then starts any
 * transition queued before setup. PlaceAtZ and RealignContentsToRight keep mBounds.center and
 * mInterfacePos in step so RenormalizeToInterfacePosition can restore the resting pose. One guess
 * mark at a time is tracked in GuessMadeMark; creating one kind replaces the other.
 */
#define _DEBUG

using System;
using UnityEngine;

#region FreezerInterfaceItem
/// <summary>
/// Introduces a few features that all FreezerScrollableItems should have.
/// </summary>
public abstract class FreezerInterfaceItem : TransitionInterfaceElement, FreezerScrollItem, GrayableItem {
	protected FreezerScrollableList ParentList;
	protected Bounds mBounds;
	protected BoxCollider mCollider;
	/// <summary>
	/// Set once bounds have a real size; a subclass may set it before base.Awake to keep its own
	/// bounds.
	/// </summary>
	protected bool mBoundsInitialized;
	/// <summary>
	/// Current check or X mark child; null when none.
	/// </summary>
	protected Transform GuessMadeMark;
	public abstract float ItemSpacing { get; } // build-in because of rotation

	
	public bool AllowTilt=true;
	protected FreezerInterfaceItem() : base() {
	}
	/// <summary>
	/// Taps pass when no list is attached or the list scrolls slower than TapThresholdSpeed; equal
	/// speed blocks them.
	/// </summary>
	public bool ScrollTapAllowed {
		get {
			if(ParentList==null) {
				return true;
			}
			float s=ParentList.Speed;
			return ( s<MagnetMaker.Freezer._List.TapThresholdSpeed );
		}
	}
	public override string InSoundName { get { return string.Empty; } }
	public override string OutSoundName { get { return string.Empty; } } // Transitions handled elsewhere
	public override float InSoundLeadTime { get { return 0.0f; } }
	public override float OutSoundLeadTime { get { return 0.0f; } }
	public virtual bool PlayTickSound { get { return true; } } // while scrolling
	public override FridgeFreezerType FFType { get { return FridgeFreezerType.FREEZER; } }
	#region FreezerInterfaceElement
	protected override void Awake() {
		base.Awake();
		// Skips the reset when a subclass already filled the bounds, as FreezerPhraseWordMagnet
		// does before calling base.Awake.
		if(!mBoundsInitialized) {
			mBounds=new Bounds();
		}
		// With no Magnet yet, mBoundsInitialized stays false, which the assertion in
		// CompleteItemSetup checks.
		if(Magnet!=null && !mBoundsInitialized) {
			mBounds.size=Magnet.magnetSize;
			mBoundsInitialized=true;
		}
	}
	public override Collider _Collider { get { return Go.collider; } }
	protected override void Start() {
		base.Start();
	}
	//---------FreezerScrollableItem
	public virtual void CompleteItemSetup() {
		Asserts.Assert(mBoundsInitialized);
		if(AllowTilt) {
			Tx.localRotation=Quaternion.Euler(0f, PlayAreaConstants.FreezerProps.AngleOfTilt, 0f);
		}
		RealignContentsToRight();
		SetupCollider();
		SetupSink();
		// Registered after the collider is sized, so the tap area already includes the spacing.
		FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
		// if TransitState has been queried and a transition change was called ahead of setup completion,
		// this will induce that transition here
		SetupCompleteTransitionCheck();
	}
	protected void SetupCompleteTransitionCheck() {
		mSetupComplete=true;
		if(mAnteTransition!=TransitionState.IDLE) {
			transitState=mAnteTransition;
			// Cleared so the queued request is started only once.
			mAnteTransition=TransitionState.IDLE;
		}
	}
	//ITEM
	public virtual Bounds GetBounds() { return mBounds; }
	public virtual void PlaceAtZ(float localZ) {
		Vector3 irp=Tx.localPosition;
		float localY=PlayAreaConstants.instance.MagnetDepth*0.5f;
		Tx.localPosition=new Vector3(irp.x, localY, localZ);
		mBounds.center=Tx.position;
		mInterfacePos=Tx.localPosition;
		RealignContentsToRight();
	}
	public virtual void RenormalizeToInterfacePosition() {
		Tx.localPosition=mInterfacePos;
		if(AllowTilt) {
			Tx.localRotation=Quaternion.Euler(0f, PlayAreaConstants.FreezerProps.AngleOfTilt, 0f);
		}
	}
	public virtual void AttachToList(FreezerScrollableList list) {
		ParentList=list;
	}
	public Transform ItemTx { get { return Tx; } }
	public virtual void RealignContentsToRight() {
		// Half width comes from the bounds, not from a fixed item length.
		float item_half_width=mBounds.extents.x;
		// Tilt about Y turns half the magnet height into an X offset; height 2 at 30 degrees gives
		// 1*sin30 = 0.5.
		Vector3 rotated_extents=Tx.localRotation*new Vector3(0.0f, 0.0f, Magnet.magnetHeight*0.5f);
		float perc_x=PlayAreaConstants.FreezerProps.RightAlignX-item_half_width+rotated_extents.x;
		Vector3 p=Tx.localPosition;
		Tx.localPosition=new Vector3(perc_x, p.y, p.z);
		mBounds.center=Tx.position;
		mInterfacePos=Tx.localPosition;
	}
	protected virtual void SetupCollider() {
		if(Magnet==null) {
			return;
		}
		mCollider=Magnet.collider as BoxCollider;
		if(mCollider==null) {
			return;
		}
		float w=Magnet.magnetWidth;
		float d=Magnet.magnetDepth;
		float h=Magnet.magnetHeight;
		float s=ItemSpacing;
		// Collider height grows by one ItemSpacing, so taps in the gap between items still hit;
		// e.g. height 1, spacing 0.2 gives 1.2.
		mCollider.size=new Vector3(w, d, h+s);
	}
	public virtual void SetCollider(BoxCollider bc) {
		mCollider=bc;
	}

	protected override void SetupSink() {
		if(mSink!=null) {
			mSink.Setup(PlayAreaConstants.instance.FreezerGeometry, this, mBounds.extents,
			            FridgeFreezerInput.instance.FreezerSinkParams, PlayAreaConstants.FreezerProps.AngleOfTilt, this);
		}
		else {
			// Reached only without a sink, which the assertion treats as an error.
			Asserts.Assert(false);
		}
	}
	/// <summary>
	/// Overload with caller-supplied parameters; without a sink it does nothing.
	/// </summary>
	public void SetupSink(SinkAnimationParams sap) {
		if(mSink!=null) {
			mSink.Setup(PlayAreaConstants.instance.FreezerGeometry, this, mBounds.extents, sap, PlayAreaConstants.FreezerProps.AngleOfTilt, this);
		}
	}
	//FreezerScrollableItem
	bool FreezerScrollItem.isSetupComplete { get { return isSetupComplete; } }
	#endregion

	#region FreezerScrollItem
	/// <summary>
	/// Unity's bool conversion is false for both null and destroyed objects.
	/// </summary>
	public bool HasMark { get { return (bool)GuessMadeMark; } }
	public void DestroyGuessMark() {
		if((bool)GuessMadeMark) {
			GameObject.Destroy(GuessMadeMark.gameObject);
			GuessMadeMark=null;
		}
	}
	public void CreateCheckMark() {
		// Keeps an existing mark whose name contains Check, so the test depends on the prefab's
		// name.
		if((bool)GuessMadeMark && GuessMadeMark.name.Contains("Check")) {
			return;
		}
		DestroyGuessMark();
		GuessMadeMark=Instantiate(MagnetMaker.Freezer.CorrectMarkPrefab) as Transform;
		// Sized from the smaller magnet side: width 4, height 2 gives x_scale 1.5, pad 0.2, center
		// x -4*0.5+0.2+0.75 = -1.05 and z 0.2+0.75 = 0.95.
		float pmindim=Mathf.Min(magnetWidth, magnetHeight);
		float x_scale=0.75f*pmindim;
		float pad=0.1f*pmindim;
		Checkmark cm=GuessMadeMark.GetComponent<Checkmark>();
		float plcenterx=magnetWidth*-0.5f+pad;
		float plcenterz=pad;
		GuessMadeMark.parent=Tx;
		GuessMadeMark.localPosition=Vector3.zero;
		GuessMadeMark.localRotation=Quaternion.identity;
		cm.FinalScale=new Vector3(x_scale, x_scale, x_scale);
		cm.Center=new Vector3(plcenterx+x_scale*0.5f, PlayAreaConstants.MagnetTextDepth, plcenterz+x_scale*0.5f);
	}
	/// <summary>
	/// Create an X mark
	/// </summary>
	public void CreateXMark() {
		if((bool)GuessMadeMark && GuessMadeMark.name.Contains("X")) {
			return;
		}
		DestroyGuessMark();
		GuessMadeMark=Instantiate(MagnetMaker.Freezer.IncorrectMarkPrefab) as Transform;
		float pmindim=Mathf.Min(magnetWidth, magnetHeight);
		// X mark is smaller, 0.4 of the smaller side, and its Z is not padded.
		float x_scale=0.4f*pmindim;
		float pad=0.1f*pmindim;
		DrawnX cm=GuessMadeMark.GetComponent<DrawnX>();
		float plcenterx=magnetWidth*-0.5f+pad;
		float plcenterz=0.0f;
		GuessMadeMark.parent=Tx;
		GuessMadeMark.localPosition=Vector3.zero;
		GuessMadeMark.localRotation=Quaternion.identity;
		cm.FinalScale=new Vector3(x_scale, x_scale, x_scale);
		cm.Center=new Vector3(plcenterx+x_scale*0.5f, PlayAreaConstants.MagnetTextDepth, plcenterz+x_scale*0.5f);
	}
	#endregion
}
#endregion
