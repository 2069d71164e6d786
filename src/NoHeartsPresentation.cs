using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Screen shown while the player has no hearts; it swaps the icon image when heart state changes
/// and stays busy while the icon animates. Taps on the icon are always refused.
/// </summary>
public class NoHeartsPresentation : RootHintPresentation, HintImageMagnet.TapChecker
{
	// ----------------------------------------------------------------------------
	// member data

	// image magnet
	public HintImageMagnet ImgMagnet;

	// references to fridge stuff
	public FridgeFreezerDisplayConnection DisplayConnect;
	
	// point card icon
	public Texture OutOfHeartsTex;
	public Texture HasHeartsTex;

	// info for recognize the point card
	private bool mHasHearts = false;

	// cached values for transit calculations
	protected float mEnabledTime;
	
	protected float mBottom;
	protected float mTop;

	// ----------------------------------------------------------------------------
	// Presentation Stuff

	public override HintType HType { get { return HintType.PROMPT; } }
	public override bool isGameplayPresentation { get { return false; } }

	public float Bottom { get { return mBottom; } }
	public float Top { get { return mTop; } }

	public bool TapAllowed { get { return false; } }

	protected void Start()
	{
	}

	protected override void Update()
	{
		base.Update();

		if (!isBusy)
		{
			// State changes are only acted on while not busy, so a change that arrives
			// mid-animation is picked up on a later frame once the flip ends.
			if (mHasHearts && !HeartManager.HasPersistentHearts)
			{
				mHasHearts = false;
				
				// mark busy for some time past the flip to avoid navigation
				MarkBusy(MagnetMaker.Freezer.HintNoticeFlipTime + 0.5f);
				// flip the "point card" icon (so we don't need to change the button visualization)
				StartCoroutine(DoIconFlip(OutOfHeartsTex, 0.0f));
			}
			else if (!mHasHearts && HeartManager.HasPersistentHearts)
			{
				// The has-hearts flip starts 0.5s late, so the busy window is 0.55s past the flip
				// time rather than 0.5s.
				mHasHearts = true;
				
				// mark busy for some time past the flip to avoid navigation
				MarkBusy(MagnetMaker.Freezer.HintNoticeFlipTime + 0.55f);
				// flip the "point card" icon (so we don't need to change the button visualization)
				StartCoroutine(DoIconFlip(HasHeartsTex, 0.5f));
				
				// hearts are back; restore jazz
				AudioMixer.instance.StopAllBackgroundTracks(true);
				// Old tracks are stopped first; the loop starts 0.75s later, after the delayed
				// icon flip has begun.
				AudioMixer.instance.DelayedPlayBackgroundTrack(0.75f, "JazzyLoop", false, null, true);
			}
		}
	}

	public override bool isBusy
	{
		get
		{
			// A pending busy timer wins outright; the sink animation is checked only while
			// mRequireBusyCheck is set.
			if (mBusyTime > 0.0f)
				return true;
			
			if (!mRequireBusyCheck)
				return false;

			return CheckBusy();
		}
	}

	public override void OnPresentationActivated()
	{
		base.OnPresentationActivated();
		
		// make myself active before stepping on
		gameObject.SetActive(true);
		
		// Reset on every activation so transit timing starts over each time the screen is entered.
		mEnabledTime = 0.0f;

		// let the display connector know that we've activated the fridge
		DisplayConnect.OnFridgeActivated();

		// turn on the message racking
		new MessageNoHeartInterruptBegin();

		// after entering the freezer, update the content and schedule a flip if necessary
		SetupInitialTexture();
	
		// Runs after SetupInitialTexture so the icon already shows the current state when the
		// message appears.
		StartCoroutine(ShowHeartsDisplay());
	}

	IEnumerator ShowHeartsDisplay()
	{
		// wait for the tiles to show
		yield return new WaitForSeconds(0.65f);
		
		// if we're that point already, skip the message
		if (HeartManager.HasPersistentHearts)
			yield break;

		// The message anchor is the magnet's lower-left corner (half its size back from the centre
		// in x and z), placed at text depth.
		float depth = PlayAreaConstants.PlainTextDepth;
		Vector3 dispPos = ImgMagnet.interfacePos;
		dispPos.x -= ImgMagnet.magnetSize.x * 0.5f;
		dispPos.z -= ImgMagnet.magnetSize.z * 0.5f;
		dispPos.y = depth;
		
		MagnetMaker.FridgePhrase.PhraseInput.Layout.OutOfHearts.BeginDisplay(dispPos);
	}

	public override void OnPresentationDeactivated()
	{
		// The message is cleared before the base deactivation so it cannot linger through the
		// transit out.
		MagnetMaker.FridgePhrase.PhraseInput.Layout.OutOfHearts.ForceClearDisplay();
		
		base.OnPresentationDeactivated();
		
		// turn off the rack
		StartCoroutine(InactivityDeactivate());
		new MessageNoHeartInterruptEnd();
	}

	public override float TransitInBusyTime { get { return StoreManager.FridgeSink.TransitInTime; } }
	public override float TransitOutBusyTime { get { return StoreManager.FridgeSink.TransitOutTime; } }

	public override bool CheckBusy(bool updateRequireCheck = true)
	{
		// false keeps the base check from clearing mRequireBusyCheck; only this override clears
		// it, once the sink animation is idle too.
		if (base.CheckBusy(false))
			return true;
		
		// for the point card magnets, need to check animation
		if (ImgMagnet == null || !ImgMagnet.SinkAnim.IsBusy)
		{
			// Once idle, later isBusy reads skip the animation check until something sets
			// mRequireBusyCheck again.
			if (updateRequireCheck)
				mRequireBusyCheck = false;
			
			return false;
		}
		
		return true;
	}

	/**
	 * @brief Create an instance of the presentation within an hint presentation gameObject
	 * 
	 * @return the constructed instance
	 */
	public static NoHeartsPresentation CreateInstance()
	{
		GameObject obj = new GameObject();
		obj.name = "NoHearts";

		NoHeartsPresentation pres = obj.AddComponent<NoHeartsPresentation>();
		FridgeHintIconRegion iconRegion = FridgeHintInput.Icons;
		
		pres.OutOfHeartsTex = StoreManager.Prefabs.NoHeartsImage;
		pres.HasHeartsTex = StoreManager.Prefabs.HasHeartsImage;

		// horizontal location of the icons is calculated the same way
		float leftEdge = iconRegion.IconLeft;
		float miniPromptBorder = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.MiniPromptBorderSh);
		float rightEdge = PlayAreaConstants.playAreaRight - miniPromptBorder;
		
		// Bottom is based on the "0" text, so the calculations are more complex
		float top = iconRegion.IconTop;
		// The icon area runs from the icon region top down to the top of phrase row 1.
		float bottom = MagnetMaker.FridgePhrase.PhraseInput.Layout.RowTop(1, 0);
		float spacing = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterTitleSpacingSh);
		
		// adjust down a little to give a smaller notification region at the top of the display.
		// sometimes we might overlap
		top -= spacing * 0.5f;
		// Top moves down half a spacing and bottom moves up a full spacing, so the area shrinks by
		// 1.5 spacings.
		bottom += spacing;
		
		pres.mTop = top;
		pres.mBottom = bottom;
		
		float mbLRWidth = rightEdge - leftEdge;
		float mbHeight = top - bottom;
		
		// Both spans must be positive or the square icon bounds below would be zero or negative.
		Asserts.Assert(mbLRWidth > 0.0f);
		Asserts.Assert(mbHeight > 0.0f);
		
		// The icon is square and fits the smaller span, e.g. a width of 4 and a height of 3 gives
		// 3x3 bounds.
		float dim = Mathf.Min(mbLRWidth, mbHeight);
		Vector2 iconBounds = new Vector2(dim, dim);
		
		HintImageMagnet imgMag = HintImageMagnet.CreateInstance(StoreManager.Prefabs.NoHeartsImage, pres, iconBounds);
		imgMag.MagController.Behavior.Permanence = ColorPermanence.COLORED;
		
		// record the image magnet
		pres.ImgMagnet = imgMag;
		pres.mElements.Add(imgMag);
		
		// turn off all elements on startup
		pres.DisableElement();

		// skip the normal miniprompt
		pres.DoNotShowMiniPrompt = true;
		
		// calculate location for the magnet
		float magXPos = leftEdge + mbLRWidth * 0.5f;
		// Centre of the trimmed area, e.g. bottom 1 and top 5 give z = 3.
		float magZPos = bottom + (top - bottom) * 0.5f;
		
		imgMag.SetInterfacePos(new Vector3(magXPos, PlayAreaConstants.instance.MagnetDepth * 0.5f, magZPos));
		// The local position is set before parenting, so the interface position is not carried
		// over as a world position.
		imgMag.transform.localPosition = imgMag.interfacePos;
		imgMag.transform.parent = pres.transform;

		imgMag.ZoomEnabled = false;
		imgMag.TapValidator = pres;
		
		// initialize the sink animation
		StandardFridgeSink sinkAnim = imgMag.SinkAnim as StandardFridgeSink;
		sinkAnim.Setup(PlayAreaConstants.instance.FridgeGeometry, imgMag, imgMag.Magnet.magnetSize * 0.5f,
			StoreManager.FridgeSink, 0.0f, imgMag);
		
		// success; return the presentation
		return pres;
	}
	
	// ----------------------------------------------------------------------------
	// set up the initial textures to save processing time for the flip operation
	
	private void SetupInitialTexture()
	{
		// cache whether we've got the hearts
		mHasHearts = HeartManager.HasPersistentHearts;
		
		// get the gameObject
		GameObject magObj = ImgMagnet.gameObject;
		
		// either set the right size as-is or with a temporary enable of the image in case it sets itself inactive
		bool magWasActive = magObj.activeInHierarchy;
		
		// Textures are set while the magnet is briefly enabled, and the inactive state is restored
		// afterwards, so the later flip only has to swap images.
		if (!magWasActive)
			magObj.SetActive(true);
		
		if (mHasHearts)
		{
			ImgMagnet.GetComponentInChildren<MagnetImageContents>().SetImage(HasHeartsTex as Texture2D);
		}
		else
		{
			ImgMagnet.GetComponentInChildren<MagnetImageContents>().SetImage(OutOfHeartsTex as Texture2D);
		}
		
		if (!magWasActive)
			magObj.SetActive(false);
	}

	// helper coroutine for flipping icons; don't bother with a sound
	private IEnumerator DoIconFlip(Texture toShow, float delay)
	{
		if (ImgMagnet == null)
		{
			AnalyticEvents.LogCustomEvent("NoHearstPresentation::DoIconFlip ImgMagnet is NULL");
			yield break;
		}
		
		// give the remote image some time to load in
		yield return new WaitForSeconds(delay);
		
		// this will put us on the left; front and back will be fine as-is.
		try {
			// Exceptions are logged rather than thrown so the image swap below still runs.
			ImgMagnet.FlipMagnet( null, null, true);
		}
		catch(System.Exception ex) {
			AnalyticEvents.LogCustomEvent("NoHearstPresentation::DoIconFlip ImgMagnet is NULL case 3 Exception: " + ex.ToString());
		}
		
		// note that the actual time is a little longer than the configured time because we have to wait until the
		// flip has already started to really register the flip in a meaningful way.
		AudioMixer.Play("TileFlip",  MagnetMaker.Freezer.HintNoticeFlipTime * 0.1f);
		// The image is replaced halfway through the flip, when the icon is edge-on, so the swap is
		// hidden.
		yield return new WaitForSeconds(MagnetMaker.Freezer.HintNoticeFlipTime * 0.5f);
		
		// Checked again because the magnet may be destroyed during the wait.
		if (ImgMagnet == null)
		{
			AnalyticEvents.LogCustomEvent("NoHearstPresentation::DoIconFlip ImgMagnet is NULL case 2");
			yield break;
		}
		
		// once we're in the left, replace the image
		MagnetImageContents imgc = ImgMagnet.GetComponentInChildren<MagnetImageContents>();
		
		if (imgc == null)
		{
			AnalyticEvents.LogCustomEvent("NoHearstPresentation::DoIconFlip MagnetImageContents is NULL");
			yield break;
		}
		
		imgc.SetImage(toShow as Texture2D);
	}
	
	// here in case we want more
	public override TransitionState transitState
	{
		get { return mTransitState; }
		set
		{
			// The object is activated first so transitions also run when it was left inactive.
			if (!gameObject.activeSelf)
				gameObject.SetActive(true);
			
			// let parent handle verification
			base.transitState = value;
			
			if (value == TransitionState.TRANSIT_OUT)
			{
				//Clear any message
				MagnetMaker.FridgePhrase.PhraseInput.Layout.OutOfHearts.ForceClearDisplay();
			}
			else if (value == TransitionState.TRANSIT_IN)
			{
			}
		}
	}
	
	private void TransitInBankEquipment ()
	{
	}
	
	private void TransitOutBankEquipment ()
	{
		if (BankManager.instance.StoreBank.isShowing)
		{
			RootHintPresentation updateAvailable = FridgeHintInput.HintListener.AwaitingHint;
			if (updateAvailable != null && updateAvailable.GetType() != typeof(CluePowerPresentation))
			{
			}
		}
	}
}
