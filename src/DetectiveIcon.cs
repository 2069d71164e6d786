/*
 * Provides the tappable detective icon on the fridge, which opens the detective hint list.
 * CreateIcon builds the icon from a prefab, places it at the hint region's detective position,
 * sets up its sink animation and registers it for tap gestures. Tap then directs the freezer input
 * handler to that list.
 */
using UnityEngine;
public class DetectiveIcon : TransitionInterfaceElement
{
	protected HintType mType;
	public Transform MagnetBase;
	public Transform IconPlaneBase;
	/// <summary>
	/// CreateIcon caches this once from the first icon's magnet size, and it stays zero until then.
	/// It is separate from FridgeHintIcon's field of the same name.
	/// </summary>
	static Vector3 sIconSize ;
	public static Vector3 IconSize { get { return sIconSize; } }
	protected override void Awake()
	{
		base.Awake();
	}
	public void SetInterfacePos(Vector3 p)
	{
		mInterfacePos = p;
	}
	protected override void Start ()
	{
		base.Start();
	}
	public override string InSoundName { get { return FridgeFreezerInput.FridgeSinkSound.InSoundName; } }
	public override string OutSoundName { get { return FridgeFreezerInput.FridgeSinkSound.OutSoundName; } }
	public override float InSoundLeadTime { get { return AudioMixer.TileSounds.TileSoundTime; } }
	public override float OutSoundLeadTime { get { return AudioMixer.TileSounds.SecondaryClipLength; } }
	public override bool BeginHold(FingerHoldNotifier notifier)
	{
		return true;
	}
	public override void EndHold(FingerHoldNotifier notifier, bool fingerDown)
	{
	}
	/// <summary>
	/// The tap is always reported as handled. The list is ordered only when the current order
	/// offers it and it is not already active, so repeated taps change nothing more.
	/// </summary>
	public override bool Tap(FingerHoldNotifier notifier)
	{
        TapResponse.ApplyTapResponse(gameObject);

        if (FreezerInputHandler.CurOrder == null) { return true; }

        // If we're not yet showing the dectective list, show it
        FreezerScrollableList l = FreezerInputHandler.CurOrder.GetAvailableList(FreezerWordHintList.NAME);
        if ( l != null  &&  !l.isActive )
        {
            FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
        }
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
	
	public static DetectiveIcon CreateIcon()
	{
		// Instantiate an icon prefab
		Transform iconTx = GameObject.Instantiate( MagnetMaker.FridgeHint.DetectiveIconPrefab ) as Transform;
		GameObject go = iconTx.gameObject;
		DetectiveIcon control = go.GetComponent<DetectiveIcon>();
		
		if ( FridgeHintInput.Icons != null )
		{
			iconTx.localPosition = FridgeHintInput.Icons.DetectivePosition;
			control.mInterfacePos = FridgeHintInput.Icons.DetectivePosition;
		}
		
		// A zero squared length means no size has been cached yet, so only the first created icon
		// sets it.
		if (IconSize.sqrMagnitude == 0)
		{
			sIconSize = control.Magnet.magnetSize;
		}
		
		// The sink is set up before mSetupComplete is raised and before the icon is made
		// interactive.
		control.SetupSink();
		control.mSetupComplete = true;
		
		FridgeFreezerInput.MakeInteractive( control, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE );
		return control;
	}
}
