/*
 * Shows a square image magnet for a set time, flips it halfway through to show the icon of the
 * hint type it leads to, and then hands control back to the hint listener. CreateInstance builds
 * the game object and a magnet sized to the free space under the hint icons. GetInstance then
 * fills in the texture, the timings and an optional message and prompt. Update counts time only
 * while the magnet's sink animation is idle and this is the active presentation, and
 * OnPresentationActivated resets that clock. It reports HintType.NONE and is not a gameplay
 * presentation.
 */
using System.Collections;
using UnityEngine;

public class TemporaryImagePresentation : RootHintPresentation
{
    /// <summary>
    /// Built by CreateInstance and added to mElements as this presentation's only element.
    /// </summary>
    public HintImageMagnet ImgMagnet;
    /// <summary>
    /// the time this presentation has been "enabled"
    /// </summary>
    protected float mEnabledTime;
    /// <summary>
    /// the texture to present on the first side of the hint image magnet
    /// </summary>
    public Texture Tex;
    /// <summary>
    /// the total time the image will be presented for
    /// </summary>
    public float TimeToShow;
    /// <summary>
    /// ReturnType and IndexOfHintType are passed to HintListener.RequestTo when the time runs out,
    /// and only if ReturnWord is still the selected word.
    /// </summary>
    public HintType ReturnType;
    public int IndexOfHintType;
    public PhraseWord ReturnWord;
    /// <summary>
    /// Set once the halfway flip starts, so the flip coroutine runs only once; the timeout and the
    /// override clearing in deactivation also set it.
    /// </summary>
    public bool Flipped;

    public override HintType HType 
    { 
        get 
        {
            return HintType.NONE; 
        }
    }
    public override bool isGameplayPresentation 
    { 
        get 
        { 
            return false; 
        } 
    }

    /// <summary>
    /// Waits for three end-of-frame points after activation before taking the flare, so
    /// AcquireFlare runs a few frames after OnPresentationActivated and not in the same frame.
    /// </summary>
    private IEnumerator DoFlareAcquire()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ImgMagnet.AcquireFlare();
        yield break;
    }
    public override TransitionState transitState 
    { 
        get 
        {
            return base.transitState; 
        } 
        set
        {
            // The object is switched on before the base setter runs, so a state change always
            // happens on an active object, whatever left it inactive.
            if(!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            base.transitState = value;
        }
    }

    /// <summary>
    /// Creates and sets up an instance.
    /// </summary>
    public static TemporaryImagePresentation GetInstance(Texture2D tex, float timeToShow, PhraseWord returnWord, HintType returnType, int indexOfHintType, string message, bool addPrompt)
    {
        TemporaryImagePresentation curHint = TemporaryImagePresentation.CreateInstance();

        // Setup must run before SetupMessage, because SetupMessage derives its delay and display
        // time from TimeToShow. Setup also marks the presentation busy for TotalTime plus 0.05.
        curHint.ReturnWord = returnWord;
        curHint.Setup(tex, timeToShow, returnType, indexOfHintType);
        Asserts.Assert(curHint);

        if(!string.IsNullOrEmpty(message))
        {
            curHint.SetupMessage(message);
        }

        if(addPrompt)
        {
            curHint.AttemptPromptAdd(true);
        }

        return curHint;
    }

    private void SetupMessage(string message)
    {
        // Places the text at the magnet's lower-left corner, pushed further along -x by a tenth of
        // the scaled Sans font height. The text is shown with -1 and then gets its own timing. For
        // example, with TimeToShow 5 it appears after 2 s, stays for 4 s and fades over the sink's
        // transit-out time.
        TemporaryText tmpMessage = Instantiate(MagnetMaker.TempText) as TemporaryText;
        tmpMessage.Show(message, -1.0f);

        float textScale = MagnetMaker.Freezer.MagnetTextScale;

        Transform messageTrans = tmpMessage.transform;
        messageTrans.parent = transform;
        messageTrans.localScale = new Vector3(textScale, textScale, textScale);
        messageTrans.localRotation = Quaternion.Euler(90.0f, 270.0f, 0.0f);
        Vector3 messagePos = ImgMagnet.interfacePos;
        messagePos.x -= ImgMagnet.magnetWidth * 0.5f;
        messagePos.z -= ImgMagnet.magnetHeight * 0.5f;
        messagePos.x -= PlayAreaConstants.GetFontHeights("Sans").FullHeight * textScale * 0.1f;
        messageTrans.localPosition = messagePos;

        tmpMessage.Text.anchor = TextAnchor.LowerLeft;
        tmpMessage.Delay = TimeToShow * 0.4f;
        tmpMessage.DisplayTime = TimeToShow * 0.8f;
        tmpMessage.FadeTime = ImgMagnet.SinkAnim.SinkParams.TransitOutTime;
    }

    /// <summary>
    /// Gets the total time.
    /// </summary>
    /// <value>The total time.</value>
    public float TotalTime { get { return TimeToShow + MagnetMaker.Freezer.HintNoticeFlipTime; } }

    private void Setup(Texture2D tex, float timeToShow, HintType returnType, int indexOfHintType)
    {   
        // The magnet is switched on before GetComponentInChildren, which by default skips inactive
        // children, and switched off again once the image is set.
        GameObjectUtils.SetActiveRecursively(ImgMagnet.gameObject, true);
        ImgMagnet.Tex = tex;
        ImgMagnet.GetComponentInChildren<MagnetImageContents>().SetImage(tex);
        Tex = tex;
        TimeToShow = timeToShow;
        ReturnType = returnType;
        IndexOfHintType = indexOfHintType;
        Flipped = false;
        ImgMagnet.gameObject.SetActive(false) ;

        // The extra 0.05 s keeps the presentation busy slightly past the point where Update's
        // timeout fires.
        MarkBusy((TotalTime + 0.05f));
    }

    protected override void Update()
    {
        base.Update();
        // Both conditions must hold for the clock to advance, so a presentation that is sinking or
        // inactive is paused, not ended.
        if(!ImgMagnet.SinkAnim.IsBusy && isActivePreso)
        {
            mEnabledTime += Time.deltaTime;
            // Timeout. Flipped is set here as well, so the halfway branch cannot start a flip on a
            // later frame.
            if(mEnabledTime > TotalTime)
            {
                Flipped = true;
                ImgMagnet.ReleaseFlare();
                // The override is cleared first, so the ActiveHint branch below sees the
                // listener's state after that clearing.
                if(FridgeHintInput.HintListener.OverridePresentation == this)
                {
                    FridgeHintInput.HintListener.ClearOverride();
                }
                if(FridgeHintInput.HintListener.ActiveHint == this)
                {
                    ImgMagnet.ClearTap();
                    // Whether or not an override remains, the tap is cleared and the listener is
                    // sent to ReturnType at IndexOfHintType, sinking left. This happens only while
                    // ReturnWord is the selected word.
                    if(FridgeHintInput.HintListener.OverridePresentation != null)
                    {
                        if(PhraseWord.SelectedWord == ReturnWord)
                        {
                            FridgeHintInput.HintListener.RequestTo(ReturnType, IndexOfHintType, SinkDir.SINK_LEFT);
                        }
                    }
                    else
                    {
                        if(PhraseWord.SelectedWord == ReturnWord)
                        {
                            FridgeHintInput.HintListener.RequestTo(ReturnType, IndexOfHintType, SinkDir.SINK_LEFT);
                        }
                    }
                }
            }
            else if(mEnabledTime > TimeToShow * 0.5f && !Flipped)
            {
                StartCoroutine(DoIconFlip());
                Flipped = true;
            }
        }
    }

    /// <summary>
    /// The tile sound is delayed by a tenth of the flip time. The image is swapped to the hint
    /// type's texture after half the flip time, so the new face appears partway through the turn.
    /// </summary>
    private IEnumerator DoIconFlip()
    {
        ImgMagnet.ReleaseFlare();
        ImgMagnet.FlipMagnet(null, null, true);
        AudioMixer.Play("TileFlip", (MagnetMaker.Freezer.HintNoticeFlipTime * 0.1f));

        yield return new WaitForSeconds(MagnetMaker.Freezer.HintNoticeFlipTime * 0.5f);
        ImgMagnet.GetComponentInChildren<MagnetImageContents>().SetImage(MagnetMaker.HintPrefabTex(ReturnType) as Texture2D);
    }

    public override bool isBusy
    {
        get
        {
            // Returns true while mBusyTime is positive. After that, CheckBusy is consulted only
            // while mRequireBusyCheck is still set.
            if(mBusyTime > 0)
            {
                return true;
            }
            if(!mRequireBusyCheck)
            {
                return false;
            }
            return CheckBusy();
        }
    }
    /// <summary>
    /// Called when the presentation is activated
    /// </summary>
    public override void OnPresentationActivated()
    {
        base.OnPresentationActivated();

        gameObject.SetActive(true);
        
        // Restarts the clock, so each activation shows the image for the full TimeToShow again.
        mEnabledTime = 0.0f;
        StartCoroutine(DoFlareAcquire());
    }
    /// <summary>
    /// Called when the presentation is deactivated
    /// </summary>
    public override void OnPresentationDeactivated()
    {
        // If deactivation comes before the timeout, this does the override cleanup that Update
        // would have done, and marks the presentation flipped.
        if(FridgeHintInput.HintListener.OverridePresentation == this)
        {
            Flipped = true;
            ImgMagnet.ReleaseFlare();
            FridgeHintInput.HintListener.ClearOverride();
        }

        base.OnPresentationDeactivated();
        // InactivityDeactivate is started after the base deactivation.
        StartCoroutine(InactivityDeactivate());
    }
    public override float TransitInBusyTime { get { return StoreManager.FridgeSink.TransitInTime; } }
    public override float TransitOutBusyTime { get { return StoreManager.FridgeSink.TransitOutTime; } }

    public override bool CheckBusy(bool updateRequireCheck = true)
    {
        // The base is passed false so it does not clear mRequireBusyCheck itself. The flag is
        // cleared below only when neither the base nor the sink animation is busy.
        if(base.CheckBusy(false))
        {
            return true;
        }

        if(ImgMagnet != null && ImgMagnet.SinkAnim.IsBusy)
        {
            return true;
        }

        if(updateRequireCheck)
        {
            mRequireBusyCheck = false;
        }

        return false;
    }
    /// <summary>
    /// Creates an instance.
    /// </summary>
    public static TemporaryImagePresentation CreateInstance()
    {
        // The free region runs from the icon's left edge to the play area's right edge, minus the
        // prompt border. It runs down from the icon top to the top of layout row 2, raised by half
        // a line of subject text. The magnet is the largest square that fits. For example, width 6
        // and height 4 give a 4 by 4 magnet, centred in the region.
        GameObject presentationObject = new GameObject();
        presentationObject.name = "TempImage";
        TemporaryImagePresentation tip = presentationObject.AddComponent<TemporaryImagePresentation>();
        
        // create magnet display
        FridgeHintIconRegion icons = FridgeHintInput.Icons;
        float left = icons.IconLeft;
        float hintRight = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.MiniPromptBorderSh);
        float right = PlayAreaConstants.playAreaRight - hintRight;
        float top = icons.IconTop;
        float bottom = MagnetMaker.FridgePhrase.PhraseInput.Layout.RowTop(2, 0);
        // make room for subject text
        FontHeights sansFH = PlayAreaConstants.GetFontHeights("Sans");
        float sansScale = MagnetMaker.FridgeHint.PromptSubjectTextScale;
        bottom += sansFH.FullHeight * sansScale * 0.5f;

        float width = right - left;
        float height = top - bottom;
        Asserts.Assert(width > 0.0f);
        Asserts.Assert(height > 0.0f);
        // make square
        float size = Mathf.Min(width, height);
        Vector2 hintSize;
        hintSize.x = size;
        hintSize.y = size;
        HintImageMagnet magnet = HintImageMagnet.CreateInstance(StoreManager.Prefabs.ShopImage, tip, hintSize);

        tip.ImgMagnet = magnet;

        tip.mElements.Add(magnet);
        // The magnet is registered as an element before DisableElement runs, so it is included in
        // that call.
        tip.DisableElement();

        // center in space
        float magnetX = left + width * 0.5f;
        float magnetZ = bottom + (top - bottom) * 0.5f;
        // The magnet sits at half the magnet depth on y, at the centre of the free region on x and
        // z.
        magnet.SetInterfacePos(new Vector3(magnetX, (PlayAreaConstants.instance.MagnetDepth * 0.5f), magnetZ));
        magnet.transform.localPosition = magnet.interfacePos;
        
        magnet.transform.parent = tip.transform;
        magnet.ZoomEnabled = false;
        // setup sinking
        StandardFridgeSink sink = magnet.SinkAnim as StandardFridgeSink;
        // The sink is given half the magnet's size and the shared fridge sink settings, and the
        // magnet acts as its effect processor.
        sink.Setup(PlayAreaConstants.instance.FridgeGeometry, magnet, magnet.Magnet.magnetSize * 0.5f, StoreManager.FridgeSink, procEffect:magnet);

        tip.transform.parent = FridgeHintInput.PresentationParent;

        return tip;
    }
}
