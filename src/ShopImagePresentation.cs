/*
 * Shows one large shop image magnet on the fridge, then sends the store to the powers screen. Once
 * it is not busy it counts time. When the hang-around time runs out or the image is tapped, and it
 * is the active hint, it clears the tap and switches StoreManager.Screen to POWERS. Its busy state
 * combines the base presentation with the magnet's sink animation.
 */
using UnityEngine;

public class ShopImagePresentation : RootHintPresentation
{
    public HintImageMagnet ImgMagnet;
    public bool FirstShowing = true;
	public override HintType HType
	{		
		get { return HintType.NONE;}
	}
	     
    public override bool isGameplayPresentation
    {
        get { return false;     }
    }
    
    
    #region Update
    protected float mEnabledTime = 0;
    protected override void Update()
    {
        base.Update();
        if (mBusyTime <= 0)
        {
            mEnabledTime += Time.deltaTime;
            // The first display waits ShopImageFirstHangAroundTime. Later ones wait
            // ShopImageNextHangAroundTime, because FirstShowing is cleared when the screen
            // switches.
            float timeToBeDoneOnEmpty = FirstShowing ? StoreManager.Preso.ShopImageFirstHangAroundTime : StoreManager.Preso.ShopImageNextHangAroundTime;
            if (mEnabledTime  > timeToBeDoneOnEmpty
            || ImgMagnet.IsTapped())
            {
                // Only the active hint switches screens. Otherwise the timer keeps running and the
                // check repeats every frame.
                if (FridgeHintInput.HintListener.ActiveHint == this)
                {
            		ImgMagnet.ClearTap();
                	StoreManager.Screen = StoreScreen.POWERS;
                    FirstShowing = false;
                }
            }            
        }
    }
    #endregion
    
    public override TransitionState transitState
    {
        get { return mTransitState; }
        set { 
            // Reactivates the object before the base setter runs, so a hidden presentation can
            // still transition.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            base.transitState = value;     
        }
    }
    
    #region Busy
    public override bool isBusy
    {
        get
        {
            if (mBusyTime > 0) { return true;   }            
            if (!mRequireBusyCheck)
            { return false;     }
            
            return CheckBusy(true);
        }
    }
    
    public override void OnPresentationActivated()
    {
        base.OnPresentationActivated();
        gameObject.SetActive(true);        
        // Resets the timer on each activation, so hang-around time counts from then.
        mEnabledTime = 0;
    }
    
    public override void OnPresentationDeactivated()
    {
        base.OnPresentationDeactivated();    
        StartCoroutine(InactivityDeactivate());            	
    }
    
    public override float TransitInBusyTime { get { return StoreManager.FridgeSink.TransitInTime; } }
    public override float TransitOutBusyTime { get { return StoreManager.FridgeSink.TransitOutTime; } }    
    
    public override bool CheckBusy(bool updateRequireCheck = true)
    {
        // Passes false so the base check keeps the flag. The flag is cleared only when this caller
        // asks and the magnet's sink is idle or missing, which lets isBusy skip the check
        // afterwards.
        if (base.CheckBusy(false)) { return true;   }        
        if (ImgMagnet == null || !ImgMagnet.SinkAnim.IsBusy)
        { 
            if (updateRequireCheck)
            {   mRequireBusyCheck = false;  }
            return false;
        }
        return true;
    }
    
    #endregion
    
    public static ShopImagePresentation CreateInstance()
    {
		GameObject go = new GameObject();
        go.name = ("ShopImage");
		ShopImagePresentation g = go.AddComponent<ShopImagePresentation>();
        float wd = PlayAreaConstants.FridgeSize.Width;
		float ht = PlayAreaConstants.FridgeSize.Height;
        // Square side is the smaller fridge dimension minus a margin, e.g. a 10 by 8 fridge gives
        // 8 minus ShToWorld(25).
        float dim = Mathf.Min(wd, ht) - PlayAreaConstants.ShToWorld(25);
        Vector2 nms;
        nms.x = dim;
        nms.y = dim;
        HintImageMagnet mag = HintImageMagnet.CreateInstance(StoreManager.Prefabs.ShopImage,
        	g,
        	nms);
        g.ImgMagnet = mag;
        g.mElements.Add(mag);
        g.DisableElement();
            
		float centerX = (PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FridgeSize.Right) * .5f;
		// Centered horizontally and 45% of the way from the fridge bottom to its top.
		float centerZ = Mathf.Lerp(PlayAreaConstants.FridgeSize.Bottom, PlayAreaConstants.FridgeSize.Top,.45f);
        mag.SetInterfacePos(new Vector3(centerX, PlayAreaConstants.instance.MagnetDepth * .5f, centerZ));
        mag.transform.localPosition = mag.interfacePos;
        mag.transform.parent = g.transform;
		mag.ZoomEnabled = false;
		var magSink = mag.SinkAnim as StandardFridgeSink;
        magSink.Setup( PlayAreaConstants.instance.FridgeGeometry, mag, 
        mag.Magnet.magnetSize * .5f, StoreManager.FridgeSink, 0, mag);        
        
        return g;
    }
    
}
