using UnityEngine;

/// <summary>
/// A flat magnet showing a picture in a hint presentation. A tap marks it tapped and, when zoom is
/// enabled, zooms the picture up to as large as the fridge allows; a second tap or ClearTap undoes
/// it, back to the resting scale given to SetupZoom. TapValidator, when set, decides whether taps
/// are taken at all.
///
/// Also see:
/// MagnetMaker.MakeUniqueImage, which builds the magnet
/// MagnetImageContents, which shows the picture
/// </summary>
public class HintImageMagnet : HintMagnet
{
    /// <summary>
    /// Decides whether a HintImageMagnet reacts to taps.
    /// </summary>
    public interface TapChecker {
        bool TapAllowed { get; }
    }

    public Texture2D Tex;
    public TapChecker TapValidator;
    public bool ZoomEnabled = true;
    public float ZoomTime = 0.3f;
    /// <summary>
    /// Sounds for sinking in and out; when null the fridge's sink sounds play.
    /// </summary>
    public string OverInSoundName;
    public string OverOutSoundName;

    protected bool mIsTapped = false;
    protected Vector3 mRestScale = Vector3.one;
    protected float mZoomElapsed = 0f;

    // ----------------- creation -----------------

    /// <summary>
    /// An image magnet as large as fits in size with the texture's proportions, showing tex, made
    /// under the hint magnet parent. The caller places it and sets up its sink.
    /// </summary>
    public static HintImageMagnet CreateInstance(Texture2D tex, RootHintPresentation owner, Vector2 size)
    {
        Vector2 fitted = FitToAspect(tex, size);
        string name = tex == null ? "Image" : tex.name;
        MagnetController mc = MagnetMaker.MakeUniqueImage(fitted, name, FridgeHintInput.MagnetParent, true);
        HintImageMagnet img = mc.gameObject.AddComponent<HintImageMagnet>();
        img.Magnet = mc.Behavior;
        img.Tex = tex;
        mc.GetComponentInChildren<MagnetImageContents>().SetImage(tex);
        img.SetupSink();
        img.mSetupComplete = true;
        FridgeFreezerInput.MakeInteractive(img, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
        return img;
    }

    /// <summary>
    /// The largest width and height within size that keep the texture's proportions.
    /// </summary>
    static Vector2 FitToAspect(Texture2D tex, Vector2 size)
    {
        if (tex == null || tex.width <= 0 || tex.height <= 0)
        {
            return size;
        }
        float aspect = (float)tex.width / tex.height;
        if (size.x / size.y > aspect)
        {
            return new Vector2(size.y * aspect, size.y);
        }
        return new Vector2(size.x, size.x / aspect);
    }

    /// <summary>
    /// The area below the hint icon, narrowed or shortened to the texture's proportions and
    /// centred in it.
    /// </summary>
    public static Rect MaximalRegion(Texture2D tex)
    {
        Rect area = FridgeHintInput.HintLowerRect;
        Vector2 fitted = FitToAspect(tex, new Vector2(area.width, area.height));
        return new Rect(area.center.x - fitted.x * 0.5f, area.center.y - fitted.y * 0.5f, fitted.x, fitted.y);
    }

    /// <summary>
    /// The area beside the hint icon, used when other text shares the presentation. The picture
    /// keeps to its upper right corner.
    /// </summary>
    public static Rect MaximalSubregion(Texture2D tex, out TextAnchor anchor)
    {
        anchor = TextAnchor.UpperRight;
        Rect area = FridgeHintInput.HintUpperRect;
        Vector2 fitted = FitToAspect(tex, new Vector2(area.width, area.height));
        return new Rect(area.xMax - fitted.x, area.yMax - fitted.y, fitted.x, fitted.y);
    }

    // ----------------- sink -----------------

    /// <summary>
    /// Sets up the sink with the given extents, for a magnet shown larger than its size.
    /// </summary>
    public void SetupSink(Vector3 extents)
    {
        mSink.Setup(PlayAreaConstants.instance.FridgeGeometry, this, extents,
                    FridgeFreezerInput.instance.FridgeSinkParams, 0f, this);
        mSetupComplete = true;
    }

    public void PubSetupSink()
    {
        SetupSink();
        mSetupComplete = true;
    }

    public override string InSoundName
    {
        get { return OverInSoundName != null ? OverInSoundName : FridgeFreezerInput.FridgeSinkSound.InSoundName; }
    }

    public override string OutSoundName
    {
        get { return OverOutSoundName != null ? OverOutSoundName : FridgeFreezerInput.FridgeSinkSound.OutSoundName; }
    }

    // ----------------- tap and zoom -----------------

    /// <summary>
    /// The local scale the magnet rests at, and shrinks back to after a zoom.
    /// </summary>
    public void SetupZoom(Vector3 restScale)
    {
        mRestScale = restScale;
    }

    /// <summary>
    /// The scale at which the magnet fills as much of the fridge as its proportions allow.
    /// </summary>
    protected Vector3 ZoomedScale
    {
        get
        {
            float w = magnetWidth * mRestScale.x;
            float h = magnetHeight * mRestScale.z;
            float zoom = Mathf.Max(1f, Mathf.Min(PlayAreaConstants.FridgeSize.Width / w,
                                                 PlayAreaConstants.FridgeSize.Height / h));
            return mRestScale * zoom;
        }
    }

    public override bool Tap(FingerHoldNotifier notifier)
    {
        if (TapValidator != null && !TapValidator.TapAllowed)
        {
            return false;
        }
        mIsTapped = !mIsTapped;
        if (TapFunc != null)
        {
            TapFunc(this);
        }
        return true;
    }

    public override bool IsTapped()
    {
        return mIsTapped;
    }

    /// <summary>
    /// Untaps the magnet, so that a zoomed picture shrinks back.
    /// </summary>
    public void ClearTap()
    {
        mIsTapped = false;
    }

    protected virtual void Update()
    {
        // The zoom timer runs toward ZoomTime while tapped and back toward zero otherwise.
        bool zoomed = mIsTapped && ZoomEnabled;
        float target = zoomed ? ZoomTime : 0f;
        if (mZoomElapsed != target)
        {
            if (mZoomElapsed < target)
            {
                mZoomElapsed = Mathf.Min(mZoomElapsed + Time.deltaTime, target);
            }
            else
            {
                mZoomElapsed = Mathf.Max(mZoomElapsed - Time.deltaTime, target);
            }
            float s = ZoomTime > 0f ? Mathf.SmoothStep(0f, 1f, mZoomElapsed / ZoomTime) : (zoomed ? 1f : 0f);
            transform.localScale = Vector3.Lerp(mRestScale, ZoomedScale, s);
        }
    }

    // ----------------- flip -----------------

    /// <summary>
    /// Turns the magnet a full turn about its x axis over time seconds (the freezer notice flip
    /// time when not given), hopping up and down when bounce is set. The method named by
    /// onCompleteFunction is called on onCompleteTarget at the end, when both are given.
    /// </summary>
    public void FlipMagnet(string onCompleteFunction, GameObject onCompleteTarget, bool bounce, float time = -1f)
    {
        if (time < 0f)
        {
            time = MagnetMaker.Freezer.HintNoticeFlipTime;
        }
        iTween.RotateAdd(gameObject, iTween.Hash(
            "x", 360,
            "time", time,
            "space", Space.Self,
            "easeType", iTween.EaseType.easeInOutQuad));
        mFlipStartHeight = transform.localPosition.y;
        mFlipBounce = bounce;
        if (onCompleteFunction != null && onCompleteTarget != null)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0, "to", 1,
                "time", time, "easetype", iTween.EaseType.linear,
                "onupdate", "BounceMagnet", "onupdatetarget", gameObject,
                "oncomplete", onCompleteFunction, "oncompletetarget", onCompleteTarget));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0, "to", 1,
                "time", time, "easetype", iTween.EaseType.linear,
                "onupdate", "BounceMagnet", "onupdatetarget", gameObject));
        }
    }

    float mFlipStartHeight;
    bool mFlipBounce;

    /// <summary>
    /// Hop during the flip: s from 0..1 rises and falls back, peaking at half the magnet's height.
    /// </summary>
    void BounceMagnet(float s)
    {
        if (!mFlipBounce)
        {
            return;
        }
        float maxHeight = magnetHeight * 0.5f;
        s *= 2;
        if (s > 1) s = 2 - s;
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(p.x, mFlipStartHeight + maxHeight * Mathf.Sqrt(s), p.z);
    }
}
