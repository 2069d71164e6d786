/*
 * Drives one story image panel: it slides in from beside the play area to its frame spot, slides
 * out to either side, or moves and scales onto the puzzle area by the prompt. CompleteSetup fixes
 * the frame position, and AttachToPromptPresentation computes the puzzle position and scale that
 * the puzzle transit uses. Each transit sets mBusy and starts an iTween whose oncomplete callback
 * clears it and updates the replay checkbox. As the magnet's tap checker it also decides when taps
 * are allowed.
 */
using UnityEngine;

public class StoryPanel : MonoBehaviour, HintImageMagnet.TapChecker {
    public HintImageMagnet Magnet;

    private Vector3 mFramePos;
    private Vector3 mPuzzlePos;
    private Vector3 mFrameScale;
    private Vector3 mPuzzleScale;

    private StoryFrame mFrame;
    private Transform Tx;
    private Material mImageMat;
    private Transform PanelTx;

    public StampSurface Stamp;

    public float ShowTime;

    public int ResourceIndex;
    public void ResetResourceIndex() { ResourceIndex = -1; }

    public bool UnloadImage;

    private bool mBusy;

    /// <summary>
    /// Taps need an active phrase. Once the phrase is complete they depend only on the stamp;
    /// otherwise the phrase layout must have words, be idle and show its first word, and any
    /// current game flow has the final say.
    /// </summary>
    public bool TapAllowed {
        get {
            PhraseObject phrase = PhraseObject.ActivePhrase;
            if (phrase == null)
                return false;

            if (phrase.IsComplete)
                return Stamp.IsStamped;

            FridgePhraseLayout layout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
            if (layout.Words == null || layout.Words.Length <= 0)
                return false;

            if (layout.isBusy)
                return false;

            if (!layout.Words[0].gameObject.activeInHierarchy)
                return false;

            GameFlow flow = GameStateManager.GameFlow.CurFlow;
            if (flow != null)
                return flow.TapAllowed;

            return true;
        }
    }

    public string ResourceName {
        get {
            if (mImageMat.mainTexture != null)
                return mImageMat.mainTexture.name;
            return "NoResource";
        }
    }

    public void SetImage(Texture2D img, bool requiresUnload) {
        // The old texture is unloaded only if the previous SetImage marked it as needing that, so
        // the flag must be read before it is overwritten below.
        if (UnloadImage && mImageMat != null && mImageMat.mainTexture != null) {
            Texture temp = mImageMat.mainTexture;
            mImageMat.mainTexture = null;
            Resources.UnloadAsset(temp);
        }
        if (Stamp) Stamp.ClearSurface();

        UnloadImage = requiresUnload;

        Asserts.Assert(mImageMat);
        if (mImageMat != null)
            mImageMat.mainTexture = img;
    }

    public Texture2D Image {
        get {
            if (mImageMat == null)
                return null;
            return mImageMat.mainTexture as Texture2D;
        }
    }


    public bool isBusy {
        get { return mBusy; }
    }

    public bool isNearPuzzle {
        // A squared distance under 0.1 means the panel is within about 0.32 units of the puzzle
        // position; inactive panels never count.
        get { if (!this.gameObject.activeInHierarchy) return false; return (Tx.position - mPuzzlePos).sqrMagnitude < 0.1f; }
    }

    public bool AtFrameScale {
        get { return this.transform.localScale == mFrameScale; }
    }

    void OnDisable() {
        mBusy = false;
    }

    public void TransitOutFlat(SinkDir dir) {
        Asserts.Assert(!mBusy);
        mBusy = true;

        FridgeFreezerInput.RemoveInteractivity(Magnet);

        // SINK_LEFT sends the panel left; the target is 1.1 play-area widths away, so it ends
        // fully off screen.
        float dirSign = (dir == SinkDir.SINK_LEFT) ? -1f : 1f;
        Vector3 destPos = Tx.position;
        destPos.x += PlayAreaConstants.playAreaWidth * 1.1f * dirSign;

        new MessageStoryPanelDepart(this);
        iTween.MoveTo(this.gameObject, iTween.Hash("position", destPos, "time", mFrame.Viewer.PanelTransitionTime,
            "easetype", mFrame.PanelOutEase, "oncomplete", "OnTransitOutComplete", "oncompletetarget", this.gameObject));

        Magnet.ZoomEnabled = false;

        AnalyticEvents.LogStoryPanel(ChapterManager.CurChapter.chptr_index, ResourceName, ShowTime);
    }

    public void TransitInFlat(SinkDir dir) {
        Asserts.Assert(!mBusy);
        mBusy = true;

        FridgeFreezerInput.RemoveInteractivity(Magnet);

        ShowTime = 0f;

        // The sign is the opposite of TransitOutFlat's, so with SINK_LEFT the new panel enters
        // from the right while the old one leaves to the left.
        float dirSign = (dir == SinkDir.SINK_LEFT) ? 1f : -1f;
        GameObjectUtils.SetActiveRecursively(this.gameObject, true);

        Vector3 startPos = mFramePos;
        startPos.x += PlayAreaConstants.playAreaWidth * 1.1f * dirSign;

        // Restores frame rotation and scale, since TransitToPuzzle changes the scale, before
        // placing the panel off screen level with its frame spot.
        Tx.localRotation = Quaternion.identity;
        Tx.localScale = mFrameScale;
        Tx.position = startPos;

        iTween.MoveTo(this.gameObject, iTween.Hash("position", mFramePos, "time", mFrame.Viewer.PanelTransitionTime,
            "easetype", mFrame.PanelInEase, "oncomplete", "OnTransitInComplete", "oncompletetarget", this.gameObject));

        Magnet.ZoomEnabled = false;
        mFrame.OnPanelDeparture(this);
    }

    public void TransitToPuzzle() {
        Asserts.Assert(!mBusy);
        mBusy = true;

        Vector3 destPos = mPuzzlePos;

        float tt = MenuValues.MenuV.UnshowTransitionTime;
        iTween.MoveTo(this.gameObject, iTween.Hash("position", destPos, "time", tt,
            "easetype", mFrame.PanelPuzzleEase, "oncomplete", "OnTransitPuzzleComplete", "oncompletetarget", this.gameObject));

        // cannot simply use startscale and endscale and animate "scale" from the consumer's pov because the magnet is reset
        // when the drag is released.
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", mPuzzleScale, "time", tt, "easetype", mFrame.PanelPuzzleEase));

        AnalyticEvents.LogStoryPanel(ChapterManager.CurChapter.chptr_index, ResourceName, ShowTime);

        // only play this for non-spacegirl puzzle
        bool playPuzzleTypingSound = true;
        // A panel whose texture has this name skips the typing sound here and sets the layout's
        // PlaySoundAndDelayIntro flag instead.
        if(mImageMat != null && mImageMat.mainTexture != null &&
            mImageMat.mainTexture.name == "1_5_ds")
        {
            playPuzzleTypingSound = false;
        }

        if(playPuzzleTypingSound)
        {
            Debug.LogWarning("NewPuzzleTyping a");
            AudioMixer.Play("NewPuzzleTyping", ChapterManager.instance.NewPuzzleSoundDelay);
        }
        else
        {
            Debug.LogWarning("NewPuzzleTyping b");
            MagnetMaker.FridgePhrase.PhraseInput.Layout.PlaySoundAndDelayIntro = true;
        }
        mFrame.OnPanelDeparture(this);
    }

    void OnTransitOutComplete() {
        ChapterManager.Viewer.UpdateCheckbox();
        mBusy = false;
        this.gameObject.SetActive(false);
    }

    void OnTransitInComplete() {
        ChapterManager.Viewer.UpdateCheckbox();

        mBusy = false;
        mFrame.OnPanelArrival(this);

        Magnet.ZoomEnabled = false;

        new MessageStoryPanelArrived(this);
    }

    /// <summary>
    /// Unlike the other completions, this one enables zoom and makes the magnet interactive for
    /// zoom gestures; EnablePanelInteractivity reuses it.
    /// </summary>
    void OnTransitPuzzleComplete() {
        ChapterManager.Viewer.UpdateCheckbox();

        mBusy = false;
        Magnet.ZoomEnabled = true;

        // in this function instead of sink, otherwise it runs the risk of running on top of the first
        // transit in.
        FridgeFreezerInput.MakeInteractive(Magnet, FridgeFreezerInput.INTERACTIVE_LAYER.ZOOM_GESTURES);
    }

    /// <summary>
    /// Computes the puzzle layout and jumps straight to the puzzle scale with no tween; mBusy stays
    /// set until EnablePanelInteractivity or OnDisable clears it.
    /// </summary>
    public void ImmediateAttachToPromptPresentation(PromptPresentation pp) {
        ChapterManager.Viewer.UpdateCheckbox();
        mBusy = true;

        this.AttachToPromptPresentation(pp);
        this.transform.localScale = mPuzzleScale;
    }

    public void EnablePanelInteractivity() {
        this.OnTransitPuzzleComplete();
    }

    public void AttachToPromptPresentation(PromptPresentation pp) {
        // The band runs from 1.5 sh units below the prompt subject up to 3.25 above the prompt
        // icon's bottom; its width is the hint lower rect's width.
        Rect bounds = FridgeHintInput.HintLowerRect;
        PromptPresentation prompt = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
        bounds.yMin = prompt.AbovePromptSubject - PlayAreaConstants.ShToWorld(1.5f);
        bounds.yMax = FridgeHintInput.Icons.Prompt.Bottom + PlayAreaConstants.ShToWorld(3.25f);

        float topCeiling = bounds.yMax;
        float botFloor = bounds.yMin;

        // if impossible... which shouldn't be possible anymore... we might still get this one though
        float impoHeight = topCeiling - botFloor;
        // An inverted band, or one under 45 sh units tall, takes its floor from the toolbar's icon
        // area and keeps the higher of the two ceilings. A floor of exactly 0 is moved halfway
        // between the fridge bottom and 0.
        if (botFloor >= topCeiling || impoHeight < PlayAreaConstants.ShToWorld(45)) {
            // use toolbar funciton
            Rect toolbarBounds = StoreManager.PowerPreso.TotalIconArea;
            botFloor = toolbarBounds.yMin;
            topCeiling = Mathf.Max(topCeiling, toolbarBounds.yMax - PlayAreaConstants.ShToWorld(2.5f));
        } else if(botFloor == 0) {
            botFloor = Mathf.Lerp(PlayAreaConstants.FridgeSize.Bottom, 0f, 0.5f);
        }

        impoHeight = topCeiling - botFloor;

        float endWidth = bounds.width;
        float endHeight = endWidth / mFrame.AspectRatio;

        // The panel fills the band's width unless that makes it too tall: width 8 and aspect 2
        // give height 4, a band 3 tall caps it at 3, and with magnetHeight 1.5 the uniform scale
        // is 2.
        float scaleDimension = Mathf.Min(endHeight, impoHeight);

        float puzzScaleCoef = scaleDimension / Magnet.magnetHeight;
        mPuzzleScale = new Vector3(puzzScaleCoef, puzzScaleCoef, puzzScaleCoef);

        float finalX = bounds.center.x;
        float finalZ = (botFloor + topCeiling) * 0.5f;
        // Centred horizontally in the band and vertically between floor and ceiling, at half the
        // magnet depth.
        mPuzzlePos = new Vector3(finalX, PlayAreaConstants.instance.MagnetDepth * 0.5f, finalZ);

        Magnet.SetInterfacePos(mPuzzlePos - Tx.parent.position);
        Magnet.SetupZoom(mPuzzleScale);
        Magnet.SetupSink(Vector3.Scale(Magnet.magnetSize, mPuzzleScale) * 0.5f);

        prompt.Panel = this;
        prompt.AddPanelToElements();
    }

    public void CompleteSetup(StoryFrame frame) {
        mFrameScale = Vector3.one;
        mPuzzleScale = Vector3.one;

        mFrame = frame;
        Rect r = frame.PanelRect;
        // The rect's y becomes world z, and the height is fixed at the magnet depth.
        mFramePos = new Vector3(r.center.x, PlayAreaConstants.instance.MagnetDepth, r.center.y);
    }

    #region -- unity messages --

    void Awake() {
        Tx = this.transform;
        Magnet = GetComponent<HintImageMagnet>();
        Magnet.TapValidator = this;

        // Each panel gets its own prefab instance as a child. Its second material carries the
        // image that SetImage, Image and ResourceName all use.
        PanelTx = Instantiate(ChapterManager.instance.StoryPanelPrefab) as Transform;
        PanelTx.parent = Tx;
        PanelTx.localPosition = Vector3.zero;
        mImageMat = PanelTx.renderer.materials[1];
    }

    void Start() {
        if (Magnet == null) Magnet = GetComponent<HintImageMagnet>();
        PanelTx.localScale = Magnet.magnetSize;
    }

    void Update() {
        // Accumulates visible time since the last TransitInFlat reset; the total is logged when
        // the panel leaves or goes to the puzzle.
        ShowTime += Time.deltaTime;
    }

    #endregion
}
