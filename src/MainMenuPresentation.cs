using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//------------------------------------------------------
// MainMenuPresentation Class - Presents the main-menu image magnet on the fridge.
//

public class MainMenuPresentation : RootHintPresentation, HintImageMagnet.TapChecker
{
	// Note TapValidator interface: tell the HintImageMagnet that taps on it do nothing:
	//     This main-image is only for icons, currently, so it needs no input responses.
	public bool TapAllowed
	{
		get { return false; }
	}

	//-----------------------------------------------
	public HintImageMagnet ImgMagnet;
	public FridgeFreezerDisplayConnection DisplayConnect;
	protected float mEnabledTime;
	protected float mBottom;
	protected float mTop;

	//-----------------------------------------------
	override public HintType HType
	{
		get { return HintType.PROMPT; }
	}
    override public bool isGameplayPresentation
	{
		get { return false; }
    }
	public float Bottom
	{
		get { return mBottom; }
	}
	public float Top
	{
		get { return mTop; }
	}

	//----------------------------------------------------------------
	protected void Start()
	{
	}
	
	//----------------------------------------------------------------
	override protected void Update()
	{
		base.Update();
	}

	//------------------------------------------------------
	override public SinkAnimation.MovementMode MoveMode
	{
		get { return base.MoveMode; }
		set { base.MoveMode = value; }
	}

	//------------------------------------------------------
	override public bool isBusy
	{
		// A running busy timer always counts as busy. Otherwise the full busy check runs only
		// while mRequireBusyCheck is set.
		get
		{
			// Time check has preference:
			if( mBusyTime > 0f )
				return true;

			if( !mRequireBusyCheck )
				return false;

			return CheckBusy();
		}
	}

	//----------------------------------------------------------------
	protected Texture2D SoundFxTex
	{
		get
		{
			// Each getter returns the icon for the action that toggles the current state. When
			// sound effects are muted, the unmute icon is shown.
			return AudioMixer.MuteSfx ?
					StoreManager.Prefabs.UnmuteSfx :
					StoreManager.Prefabs.MuteSfx;
		}
	}
	protected Texture2D MusicTex
	{
		get
		{
			return AudioMixer.MuteMusic ?
					StoreManager.Prefabs.UnmuteMusic :
					StoreManager.Prefabs.MuteMusic;
		}
	}
	
	//----------------------------------------------------------------
	override public void OnPresentationActivated()
	{
		base.OnPresentationActivated();

		// Enable the gameobject
		gameObject.SetActive( true );
		mEnabledTime = 0f;

		// DisplayConnect must be assigned before activation, because nothing here checks it for
		// null.
		DisplayConnect.OnFridgeActivated();
	}
	
	//----------------------------------------------------------------
	override public void OnPresentationDeactivated()
	{
		base.OnPresentationDeactivated();

		// Disable the gameobject
		gameObject.SetActive( false );

		// Release the (outdated) heart interrupt-request
		new MessageNoHeartInterruptEnd();
	}
	
	//-----------------------------------------------
	override public float TransitInBusyTime
	{
		get
		{
            return StoreManager.FridgeSink.TransitInTime;
		}
	}
	override public float TransitOutBusyTime
	{
		get
		{
            return StoreManager.FridgeSink.TransitOutTime;
		}
	}
	/// <summary>
	/// The requirement flag is cleared only once both the base check and the magnet's sink
	/// animation report idle. Passing false leaves the flag untouched.
	/// </summary>
	override public bool CheckBusy( bool updateRequireCheck = true )
	{
		if( base.CheckBusy( false ) )
			return true;

		// A missing magnet counts as not busy.
		if( ( ImgMagnet == null ) || ! ImgMagnet.SinkAnim.IsBusy )
		{
			if( updateRequireCheck )
				mRequireBusyCheck = false;
			return false;
		}
		return true;
	}
	
	//-----------------------------------------------
	public static MainMenuPresentation CreateInstance()
	{
		GameObject mainMenuObject = new GameObject();
		mainMenuObject.name = "MainMenuPreso";
		MainMenuPresentation prompter = mainMenuObject.AddComponent<MainMenuPresentation>();

		// Size of the region available for icons:
		FridgeHintIconRegion iconRegion = FridgeHintInput.Icons;
		float iconLeft = iconRegion.IconLeft;
		float minBorder = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.MiniPromptBorderSh );
		float iconRight = PlayAreaConstants.playAreaRight - minBorder;
		
		// Top of icons region:
		float iconTop = iconRegion.IconTop;

		// Hard-coded bottom of icons region:
		// This is the fridge + an extra 5-mm (moves bevel off), + the border.
		float iconBottom = PlayAreaConstants.FridgeSize.Bottom + PlayAreaConstants.ShToWorld( 7 );
		
		// Shrink-down the top of the region to account for padding:
		float minorBorder = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.TwitterTitleSpacingSh );
		// The top gives up half a spacing unit and the bottom takes a full one. The region shrinks
		// by 1.5 units in total.
		iconTop -= minorBorder * 0.5f;
		iconBottom += minorBorder;
		prompter.mTop = iconTop;
		prompter.mBottom = iconBottom;

		float width = iconRight - iconLeft;
		float height = iconTop - iconBottom;
		Asserts.Assert( width > 0 );
		Asserts.Assert( height > 0 );
		// The image is square, sized to the shorter side of the region. For example, a region 3
		// wide and 2 high gives a 2 by 2 image.
		float edge = Mathf.Min( width, height );
		Vector2 imgSize;
		imgSize.x = edge;
		imgSize.y = edge;
		
		// Create the main-menu Image Magnet:
		HintImageMagnet magnet = HintImageMagnet.CreateInstance(
			StoreManager.Prefabs.MainMenuImage,
			prompter,
			imgSize
			);

		magnet.MagController.Behavior.Permanence = ColorPermanence.COLORED;
		prompter.ImgMagnet = magnet;
		prompter.mElements.Add( magnet );

		// Prompt Setup
		prompter.DisableElement();

		prompter.DoNotShowMiniPrompt = true;
		
		// Position of the Magnet
		float magnetX = iconLeft + width * 0.5f;
		float magnetY = iconBottom + ( iconTop - iconBottom ) * 0.5f;
		// The world Z position carries the region's vertical centre, and Y sits at half the magnet
		// depth.
		magnet.SetInterfacePos( new Vector3( magnetX, PlayAreaConstants.instance.MagnetDepth * 0.5f, magnetY ) );
		magnet.transform.localPosition = magnet.interfacePos;
		// The local position is set before parenting, so it is read relative to the old parent.
		magnet.transform.parent = prompter.transform;
		
		// There should be NO zoom-in, for any reason. This is causing a glitch:
		magnet.ZoomEnabled = false;
		
		// No taps allowed:
		magnet.TapValidator = prompter;

        // Setup the SinkAnimation.
        StandardFridgeSink sink = magnet.SinkAnim as StandardFridgeSink;
        // The sink animation's half-size is half the magnet size, and it uses the shared fridge
        // sink settings.
        sink.Setup( PlayAreaConstants.instance.FridgeGeometry, magnet, magnet.Magnet.magnetSize * 0.5f, StoreManager.FridgeSink, 0f, magnet );

        return prompter;
    }
	//----------------------------------------------------------------
	IEnumerator DoIconFlip( HintImageMagnet mag, Texture toShow, float delay, string completeFunc )
	{
		yield return new WaitForSeconds( delay );
		
		// The image is swapped halfway through the flip, while the magnet is edge-on, so the
		// change is hidden.
		float flipTime = MagnetMaker.Freezer.HintNoticeFlipTime * 0.75f;
		mag.FlipMagnet( completeFunc, gameObject, true, flipTime );

		// Half-way around:
		yield return new WaitForSeconds( flipTime * 0.5f );
		mag.GetComponentInChildren<MagnetImageContents>().SetImage( toShow as Texture2D );
	}	
}
