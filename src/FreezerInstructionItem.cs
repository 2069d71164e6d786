/*
 * Builds a freezer-list entry that shows one or more lines of right-anchored text stacked along
 * local Z between two bar separators, and lets a scrollable list place, realign and animate it.
 * SetupInstructions creates the text meshes and bars as children, then sizes the bounds,
 * configures the sink animation, tilts the item and right-aligns it. PlaceAtZ and
 * RealignContentsToRight keep mBounds.center and mInterfacePos in step with the transform, so
 * RenormalizeToInterfacePosition can restore the resting pose. A transition requested before setup
 * is held in mAnteTransition and started when setup ends. Awake must run first, because it caches
 * Tx and adds the sink.
 */
#define _DEBUG

using System.Text;
using UnityEngine;

//*******class FreezerInstructionItem
public class FreezerInstructionItem : MonoBehaviour, FreezerScrollItem, GrayableItem, InterfaceElement, SinkContainer, Sinkable {
	public Transform BarSeparatorPrefab;
	public Transform UpperBar;
	public Transform LowerBar;
	public TextMesh[] Text;
	/// <summary>
	/// Cached transform set in Awake; every method that reads Tx depends on Awake having run.
	/// </summary>
	private Transform Tx;
	/// <summary>
	/// Size is set by SetupBounds. The center is set to the local position by PlaceAtZ and then
	/// overwritten with the world position by RealignContentsToRight, which PlaceAtZ calls last.
	/// The extents are handed to the sink.
	/// </summary>
	private Bounds mBounds;
	/// <summary>
	/// Resting local position recorded after each placement or realignment;
	/// RenormalizeToInterfacePosition and TRANSIT_IN both return the item here.
	/// </summary>
	private Vector3 mInterfacePos;
	protected FreezerScrollableList ParentList;
	
	/// <summary>
	/// Transition requested before setup finished; transitState returns it until mSetupComplete is
	/// true, and SetupCompleteTransitionCheck then applies it.
	/// </summary>
	private TransitionState mAnteTransition;
	/// <summary>
	/// Space-joined text of all lines; null until SetupInstructions runs.
	/// </summary>
	private string mInstructions=null;
	private StandardFreezerSink mSink;
	public string Instructions { get { return mInstructions; } }
	//---------FreezerInterfaceElement
	void Awake() {
		Tx=transform;
		mBounds=new Bounds();
		// The sink drives the in and out animations and backs SinkAnim, MoveMode and transitState.
		if(mSink==null) {
			mSink=gameObject.AddComponent<StandardFreezerSink>();
		}
	}
	void Start() {
		
	}
	protected bool mSetupComplete;
	void SetupCompleteTransitionCheck() {
		mSetupComplete=true;
		// Setting transitState now goes through the setter with mSetupComplete true, so a queued
		// request starts the sink animation instead of being stored again.
		if(mAnteTransition!=TransitionState.IDLE) {
			transitState=mAnteTransition;
		}
	}
	public bool isSetupComplete { get { return mSetupComplete; } }
	//---------------
	
	
	
	//---------FreezerScrollableItem
	public void CompleteItemSetup() {
		RealignContentsToRight();
	}
	public Bounds GetBounds() { return mBounds; }
	public void PlaceAtZ(float localZ) {
		Vector3 irp=Tx.localPosition;
		// Keeps only X from the current position; Y is raised by half the magnet depth.
		float localY=PlayAreaConstants.instance.MagnetDepth*0.5f;
		Tx.localPosition=new Vector3(irp.x, localY, localZ);
		mBounds.center=Tx.localPosition;
		mInterfacePos=Tx.localPosition;
		// Realignment runs last so X is recomputed from the right edge and the saved interface
		// position includes the new Z.
		RealignContentsToRight();
	}
	public void RenormalizeToInterfacePosition() {
		Tx.localPosition=mInterfacePos;
		Tx.localRotation=Quaternion.Euler(0f, PlayAreaConstants.FreezerProps.AngleOfTilt, 0f);
	}
	public void AttachToList(FreezerScrollableList list) {
		ParentList=list;
	}
	public Transform ItemTx { get { return Tx; } }
	public float ItemSpacing { get { 
		// Reads MagnetMaker.Freezer.InstructionSpacingSh, while the line gaps in SetupInstructions
		// use PlayAreaConstants.FreezerProps.InstructionSpacingSh.
		return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.InstructionSpacingSh);
	} }
	public bool PlayTickSound { get { return true; } }
	public SinkAnimation SinkAnim { get { return mSink; } }
	public SinkAnimation.MovementMode MoveMode {
		get { return mSink.Mode; }
		set { mSink.Mode=value; }
	}
	public bool GrayedOut {
		get { return false; }
		set { /* do nothing */ }
	}
	//----------------
	
	//--------Sinkable
	public bool isVisible { get {
		// Visible if any child renderer is visible; a new array is fetched on every read.
		Renderer[] mrs=GetComponentsInChildren<Renderer>();
		foreach(Renderer mr in mrs) {
			if(mr.isVisible) {
				return true;
			}
		}
		return false;
	} }
	public Transform sinkTarget { get { return Tx; } }
	public virtual void OnTransitionInBegin(SinkAnimation sink) {}
	public virtual void OnTransitionInComplete(SinkAnimation sink) {}
	public virtual void OnTransitionOutBegin(SinkAnimation sink) {}
	public virtual void OnTransitionOutComplete(SinkAnimation sink) {}
	public string InSoundName { get { return string.Empty; } }
	public string OutSoundName { get { return string.Empty; } }
	public float InSoundLeadTime { get { return 0f; } }
	public float OutSoundLeadTime { get { return 0f; } }
	//------------
	#region setup
	public void SetupInstructions(string instr, Transform parentTx=null, float textScale=-1) {
		SetupInstructions(new string[] { instr }, parentTx, textScale);
	}
	/// <summary>
	/// A null parentTx puts the item at scene root, and a textScale of zero or less keeps the
	/// prefab's scale.
	/// </summary>
	public void SetupInstructions(string[] instr, Transform parentTx=null, float textScale=-1 ) {
		Tx.parent=parentTx;
		// Children are positioned in an untilted frame; the tilt is applied near the end.
		if(Tx.localRotation!=Quaternion.identity) {
			Tx.localRotation=Quaternion.identity;
		}
		StringBuilder sb=new StringBuilder(64);
		float i_length=PlayAreaConstants.FreezerProps.ItemLength;
		int cnt=0;
		Text=new TextMesh[instr.Length];
		FontHeights fh=null;
		float vaa_char=0.0f, sbb_char=0;
		float spacing=PlayAreaConstants.ShToWorld(PlayAreaConstants.FreezerProps.InstructionSpacingSh);
		float total_height=0.0f;
		float twocenters=0.0f;
		float twocentersExtended=0.0f;
		float y=0.0f; // first text center position
		float ycharh=0.0f;
		foreach(string s in instr) {
			Transform tt=Instantiate(MagnetMaker.SansBoldBlack) as Transform;
			TextMesh tm=tt.GetComponent<TextMesh>();
			Text[cnt]=tm;
			tm.text=s;
			tm.anchor=TextAnchor.MiddleRight;
			if(textScale>0.0f) {
				tt.localScale=new Vector3(textScale, textScale, textScale);
			}
			float scale=tt.localScale.x;
			// Font metrics come from the first line only; later lines reuse them, which holds
			// because every line uses the same prefab and textScale.
			if(fh==null) {
				fh=PlayAreaConstants.GetFontHeights(tm);
				vaa_char=fh.VacantSpaceAbove(scale);
				sbb_char=fh.SpaceBelowBaseline(scale);
				ycharh=fh.CharacterHeight(scale);
				// Example: 3 lines, character height 1, spacing 0.4, space above 0.2, below 0.1
				// gives 3 + 0.2*2 + 0.3 = 3.7.
				total_height=ycharh*(float)instr.Length+spacing*0.5f*(float)(instr.Length-1)+vaa_char+sbb_char;
				// The upper bar sits half the block plus a full spacing above center and the lower
				// bar mirrors it below; with the numbers above both are 2.25 from center.
				twocenters=total_height*0.5f+spacing;
				twocentersExtended=-(total_height*0.5f+spacing);
				// First line's center is the block's top edge minus half the font's full height.
				y=total_height*0.5f-fh.FullHeight*scale*0.5f;
			}
			tt.parent=Tx;
			// Each line's right anchor sits at 0.495 of the item length, just inside the right
			// half; Z carries the vertical stacking.
			tt.localPosition=new Vector3(i_length*0.495f, PlayAreaConstants.MagnetTextOffset, y);
			// Steps down one character height plus half a spacing, the same gap counted in
			// total_height.
			y-=ycharh+spacing*0.5f;
			if(cnt==0) {
				sb.Append(instr[cnt]);
			}
			else {
				sb.Append(" ");
				sb.Append(instr[cnt]);
			}
			++cnt;
		}
		mInstructions=sb.ToString();
		UpperBar=Instantiate(BarSeparatorPrefab) as Transform;
		LowerBar=Instantiate(BarSeparatorPrefab) as Transform;
		Vector3 v=UpperBar.localScale;
		UpperBar.localScale=new Vector3(i_length, v.y, v.z);
		LowerBar.localScale=UpperBar.localScale;
		UpperBar.parent=Tx;
		LowerBar.parent=Tx;
		// Both bars are pushed further out by the bar spacing.
		twocenters+=PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.InstructionBarSpacingSh);
		twocentersExtended-=PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.InstructionBarSpacingSh);
		UpperBar.localPosition=new Vector3(0.0f, 0.0f, twocenters);
		LowerBar.localPosition=new Vector3(0.0f, 0.0f, twocentersExtended);
		// Order matters: bounds are measured from children, so text and bars must be parented
		// first; the sink takes the bounds extents, and realignment needs both the tilt and the
		// bounds.
		SetupBounds();
		SetupSink();
		Tx.localRotation=Quaternion.Euler(0f, PlayAreaConstants.FreezerProps.AngleOfTilt, 0f);
		RealignContentsToRight();
		// Runs last so a queued transition starts only after the sink is configured.
		SetupCompleteTransitionCheck();
	}
	private void SetupBounds() {
		// Only the size is set here; the center comes from placement and realignment.
		mBounds.size=InterfaceUtils.CombinedBoundsSizeFromChildren(Tx, PlayAreaConstants.instance.MagnetDepth);
	}
	public void RealignContentsToRight() {
		float item_half_width=PlayAreaConstants.FreezerProps.ItemLength*0.5f;
		// Rotating the half-depth along Z by the tilt gives the X the tilted corner adds; e.g.
		// extent 1 at 30 degrees adds 0.5, shifting the item right so its edge stays at
		// RightAlignX.
		Vector3 rotated_extents=Tx.localRotation*new Vector3(0.0f, 0.0f, mBounds.extents.z);
		float perc_x=PlayAreaConstants.FreezerProps.RightAlignX-item_half_width+rotated_extents.x;
		Vector3 p=Tx.localPosition;
		Tx.localPosition=new Vector3(perc_x, p.y, p.z);
		mBounds.center=Tx.position;
		mInterfacePos=Tx.localPosition;
	}
	private void SetupSink() {
		// mSink is null only if Awake has not run.
		if(mSink!=null) {
			mSink.Setup(PlayAreaConstants.instance.FreezerGeometry, this, mBounds.extents, 
				FridgeFreezerInput.instance.FreezerSinkParams, PlayAreaConstants.FreezerProps.AngleOfTilt, this);
		}
	}
	public Vector3 interfacePos { get { return mInterfacePos; } }
	#endregion
	
	#region transitions

	/// <summary>
	/// DYNAMIC whenever a sink exists.
	/// </summary>
	public TransitionCapacity transitCaps { get { return mSink==null ? TransitionCapacity.FIXED : TransitionCapacity.DYNAMIC; } }
	public TransitionState transitState { 
		get {
			if(mSink==null) {
				return TransitionState.IDLE;
			}
			if(!mSetupComplete) {
				return mAnteTransition;
			}
			return mSink.transitState;
		}
		// Before setup the request is stored; during a transit it is logged and ignored; assigning
		// IDLE after setup does nothing.
		set {
			if(!mSetupComplete) {
				mAnteTransition=value;
			}
			else if(inTransition) {
				Debug.LogError("Unable to begin transition while already in transit");
			}
			else if(value==TransitionState.TRANSIT_IN) {
				// Slides in toward the saved interface position, passing 0 as the second argument.
				mSink.TransitionIn(interfacePos, 0.0f);
			}
			else if(value==TransitionState.TRANSIT_OUT) {
				mSink.TransitionOut(0.0f);
			}
		}
	}
	public bool inTransition { get { 
		return transitState!=TransitionState.IDLE;
	} }
	#endregion
}
