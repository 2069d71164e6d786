using UnityEngine;

public class HeartPurchaseIcon : PurchaseIcon {

	public Transform[] Hearts;

	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	// Overriden to provide heart-specific logic, e.g. Can't purchase next heart if they have one already in inventory
	public override bool UpgradeComplete {
		get {
			return HeartManager.FullPersistentHearts;
		}
	}

	// Overriden to produce text above the magnet requesting the purchase of the next upgrade
	public override void UpdateCost()
	{
		int nextUpgradeStar = HeartManager.PersistentHeartCount;
		
		// Initialize the cost text
		if (null == CostTx) {
			CostGo = new GameObject();
			CostGo.name = "Cost";
			CostTx = CostGo.transform;
			CostTx.parent = transform;
			
            FontHeights costFont = PlayAreaConstants.GetFontHeights("Sans");
            // We need to scale the package to better fit on the magnet below the title
            float CostScale = MagnetMaker.FridgeHint.SmallTextScale;

            float magScaledfontSize = costFont.FullHeight * CostScale;   // in world space (e.g. 0.25f)
            // The text's center sits half a line below the magnet's bottom edge. For example,
            // magnetHeight 1 and font 0.25 give pad 1.25 and costTop -0.625, so the text top
            // touches -0.5.
            float finalFontPad = magnetHeight + magScaledfontSize;	// in world space
            float costTop = finalFontPad * -.5f;	// in transform space

            CostTx.localPosition = new Vector3(0, PlayAreaConstants.MagnetTextDepth, costTop);
            // Flat front of box
            CostTx.localRotation = Quaternion.Euler(StoreManager.Preso.CostTilt, 0, 0);

            // Build the text mesh above the magnet
            Transform costClone = Object.Instantiate(MagnetMaker.SansBlack) as Transform;
			CostText = costClone.GetComponent<TextMesh>();

			CostText.anchor = TextAnchor.MiddleLeft;
			
			costClone.parent = CostTx;

            // Flat front of box
            Vector3 rot = costClone.eulerAngles;
            rot.x = 90 + StoreManager.Preso.CostTilt;
            costClone.eulerAngles = rot;
			
			costClone.localScale = new Vector3(CostScale, CostScale, CostScale);
			
			CostScaler = CostGo.AddComponent<ScaleAppearDisappear>();
			// Cost appears in a third of the zoom time.
			CostScaler.AppearTime = StoreIcon.ZoomTime * 0.333f;	// force nearly instant popping in/out of existance
        }

		CostText.anchor = TextAnchor.MiddleLeft;
		bool wasActive = CostText.gameObject.activeInHierarchy;
		
		// If the text used to be inactive, set it active so the rest of the Update can size it correctly
		if (!wasActive) {
			CostText.gameObject.SetActive(true);
		}

		if (nextUpgradeStar < HeartManager.MAX_HEARTS) {
            int nextLevel = EquipType.UpgradeLevel+1;
			UpdateCostArrows(nextLevel);
			
			CostScaler.ForceAppear();

            CostText.text = EquipType.PurchaseCost.ToString("n0");
            CostText.transform.localPosition = new Vector3(mCostLeft, 0, 0);
            // How wide is the text mesh?
            Vector3 lsize = CostText.renderer.bounds.size;
            float fsize = Mathf.Max(lsize.x, lsize.y);
            // What position will the left side be at when the text is shifted there?
            float CostMoveX = mCostLeft-(magnetWidth*-0.5f)+fsize;
            // Shifting CostTx by half the leftover width centres the coin and price together.
            // Continuing the example, (2 - 0.85) * 0.5 = 0.575, so the group spans -0.425 to
            // 0.425.
            float CostOffset = (magnetWidth-CostMoveX)*0.5f;
		   	Vector3 costTransformPos = CostTx.localPosition;
			costTransformPos.x = CostOffset;
		   	CostTx.localPosition = costTransformPos;

            CostScaler.ForceDisappear();
		} else {
			if (CostArrows == null) {
				UpdateCostArrows(0);
			}

			if (CostArrows.Length > 0) {
				CostArrows[0].gameObject.SetActive(false);
			}
			
			CostScaler.ForceAppear();
			CostText.text = "MAX";
			CostText.transform.localPosition = new Vector3(0, 0, 0);
			CostText.anchor = TextAnchor.MiddleCenter;

			mCostLeft = 0;
			
			// center the dang thing
		   	Vector3 costTransformPos = CostTx.localPosition;
			costTransformPos.x = 0;
		   	CostTx.localPosition = costTransformPos;
			
			CostScaler.ForceDisappear();
		}
    }


	// Hearts take 3 stars for 1 heart, so this should only ever show 1 arrow
	protected override void UpdateCostArrows(int nStars)
	{
        Asserts.Assert(null != CostTx);
        Asserts.Assert(nStars >= 0);
	   	
		// Coins are built only once; later calls leave both them and mCostLeft unchanged.
		if (null != CostArrows && CostArrows.Length > 0) {
			// The arrows are already built, so no need to update them.
			// No stars should change to the moment a purchase completes is sufficiently short
			// that the player will not notice that the arrows are no longer reflecting the cost
			return;
		}

		Transform[] arrows = new Transform[1];
		arrows[0] = Object.Instantiate(BankManager.instance.CoinPrefabTx) as Transform;

		// Front Door 2.1
        float StarScale = StoreManager.Preso.CostStarScale * 1.1f;
		float StarHeightStep = StoreManager.Preso.CostStarHeightStep;
		float StarSpacing = (StarScale*StoreManager.Preso.CostStarSpacingCoeff);

		// The first coin's left edge lines up with the magnet's left edge, which the centring in
		// UpdateCost relies on.
		float zeroOffset = magnetWidth*-0.5f + (StarScale*0.5f);	// Offset to the left-most point of the cost area
		
		for (int iStar=0; iStar<1; iStar++) {
			float starHeight = iStar*StarHeightStep;
			
			arrows[iStar].parent = CostTx;
			arrows[iStar].localScale = new Vector3(StarScale, StarScale, StarScale);
		   	arrows[iStar].localPosition = new Vector3(zeroOffset, starHeight, 0);
		   	arrows[iStar].localRotation = Quaternion.identity;
			GameObjectUtils.SetActiveRecursively(arrows[iStar].gameObject, true);

			zeroOffset += StarSpacing;
		}
		
		// This is where the price text starts: the coin's right edge plus half a spacing step. For
		// example, magnetWidth 2, StarScale 0.2 and StarSpacing 0.3 start at -0.9, end the loop at
		// -0.6 and give -0.65.
		mCostLeft = zeroOffset + (StarScale*0.5f) - StarSpacing*0.5f;
		
		CostArrows = arrows;
	}
	
	// Upgrade star view: shows the hearts, filled in as you get them up to max
	public override void UpdateUpgradeStars(int overrideShowStars = -1) {

		int showStars = HeartManager.MAX_HEARTS;
		float UpgradeStarScale = StoreManager.Preso.PurchaseIconHeartScale;

		if (null == Hearts || Hearts.Length == 0) {
			// Hearts are created once, sized to MAX_HEARTS, and only repositioned and recoloured
			// afterwards.
			Hearts = new Transform[showStars];
			for (int iHeart = 0; iHeart < showStars; iHeart++) {
				Hearts[iHeart] = Object.Instantiate(StoreManager.Prefabs.UpgradeHeart) as Transform;
				Hearts[iHeart].localScale = new Vector3(UpgradeStarScale, UpgradeStarScale, UpgradeStarScale);
				Hearts[iHeart].parent = MagnetTx; // they are all magnet infront of texture, so get world coord to magnet!
			}
		}
		
		// Half extents are used because the star offsets are scaled from the magnet's centre out
		// to its edges.
		Vector3 magSizeInUnits = magnetSize*0.5f;
		
		
		int UpgradesOwned = HeartManager.PersistentHeartCount;
		if (overrideShowStars >= 0) {
			UpgradesOwned += overrideShowStars; // Used to show the upgrade stars after an upgrade completes
		}
		
		float UpgradeStarXOffset = 0; // HEART placing
		float UpgradeStarZOffset = 0;
		
		// The clamp stops an override from filling more hearts than exist, so the loop below never
		// indexes past MAX_HEARTS.
		UpgradesOwned = Mathf.Min(showStars, UpgradesOwned);

		Vector3[] starOffsets = StoreManager.Preso.GetStarOffsets(showStars);
		for (int iStar = 0; iStar < showStars; iStar++) {
			bool hasStar = iStar < UpgradesOwned;
			
			// Both offsets are set once, on the first pass, so every heart shares the same lift
			// and depth.
			if (UpgradeStarXOffset == 0f) {
				UpgradeStarXOffset = magSizeInUnits.y * 1.1f;
				UpgradeStarZOffset = magSizeInUnits.z * 0.175f;
			}
			
			Vector3 starPos = Vector3.Scale(starOffsets[iStar], magSizeInUnits);
			starPos.y += UpgradeStarXOffset;
			starPos.z += UpgradeStarZOffset; // HEART placing

			Hearts[iStar].localPosition = starPos; // HEART placing
			
			if (hasStar) {
				Hearts[iStar].localScale = new Vector3(UpgradeStarScale, UpgradeStarScale, UpgradeStarScale);
				Hearts[iStar].renderer.material.color = Color.white;
			} else {
				// Hearts not yet owned are drawn at 75% scale in LostHeartColor.
				Hearts[iStar].localScale = new Vector3(UpgradeStarScale * 0.75f, UpgradeStarScale * 0.75f, UpgradeStarScale * 0.75f);
				Hearts[iStar].renderer.material.color = StoreManager.Preso.LostHeartColor;
			}
		}
	}

	public static HeartPurchaseIcon CreateHeartInstance(Texture2D tex, EquipmentType equipment, StorePresentation parent, Vector3 ifacePos) {
		// Single-icon form wraps the array version and returns its only element.
		return CreateHeartInstance(new Texture2D[]{tex}, new EquipmentType[]{equipment}, parent, new Vector3[]{ifacePos})[0];
	}

	public static HeartPurchaseIcon[] CreateHeartInstance(Texture2D[] textures, EquipmentType[] equipment, StorePresentation parent, Vector3[] interfacePositions) {
		int numInstances = textures.Length;
		// All three arrays must have the same length, one entry per icon.
		Asserts.Assert(numInstances == equipment.Length);
		Asserts.Assert(numInstances == interfacePositions.Length);
		
		HeartPurchaseIcon[] clonedInstances = new HeartPurchaseIcon[numInstances];

		Transform parentTx = (parent == null) ? null : parent.transform;
		
		for (int i=0; i<numInstances; i++) {
			HeartPurchaseIcon clone = Object.Instantiate(StoreManager.Prefabs.HeartIcon) as HeartPurchaseIcon;
			clonedInstances[i] = clone;

			clone.Tex = textures[i];
			clone.OwnerContainer = parent;
			clone.Front = parent.Front;
			clone.EquipType = equipment[i];
			clone.mContents.Tex = textures[i];
			clone.mContents.SetImage(textures[i]);
			clone.Tx.parent = parentTx;
			clone.SetInterfacePos(interfacePositions[i]);
			clone.Tx.localPosition = interfacePositions[i];
			clone.SetupZoom();
		   	clone.mSink.Setup(PlayAreaConstants.instance.FridgeGeometry, clone, clone.Magnet.magnetSize*0.5f, StoreManager.FridgeSink, 0, clone);

		   	clone.UpdateCost();
			clone.UpdateUpgradeStars(-1);
			
			clone.mSetupComplete = true;

			// FRIDGE FREEZER 
			// Interactive until shown
		   	// make the magnet (and its box!) interactive
		   	RedirectGestureReceiver mr = clone.Magnet.GetComponent<RedirectGestureReceiver>();
		   	mr.RedirectTarget = clone;
		   	mr.Holdable = clone;
		   	FridgeFreezerInput.MakeInteractive(mr, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
		}
		
		return (clonedInstances); 
	}
	
	protected override void SetupZoom() {
		mInterfaceScale = new Vector3(1,1,1);

		Rect totalArea = OwnerContainer.TotalIconArea;
		float animX = (PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FridgeSize.Right) * 0.5f;
		
		float equipmentWidth = (StoreManager.Prefabs.PurchaseBox.magnetWidth) * (StoreManager.Equipage.ZoomScale);
			
		float animZ = PlayAreaConstants.FridgeSize.Top - (equipmentWidth * 1.25f);
		float equipmentHeight = StoreManager.Prefabs.PurchaseBox.magnetHeight;		
	   	// The zoom target is kept at least three quarters of a box height above the bottom of the
	   	// icon area.
	   	animZ = Mathf.Max (animZ, totalArea.yMin + (equipmentHeight * 0.75f));

	    Vector3 planePoint = new Vector3(animX, PlayAreaConstants.instance.MagnetDepth*0.5f,
	        animZ);

	    Vector3 rayOutput = Camera.main.transform.position;
	    // The ray from the camera passes through the counter's centre at half magnet depth.
	    // Hitting a camera-facing plane at the zoom height keeps the same screen spot, only nearer
	    // the camera.
	    Vector3 rayDest = planePoint - rayOutput;
	    rayDest.Normalize();
	    Ray ray = new Ray(rayOutput, rayDest);

        planePoint.y = StoreManager.Equipage.SelectedIcon_ZoomHeight;
        Plane plane = new Plane(-Camera.main.transform.forward, planePoint);
		
	    float hitDist;
        Vector3 intersection;
	    IntrxRayPlane.Intersect(ray, plane, out hitDist, out intersection);
        // Note we are using the center of the counter as the screen position tied to the front of the box
        // But scaling from the top left of the box.        
		mZoomPos = intersection-Tx.position;
		mStartPos = Vector3.zero;

		// Width is the limiting size, so one uniform scale keeps the box's proportions.
		float zoomScale = equipmentWidth / magnetWidth; // cos I want the height to scale as the width was the restricting parameter
		mZoomScale = new Vector3(zoomScale, zoomScale, zoomScale);
	}
}
