/*
 * Shows a hint-type icon on the fridge whose texture follows its HintType; tapping it opens the
 * word-hint list scrolled to that type. CreateIcon instantiates the icon from a prefab, places it
 * at the hint region's icon position, and sets up its sink and tap interaction. Transition
 * callbacks run the base handling and are then forwarded to an optional TransitionListener.
 * FlipMagnet spins the magnet base a full turn while a parallel 0-to-1 tween calls BounceMagnet
 * each update to lift it and drop it back.
 */
using UnityEngine;
public class FridgeHintIcon : TransitionInterfaceElement
{
	protected HintType mType;
	/// <summary>
	/// This is a per-instance material taken from the icon plane's renderer in Awake. HType,
	/// SetOverrideTexture and IconTex all write its main texture, so Awake must have run before any
	/// of them.
	/// </summary>
	Material mIconMaterial;
	public Transform MagnetBase;
	public Transform IconPlaneBase;
	static Vector3 sIconSize ;
	public static Vector3 IconSize { get { return sIconSize; } }
	public Sinkable TransitionListener;
	public FlareOrbit Flare;
	public override void OnTransitionInBegin( SinkAnimation sink )
	{
		base.OnTransitionInBegin(sink);
		if ( TransitionListener != null ) { TransitionListener.OnTransitionInBegin(sink); }
	}
	public override void OnTransitionInComplete( SinkAnimation sink )
	{
		base.OnTransitionInComplete(sink);
		if ( TransitionListener != null ) { TransitionListener.OnTransitionInComplete(sink); }
	}
	public override void OnTransitionOutBegin( SinkAnimation sink )
	{
		base.OnTransitionOutBegin(sink);
		if ( TransitionListener != null ) { TransitionListener.OnTransitionOutBegin(sink); }
	}
	public override void OnTransitionOutComplete( SinkAnimation sink )
	{
		base.OnTransitionOutComplete(sink);
		if ( TransitionListener != null ) { TransitionListener.OnTransitionOutComplete(sink); }
	}
	public override string InSoundName { get { return FridgeFreezerInput.FridgeSinkSound.InSoundName; } }
	public override string OutSoundName { get { return FridgeFreezerInput.FridgeSinkSound.OutSoundName; } }
	public override float InSoundLeadTime { get { return AudioMixer.TileSounds.TileSoundTime; } }
	public override float OutSoundLeadTime { get { return AudioMixer.TileSounds.SecondaryClipLength; } }
	/// <summary>
	/// Setting the type also swaps the displayed texture for that type's prefab texture.
	/// </summary>
	public HintType HType 
	{ 
		get { return mType; } 
		set 
		{ 
			mType = value; 
			SetupDisplayedTextureForType(mType);
		} 
	}
	/// <summary>
	/// Records the type without loading its standard texture, so the given texture stays shown.
	/// </summary>
	public void SetOverrideTexture(HintType hType, Texture tex)
	{
		mType = hType; 
		mIconMaterial.mainTexture = tex;
	}
	public Texture IconTex { get { return mIconMaterial.mainTexture; } set { mIconMaterial.mainTexture = value; } }
	
	protected override void Awake()
	{
		mIconMaterial = IconPlaneBase.renderer.material;
		base.Awake();
	}
	protected override void Start ()
	{
		base.Start();
	}
	public void SetInterfacePos(Vector3 p)
	{
		mInterfacePos = p;
	}
	public override bool BeginHold(FingerHoldNotifier notifier)
	{
		return true;
	}
	public override void EndHold(FingerHoldNotifier notifier, bool fingerDown)
	{
	}
	/// <summary>
	/// The list is scrolled to the entry named by this icon's type before it is ordered, so it
	/// opens at that type.
	/// </summary>
	public override bool Tap(FingerHoldNotifier notifier)
	{
        TapResponse.ApplyTapResponse(gameObject);

        AudioMixer.Play("PlainTiles");
		FreezerScrollableList l = FreezerInputHandler.CurOrder.GetAvailableList(FreezerWordHintList.NAME);
		if ( l != null )
		{
			l.ScrollTo(HType.ToString());
		}
        FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
        return true;
	}
	public override bool IsTapped() { return false; }
	public override Collider _Collider { get { return Go.collider; } }
	protected override void SetupSink()
	{
		if ( mSink != null )
		{
			mSink.Setup( PlayAreaConstants.instance.FridgeGeometry, this, 
				Magnet.magnetSize * 0.5f, FridgeFreezerInput.instance.FridgeSinkParams,
				0, this );
		}
		else
		{
			Asserts.Assert(false);
		}
	}
	
	/// <summary>
	/// A flare is taken from the shared pool only when none is held, so repeated calls keep the
	/// same flare. ReleaseFlare ends its orbit and clears the reference.
	/// </summary>
	public void AcquireFlare()
	{
		if ( Flare == null ) 
		{ 
			Flare = PlayAreaConstants.Flares.NextFlare;
			Flare.BeginOrbit( this.transform, magnetSize );
		}
	}
	
	public void ReleaseFlare()
	{
		if ( Flare != null )
		{
			Flare.EndOrbit( );
			Flare = null;
		}
	}
	
	/// <summary>
	/// Holds the magnet base height at the start of the current flip; BounceMagnet offsets from it.
	/// </summary>
	float mFlipStartHeight;
	public void FlipMagnet( string onCompleteFunction, GameObject onCompleteTarget )
	{
		float time = MagnetMaker.Freezer.HintNoticeFlipTime;
		iTween.RotateAdd( MagnetBase.gameObject,
			iTween.Hash(
				"x", 360, 
				"time", time,
				"space", Space.Self,
				"easeType", iTween.EaseType.easeInOutQuad ) );
		mFlipStartHeight = MagnetBase.localPosition.y;
		// The completion callback is attached only when both a function name and a target are
		// given.
		if ( onCompleteFunction != null && onCompleteTarget != null )
		{
			iTween.ValueTo( MagnetBase.gameObject,
				iTween.Hash( "from", 0, "to", 1, 
					"time", time, "easetype", iTween.EaseType.linear,
					"onupdate", "BounceMagnet", "onupdatetarget", this.gameObject,
					"oncomplete", onCompleteFunction, "oncompletetarget", onCompleteTarget ) );
		}
		else
		{
			iTween.ValueTo( MagnetBase.gameObject,
				iTween.Hash( "from", 0, "to", 1, 
					"time", time, "easetype", iTween.EaseType.linear,
					"onupdate", "BounceMagnet", "onupdatetarget", this.gameObject ) ); 
		}
	}
	/// <summary>
	/// Maps tween progress s in 0..1 to a lift that rises and falls back. s is doubled, folded at
	/// 1, then square-rooted, so the magnet climbs fast off the start and lingers near the peak.
	/// For example, s=0.25 gives 0.5 and about 0.71 of the maximum; s=0.5 gives the full 0.55 of
	/// the magnet height; s=1 returns to the start height.
	/// </summary>
	void BounceMagnet(float s )
	{
		const float magnetScale = 0.55f;
		float maxHeight = magnetHeight * magnetScale;
		s *= 2;
		if (s > 1) s = 2 - s;
		float newHeight = maxHeight * Mathf.Sqrt(s);
		Vector3 ypos = MagnetBase.localPosition;
		MagnetBase.localPosition = new Vector3( ypos.x, mFlipStartHeight + newHeight, ypos.z );
	}
	
	protected void SetupDisplayedTextureForType( HintType hType )
	{
		Texture t = MagnetMaker.HintPrefabTex(hType);
		mIconMaterial.mainTexture = t;
	}
	
	public static FridgeHintIcon CreateIcon( HintType iconType )
	{
		// Instantiate an icon prefab
		Transform iconTx = GameObject.Instantiate( MagnetMaker.FridgeHint.HintIconPrefab ) as Transform;
		GameObject go = iconTx.gameObject;
		FridgeHintIcon control = go.GetComponent<FridgeHintIcon>();
		control.HType = iconType;
		
		if ( FridgeHintInput.Icons != null )
		{
			iconTx.localPosition = FridgeHintInput.Icons.IconPosition;
			control.mInterfacePos = FridgeHintInput.Icons.IconPosition;
		}
		
		// Only the first icon created sets the shared size, which FridgeHintIconRegion uses for
		// its edges and layout.
		if (IconSize.sqrMagnitude == 0)
		{
			sIconSize = control.Magnet.magnetSize;
		}
		
		// no collisions
		go.collider.isTrigger = true;
		
		control.SetupSink();
		control.mSetupComplete = true;
		
		FridgeFreezerInput.MakeInteractive( control, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE );

		return control;
	}
	

}
