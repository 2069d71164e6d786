/*
 * Shows one store image magnet as a non-gameplay prompt, centred in the strip between the hint
 * icons and the phrase input's second row. CreateInstance measures that strip, sizes a square
 * texture to its shorter side, positions and parents the magnet, and sets up its sink animation
 * with the store's fridge-sink settings. Those same settings supply the transit-in and transit-out
 * busy times. The presentation counts as busy while the base reports busy or the magnet's sink
 * animation runs. The _DEBUG define keeps the Conditional Asserts.Assert calls in CreateInstance
 * compiled into this file.
 */
#define _DEBUG
using UnityEngine;

/// <summary>
/// Spend coins representation.
/// </summary>
public class BuyCoinsPresentation : RootHintPresentation, HintImageMagnet.TapChecker {
    public HintImageMagnet ImgMagnet;
    public FridgeFreezerDisplayConnection DisplayConnect;
    
    protected float mEnabledTime;
    /// <summary>
    /// World z bounds of the image strip, written once by CreateInstance and read back through
    /// Bottom and Top; CreateInstance asserts that top lies above bottom.
    /// </summary>
    protected float mBottom;
    protected float mTop;

    public override HintType HType {
	get { return HintType.PROMPT; }
    }

    public override bool isGameplayPresentation {
	get { return false; }
    }

    public float Bottom { get { return mBottom; } }
    public float Top { get { return mTop; } }

    /// <summary>
    /// The image magnet's TapValidator is this object, so the image is reported as never tappable.
    /// </summary>
    public bool TapAllowed { get { return false; } }

    protected void Start() {
    }
    
    protected override void Update() {
       base.Update();
    }

    public override bool isBusy {
	get {
	    // A pending busy time wins first; only when none is left and a check is still required
	    // does the full CheckBusy run.
	    if (mBusyTime > 0.0f) {
		return true;
	    }
	    if (!mRequireBusyCheck) {
		return false;
	    }
	    return CheckBusy(true);
	}
    }
    
    public override void OnPresentationActivated () {
	base.OnPresentationActivated();
	gameObject.SetActive(true);
	mEnabledTime = 0;
	DisplayConnect.OnFridgeActivated();
    }
    
    public override void OnPresentationDeactivated () {
        base.OnPresentationDeactivated();
        // StartCoroutine needs an active GameObject, so this relies on the object still being
        // active at deactivation.
        StartCoroutine(InactivityDeactivate());
	// The instance is not kept, so any effect comes from its constructor.
	new MessageNoHeartInterruptEnd();
    }
    
    public override float TransitInBusyTime {
	get {return StoreManager.FridgeSink.TransitInTime; }
    }
    
    public override float TransitOutBusyTime {
	get {return StoreManager.FridgeSink.TransitOutTime; }
    }
    
    
    public override bool CheckBusy (bool updateRequireCheck = true) {
	// The base check is passed false so the require-check flag is cleared only here, and only
	// after the sink animation is also idle; while the sink runs the flag stays set and isBusy
	// keeps polling.
	if (base.CheckBusy(false)) return true;
	if (ImgMagnet == null) {
            if (updateRequireCheck) mRequireBusyCheck = false;
            return false;
        }
	if (ImgMagnet.SinkAnim.IsBusy) return true;
	if (updateRequireCheck) mRequireBusyCheck = false;
	return false;
    }
    
    public static BuyCoinsPresentation CreateInstance() {
	GameObject go = new GameObject();
	go.name = "BuyCoinsPreso";
	BuyCoinsPresentation p = go.AddComponent<BuyCoinsPresentation>();

	FridgeHintIconRegion icons = FridgeHintInput.Icons;
	
	float left   = icons.IconLeft;
	float right  = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.MiniPromptBorderSh);
	right = PlayAreaConstants.playAreaRight - right;
	float top    = icons.IconTop;
	// Example: IconTop 10, RowTop 2 and offset 1 give top 9.5 and bottom 3, a height of 6.5.
	float bottom = MagnetMaker.FridgePhrase.PhraseInput.Layout.RowTop(1, 0);
	float offset = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterTitleSpacingSh);
	top -= offset * 0.5f;
	bottom += offset;
	p.mTop = top;
	p.mBottom = bottom;
	
	float w = right - left;
	float h = top - bottom;
	Asserts.Assert(w > 0.0f);
	Asserts.Assert(h > 0.0f);
	// The texture is square, e.g. a width of 8 and a height of 6.5 give 6.5 by 6.5.
	float minDimen = Mathf.Min(w, h);
	Vector2 texSize;
	texSize.x = minDimen;
	texSize.y = minDimen;
	HintImageMagnet img = HintImageMagnet.CreateInstance(StoreManager.Prefabs.BuyCoinsImage, p, texSize);
	img.MagController.Behavior.Permanence = ColorPermanence.COLORED;
	p.ImgMagnet = img;
	
	p.mElements.Add(img);
	p.DisableElement();
	p.DoNotShowMiniPrompt = true;
	
	float midX = left + w * 0.5f;
	float midZ = bottom + (top - bottom) * 0.5f;
	img.SetInterfacePos(new Vector3(midX, PlayAreaConstants.instance.MagnetDepth * 0.5f, midZ));
	// The position is set while unparented; Unity keeps world position when the parent is then
	// assigned, so the centre stays in world space.
	img.transform.localPosition = img.interfacePos;
	img.transform.parent = p.transform;
	
	img.ZoomEnabled = false;
	img.TapValidator = p;
	
	// SinkAnim must be a StandardFridgeSink, otherwise the cast yields null and Setup throws.
	StandardFridgeSink sink = img.SinkAnim as StandardFridgeSink;
	sink.Setup(
		   PlayAreaConstants.instance.FridgeGeometry,
		   img,
		   img.Magnet.magnetSize * 0.5f,
		   StoreManager.FridgeSink,
		   0.0f, img);
	
	return p;
    }
    
    public override TransitionState transitState {
      get {
        return mTransitState;
      }

      set {
        // The object is activated before the base setter runs, so a transition can begin on a
        // hidden presentation.
        if (!gameObject.activeSelf) {
          gameObject.SetActive(true);
        }
        base.transitState = value;
      }
    }
}
