/*
 * Shows one equipment item in the store as a magnet, with a price below it (a coin and the amount,
 * or "MAX" once no upgrade is left) and a row of upgrade stars on it. Tap and Untap only ask
 * FridgeHintInput.HintListener to select or clear the icon. ExecuteSelection does the switch: it
 * updates the tap state, sets StoreManager.SelectedItem, swaps the collider between magnetSize and
 * ColliderSize and plays a zoom sound. UpdateCost builds the cost display on its first call, and
 * HideCost destroys it and nulls every reference so the next UpdateCost rebuilds it.
 * CreateInstances wires each icon in a fixed order: equipment, parent, position, zoom, sink, cost,
 * stars, then input routing.
 */
#define _DEBUG
using UnityEngine;
using System;
using System.Collections;

public class PurchaseIcon : StoreIcon
{                
    /// <summary>
    /// Stars owned by this icon; UpdateUpgradeStars reuses them by index, destroys any past the
    /// current UpgradeCount and replaces the array.
    /// </summary>
    public UpgradeStar[] UpgradeStars;  
	        
    /// <summary>
    /// Root of the cost display; null until UpdateCost creates it, and null again after HideCost
    /// destroys it.
    /// </summary>
    public Transform CostTx;
    public ScaleAppearDisappear CostScaler;
    public GameObject CostGo; 
    public GameObject ImagePlaneGo;
    public TextMesh CostText;
    protected Transform mCostBackground;
    /// <summary>
    /// X position inside CostTx where the price text starts. UpdateCostArrows sets it just right of
    /// the coin, and the MAX branch resets it to 0.
    /// </summary>
    protected float mCostLeft;
   
    /// <summary>
    /// Coin transforms placed left of the price. UpdateCostArrows builds them once and returns
    /// early while any exist.
    /// </summary>
    public Transform[] CostArrows;
  
    /// <summary>
    /// Collider size of an unselected icon. ExecuteSelection and OnUnselected restore it, while a
    /// selected icon uses magnetSize.
    /// </summary>
    public Vector3 ColliderSize;            
    public BoxCollider PurchaseCollider;
    public bool IsPurchased {
        get {	return EquipType.UpgradeLevel > 0;	}
    }
	
	/// <summary>
	/// Stores the size and applies it at once, so later restores after deselection use the new
	/// value.
	/// </summary>
	public void SetColliderSize( Vector3 sz )
	{
		ColliderSize = sz;
		PurchaseCollider.size = ColliderSize;
	}
	
	#region SinkAnimation
	/// <summary>
	/// Entering hides the cost at zero scale and resets the collider to the unselected size, so an
	/// icon that was selected when it left does not come back with the enlarged collider.
	/// </summary>
	public override void OnTransitionInBegin (SinkAnimation sink) 
	{
		if (CostTx != null)	{	CostTx.localScale = Vector3.zero;	}
		if (CostScaler != null)	{ CostScaler.ForceDisappear();	}
		PurchaseCollider.size = ColliderSize;
	}
	
	public override void OnTransitionOutBegin	(SinkAnimation sink)
	{
		if (CostScaler != null)	 { CostScaler.Showing = false;	}		
	}
	
	/// <summary>
	/// Both transition completions write the same fridge transit times and sink velocity from
	/// StoreManager.Preso into this icon's sink parameters.
	/// </summary>
	public override void OnTransitionInComplete (SinkAnimation sink)
	{
		SinkAnim.SinkParams.TransitInTime = StoreManager.Preso.FridgeTransitInTime;
		SinkAnim.SinkParams.TransitOutTime = StoreManager.Preso.FridgeTransitOutTime;
		SinkAnim.SinkParams.AverageAnimationVelocity = StoreManager.Preso.FridgeAverageSinkVelocity;
	}

	public override void OnTransitionOutComplete (SinkAnimation sink)
	{
		SinkAnim.SinkParams.TransitInTime = StoreManager.Preso.FridgeTransitInTime;
		SinkAnim.SinkParams.TransitOutTime = StoreManager.Preso.FridgeTransitOutTime;
		SinkAnim.SinkParams.AverageAnimationVelocity = StoreManager.Preso.FridgeAverageSinkVelocity;
	}
	#endregion
	
	public bool Cleared { get; set; }
	
    public override StoreIconType IconType
    {
        get
        {
           return StoreIconType.PURCHASE_ICON;
        }
    }

    #region Awake/Start/Update/etc...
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
        
        // Shows the cost only while mZoomRemainder / ZoomTime is below .25. For example, ZoomTime
        // 0.4 and remainder 0.09 give .225, so it shows.
        if (CostScaler != null && !inTransition)
        {           
            bool shouldShow = (mZoomRemainder / ZoomTime) <.25f;
            // On the frame the cost starts showing for an item with no upgrade left, the coin is
            // hidden, because that branch of UpdateCost displays "MAX" alone.
            if ( shouldShow && !CostScaler.Showing && UpgradeComplete && CostArrows != null && CostArrows.Length > 0)
            {
                CostArrows[0].gameObject.SetActive(false);
            }
            CostScaler.Showing = shouldShow;                        
        }
    }
    #endregion

    public virtual bool UpgradeComplete
    {
        // True when the equipment has no further upgrade. Virtual, so subclasses may decide
        // completion another way.
        get {   return !EquipType.HasUpgrade; 	}
    }
            
    #region Tapping
    public override bool Untap()
    {
        // Request being untapped.
        if (mIsTapped)
        {
            FridgeHintInput.HintListener.RequestStorePurchaseClear();
            return true;
        }
        return false;            
    }

    public override bool Tap( FingerHoldNotifier notifier )
    {
        // Taps are refused while a transition is under 80% along its interpolant.
        if (inTransition && SinkAnim.Interpolant < .8f)
        {
            return false;
        }
        
        EquipmentType selItem = StoreManager.SelectedItem;
        // Tapping an item other than the current selection requests this icon, and tapping the
        // selected one requests a clear. Both paths return true to mark the tap as handled.
        if (selItem != EquipType)
        {
            FridgeHintInput.HintListener.RequestStorePurchaseIcon(this);
        } 
		else
		{
			FridgeHintInput.HintListener.RequestStorePurchaseClear();
		}
        return true;	
    }
	
	public void ExecuteSelection()
	{
		// The tap state left by base.Tap decides the outcome: either this equipment becomes the
		// selection with the magnet-sized collider, or the selection is cleared and the collider
		// restored.
		base.Tap(null);
		if (mIsTapped)
		{
			StoreManager.SelectedItem = EquipType;
			PurchaseCollider.size = magnetSize;		
			AudioMixer.Play("ZoomIn");
		}
		else
		{
			StoreManager.SelectedItem = null;
			PurchaseCollider.size = ColliderSize;
			AudioMixer.Play("ZoomOut");
		}
	}
    
    public void OnUnselected()
    {
        EquipmentType selItem = StoreManager.SelectedItem;
        // Acts only if this icon's equipment is the current selection, so unselecting a stale icon
        // leaves another icon's selection alone.
        if (selItem == EquipType)
        {
            StoreManager.SelectedItem = null;
            PurchaseCollider.size = ColliderSize;
            new MessageStoreIconSelected(null);    // clear!
            mIsTapped = false;
        }
    }
    #endregion
        
    #region Cost    
    
    public void DelayedUpdateCost()
    {
        // Defers UpdateCost to the end of the frame; StartCoroutine needs this GameObject to be
        // active.
        StartCoroutine(DoDelayedCostUpdate());
    }
    IEnumerator DoDelayedCostUpdate()
    {
        yield return new WaitForEndOfFrame();
        UpdateCost();
    }

    public virtual void UpdateCost()
    {
        // Builds the cost display on the first call and after HideCost. The Cost child sits at
        // MagnetTextDepth under the magnet and is tilted by CostTilt. It holds a SansBlack text
        // scaled to SmallTextScale and a scaler that appears in one third of ZoomTime.
        if (CostTx == null)
        {  
            CostGo = new GameObject();
            CostGo.name = "Cost";
            CostTx = CostGo.transform;
            CostTx.parent = transform;
            
            FontHeights h = PlayAreaConstants.GetFontHeights("Sans");   // would work okay with Serif too.
            float szToUse = MagnetMaker.FridgeHint.SmallTextScale;
            float height = h.FullHeight * szToUse;
            
            // Pushes the cost below the magnet by half of magnet height plus text height. For
            // example, magnetHeight 2 and text height 0.4 give relZ -1.2, half a text height past
            // the magnet's edge at -1.0.
            float relZ = (magnetHeight + height) * -.5f;            
            
            CostTx.localPosition = new Vector3( 0, PlayAreaConstants.MagnetTextDepth, relZ );
            CostTx.localRotation = Quaternion.Euler(StoreManager.Preso.CostTilt, 0, 0);
            
            Transform t = UnityEngine.Object.Instantiate( MagnetMaker.SansBlack ) as Transform;
            CostText = t.GetComponent<TextMesh>();
            CostText.anchor = TextAnchor.MiddleLeft;
            t.parent = CostTx;
            Vector3 eulers = t.eulerAngles;            
            // Sets the world x rotation to 90 degrees plus the cost tilt and keeps the other world
            // angles.
            eulers.x = 90 + StoreManager.Preso.CostTilt;
            t.eulerAngles = eulers;
            t.localScale = new Vector3(szToUse, szToUse, szToUse);
                
            CostScaler = CostGo.AddComponent<ScaleAppearDisappear>();
            CostScaler.AppearTime = ZoomTime * .333f;            
        }

        CostText.anchor = TextAnchor.MiddleLeft;
                        
        // A price is shown for items not yet bought or still upgradable; otherwise the else branch
        // shows "MAX".
        if (!EquipType.IsPurchased || EquipType.HasUpgrade)
        {
            int nArrows = EquipType.UpgradeLevel + 1;
            UpdateCostArrows(nArrows);            
            
            // The cost is forced visible and the text activated so renderer bounds can be
            // measured, then forced hidden so Update decides when it shows.
            CostScaler.ForceAppear();
            // Whole number with group separators, e.g. 12500 becomes "12,500" under an en-US
            // culture.
            CostText.text = string.Format("{0:n0}",EquipType.PurchaseCost);
            
            CostText.transform.localPosition = new Vector3( mCostLeft, 0 , 0 );
            

            bool before = CostText.gameObject.activeInHierarchy;
            if (!before) {  CostText.gameObject.SetActive(true);    }
            
            Vector3 bnds = CostText.renderer.bounds.size;
            float llen = Mathf.Max(bnds.x,bnds.y);
                                    
            // Centers coin plus text on the magnet. With magnetWidth 4, mCostLeft -1.2 and llen
            // 1.6: total = 0.8 + 1.6 = 2.4 and shift = 0.8, so the group spans -1.2 to 1.2.
            float total = (mCostLeft - (magnetWidth * -.5f)) + llen;
            float shift = (magnetWidth - total) * .5f;
            Vector3 newLoc = CostTx.localPosition;
            newLoc.x = shift;
            CostTx.localPosition = newLoc;
            CostScaler.ForceDisappear();
        }
        else
        {
            // Makes sure a coin exists so index 0 can be hidden.
            if (CostArrows == null || CostArrows.Length <= 0)
            {
                UpdateCostArrows(0);
            }
            CostArrows[0].gameObject.SetActive(false);
            
            CostScaler.ForceAppear();
            CostText.text = "MAX";
            // "MAX" is centered on CostTx with a center anchor; mCostLeft is reset so a later
            // price layout starts from 0.
            CostText.transform.localPosition = new Vector3(0,0,0);
            
            CostText.anchor = TextAnchor.MiddleCenter;            
            mCostLeft = 0;
            
            Vector3 newLoc = CostTx.localPosition;
            newLoc.x = 0;
            CostTx.localPosition = newLoc;
            CostScaler.ForceDisappear();
        }
    }
    
    /// <summary>
    /// Builds one coin from the bank's coin prefab, placed half a coin in from the magnet's left
    /// edge. It sets mCostLeft to where the text begins. With magnetWidth 4, CostStarScale 1 and
    /// spacing coeff 1: starDim 1.1, coin at -1.45, mCostLeft -0.35.
    /// </summary>
    protected virtual void UpdateCostArrows(int nStars)
    {        
        // CostTx must exist, so UpdateCost has to create the cost root before calling this.
        Asserts.Assert(CostTx != null);
        if (CostArrows != null && CostArrows.Length > 0)
        { return;   }
        
        Transform[] TXs = new Transform[1];
                
        TXs[0] = UnityEngine.Object.Instantiate(BankManager.instance.CoinPrefabTx) as Transform;
        
        float starDim = StoreManager.Preso.CostStarScale * 1.1f;
        float starDimHeightStep = StoreManager.Preso.CostStarHeightStep;        
        float width = starDim * StoreManager.Preso.CostStarSpacingCoeff;
 
        float xSoFar = magnetWidth * -.5f + (starDim*.5f);
        for (int i = 0; i < 1; ++i)
        {
            float y = (i)*starDimHeightStep;                                
            TXs[i].parent = CostTx;
            TXs[i].localScale = new Vector3(starDim, starDim, starDim);
            TXs[i].localPosition = new Vector3( xSoFar, y, 0);
            TXs[i].localRotation = Quaternion.identity;
            GameObjectUtils.SetActiveRecursively(TXs[i].gameObject, true);
            xSoFar += width;
        }                
        mCostLeft = xSoFar + (starDim *.5f) - width * .5f;
        CostArrows = TXs;       
    }    
    
    public void ShowCost()
    {
        // Only reactivates an existing cost; after HideCost it does nothing until UpdateCost
        // rebuilds.
        if (CostGo != null)
        {
            GameObjectUtils.SetActiveRecursively(CostGo,true);
        }
    }
    
    public void HideCost()
    {
        if (CostGo != null)
        {
            // Destroys the whole cost hierarchy. Nulling the references makes UpdateCost's CostTx
            // check rebuild it from scratch.
            UnityEngine.Object.Destroy(CostGo);
            CostGo = null;
            CostTx = null;
            CostScaler = null;
            CostText = null;
            CostArrows = null;
        }
    }
    #endregion
    
    #region Upgrade
    public IEnumerator DelayedUpdateUpgradeStars(float delay)
    {
        // Reads the level before waiting, so the stars show the level at call time even if it
        // changes during the delay. Must be run through StartCoroutine.
        int nStars = EquipType.UpgradeLevel;
        yield return new WaitForSeconds(delay);
        UpdateUpgradeStars(nStars);
    }
    
    public virtual void UpdateUpgradeStars(int overrideShowStars = -1)
    {
        // A negative override means use the current UpgradeLevel. Offsets from GetStarOffsets are
        // scaled by half the magnet size and lifted just above the text depth.
        Vector3 halfSize = magnetSize * .5f;
        int count = EquipType.UpgradeCount;
        
        int showCount = overrideShowStars;
        if (showCount < 0) { showCount = EquipType.UpgradeLevel; }
        // With no upgrades it returns at once and leaves any existing stars untouched.
        if (count <= 0)
        {
            return;
        }
        
        // Keeps existing stars by index, destroys the surplus and instantiates the missing ones.
        UpgradeStar[] newOnes = new UpgradeStar[count];
        int before = 0;
        if (UpgradeStars != null)
        {
            before = UpgradeStars.Length;
            for (int i = 0; i < UpgradeStars.Length && i < count; ++i)
            {
                newOnes[i] = UpgradeStars[i];
            }
            for (int i = count; i < UpgradeStars.Length; ++i)
            {
                UnityEngine.Object.Destroy(UpgradeStars[i].gameObject);
            }
        }

        for (int i = before; i < count; ++i)
        {
            newOnes[i] =
 UnityEngine.Object.Instantiate(StoreManager.Prefabs.Star) as UpgradeStar;
        }

        float starScale = StoreManager.Preso.UpgradeStarScale;
        Vector3[] baseOffsets = StoreManager.Preso.GetStarOffsets(count);
        
        for (int i = 0; i < count; ++i)
        {
            newOnes[i].Tx.parent = MagnetTx;
            Vector3 offset = Vector3.Scale(baseOffsets[i], halfSize);
            offset.y += (PlayAreaConstants.MagnetTextDepth * 1.05f);
            newOnes[i].Tx.localPosition = offset;                            
            newOnes[i].Tx.localRotation = Quaternion.identity;
            // Scale and texture are set only when ShowUnimplemented is on. Stars below showCount
            // are filled at full scale; the others are empty at 80%. With count 3 and showCount 1,
            // star 0 is filled and stars 1 and 2 are empty.
            if (StoreManager.Preso.ShowUnimplemented)
            {
                if (i < showCount)
                {
                    newOnes[i].Tx.localScale = new Vector3(starScale,starScale,starScale);
                    newOnes[i].renderer.material.SetTexture("_MainTex",
                    StoreManager.Prefabs.StarTexture);
                }
                else
                {
                    newOnes[i].Tx.localScale = new Vector3(starScale,starScale,starScale) * .8f;
                    newOnes[i].renderer.material.SetTexture("_MainTex",
                    StoreManager.Prefabs.StarEmptyTexture);
                }               
            }                                                
        }        
        UpgradeStars = newOnes;
    }

    #endregion
    
    #region MovementTransfer    
    public void TransferTo( Vector3 targetPos  )
    {        
        // Marks the owner busy for the transit time, sets the interface position before moving,
        // untaps, then tweens with easeOutCubic. iTween calls OnTransferComplete by name, so
        // renaming that method breaks the callback.
        float t = StoreManager.FridgeSink.TransitInTime;
        OwnerContainer.MarkBusy(t);        
        SetInterfacePos(targetPos);
        if (IsTapped())
        {
            Untap();
        }
        mTransferring = true;
        
        iTween.MoveTo( gameObject, iTween.Hash(
          "position", targetPos, 
          "time", t, 
          "easetype", iTween.EaseType.easeOutCubic,
          "oncomplete", "OnTransferComplete" ) );            
                
    }   
    
    protected void OnTransferComplete( )
    {
        // Clears the transfer flag and recomputes the zoom from the position reached.
        mTransferring = false;
        SetupZoom();
    }
    
    /// <summary>
    /// Instant move: interface position, local position and zoom are updated in the same call, with
    /// no tween or busy marking.
    /// </summary>
    public void MoveTo(Vector3 p)
    {
        SetInterfacePos(p);
        Tx.localPosition = p;
        SetupZoom();    	
    }
    
    #endregion
    
    public static PurchaseIcon CreateInstance(Texture2D tex, EquipmentType equipment, StorePresentation parent, Vector3 ifacePos)
    {
        // Wraps the arguments in one-element arrays and returns the single icon created.
        return CreateInstances( new Texture2D[] { tex },
        	new EquipmentType[] { equipment},
        	parent,
        	new Vector3[] { ifacePos } )[0];
    }
    
    public static PurchaseIcon[] CreateInstances(Texture2D[] textures, EquipmentType[] equipment, StorePresentation parent, Vector3[] interfacePositions)
    {
        // All three arrays must have the same length (asserted). Cost and stars are built only
        // after equipment and sink setup, and mSetupComplete is set after them.
        int n = textures.Length;
        Asserts.Assert(n == equipment.Length);
        Asserts.Assert(n == interfacePositions.Length);            
        PurchaseIcon[] rval = new PurchaseIcon[n];        
        Transform parentTx = parent == null ? null : parent.transform;
        
        for (int i = 0; i < n; ++i)
        {
            PurchaseIcon pIcon =             
            	UnityEngine.Object.Instantiate(
            	StoreManager.Prefabs.PIcon) as PurchaseIcon;
            rval[i] = pIcon;                       
            pIcon.Tex = textures[i];                                              
            pIcon.OwnerContainer = parent;
            pIcon.Front = parent.Front;

            pIcon.EquipType = equipment[i];            
            pIcon.mContents.Tex = textures[i];
            pIcon.mContents.SetImage(textures[i]);
            pIcon.Tx.parent = parentTx;
            pIcon.SetInterfacePos(interfacePositions[i]);
            pIcon.Tx.localPosition = interfacePositions[i];         
            pIcon.SetupZoom();
            
            pIcon.mSink.Setup( PlayAreaConstants.instance.FridgeGeometry,
            	pIcon, 
            	pIcon.Magnet.magnetSize * .5f,
                StoreManager.FridgeSink,
                0,
                pIcon );
                                                                            
            pIcon.UpdateCost();
            pIcon.UpdateUpgradeStars();
            pIcon.mSetupComplete = true;                                        
            
            // Taps and holds on the magnet are redirected to this icon, and the magnet is
            // registered on the tap-gesture layer.
            RedirectGestureReceiver rec =
                pIcon.Magnet.GetComponent<RedirectGestureReceiver>();
            rec.RedirectTarget = pIcon;
            rec.Holdable = pIcon;
            FridgeFreezerInput.MakeInteractive(rec,
                FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);            
        }
        return rval;
    }
}
