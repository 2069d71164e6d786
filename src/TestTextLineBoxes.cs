/*
 * Visual test scene: after a short delay it builds hint text boxes, a fade-text component whose
 * width it animates, and a hint URL, each behind its own Inspector flag. Box building, word
 * generation and placement come from the hint-text classes; the fade test adds a coroutine that
 * widens the text's bounds over two seconds and then starts scrolling.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class TestTextLineBoxes : MonoBehaviour {
    public bool RunBoxTest = false;
    public bool RunFadeContentTest = true;
    public bool RunHintUrl = true;
    
    /// <summary>
    /// Waits 0.2 seconds before building anything, then runs the enabled tests in order.
    /// </summary>
    private IEnumerator Start() {
        yield return new WaitForSeconds(0.2f);
        
        if (RunBoxTest)
            BoxTest();
        if (RunFadeContentTest)
            FadeTest();
        if (RunHintUrl)
            DoHintUrl();
    }
    
    private void BoxTest() {
        Debug.Log("Creating text box");
        // Builds a titled box, then two packed multi-line text units, one from plain words and one
        // from heart words; each gets its background box only after its lines are packed and
        // placed.
        HintTextBox aBox = HintTextBox.CreateInstance(null, AnalyzeHintText.GeneratePresentationWords("Big Sans Bold"), "htb0", new Rect(3, 3, 10, 2), MagnetMaker.SansBigWhite, PlayAreaConstants.GetFontHeights("SansBig"), 0.15f, 0.15f, 0.15f, 1, true);
        aBox.Lines[0].Alpha = 1.0f;
        aBox.Lines[0].CreateBackgroundBox(null, -1, -1, -1);
        
        FontHeights heights = PlayAreaConstants.GetFontHeights("Sans");
        HintTextUnit htu = new HintTextUnit(MagnetMaker.SansWhite, 0.15f, 0, heights);
        StringBuilder sb = new StringBuilder();
        DisplayableWord[] out_words = AnalyzeHintText.GeneratePresentationWords("Grand Central Terminal, which opened a century ago next month, was the dream of a little-known engineer whose vision helped shape New York City and the modern imagination.");
        htu.PackMultiline(out_words, 8, null, 0, string.Empty, sb, 4);
        htu.PlaceLineFromTop(out_words, 0.15f, -1, 3);
        htu.CreateBackgroundBox(null, -1, -1, -1);
        
        int numHints = 0;
        HintTextUnit htu2 = new HintTextUnit(MagnetMaker.SansWhite, 0.15f, 0, heights);
        // Two disposable hearts are passed as augments to the heart-word generator, which reports
        // its hint count through numHints.
        FallApartHeart[] augments = new FallApartHeart[] { HeartManager.MakeDisposableHeart(), HeartManager.MakeDisposableHeart() };
        out_words = AnalyzeHintText.GenerateHeartWords("I heart twitter. Investigate twitter for a clue to a word. Costs 2 heart to use.", augments, out numHints, 0.9f);
        htu2.PackMultiline(out_words, 8, null, 0, string.Empty, sb, 4);
        htu2.PlaceLineFromTop(out_words, 0.15f, -1, -2);
        htu2.CreateBackgroundBox(null, -1, -1, -1);
    }
    
    private void FadeTest() {
        // Text is assigned before PostAwake, and Run is switched off before the coroutine below
        // starts resizing the bounds.
        Transform t = (Transform)Instantiate(MagnetMaker.SansBlack);
        TextMesh tm = t.GetComponent<TextMesh>();
        
        MagnetFadeTextContents fadeComp = t.gameObject.AddComponent<MagnetFadeTextContents>();
        fadeComp.Text = tm;
        fadeComp.FallbackSize = new Vector3(3.0f, 1.0f, PlayAreaConstants.GetFontHeights("Sans").FullHeight * 0.15f);
        fadeComp.text = "These are fade contents";
        fadeComp.PostAwake(true);
        fadeComp.LeadBorderCoeff = 0.25f;
        fadeComp.AlignContents(null, TextAnchor.LowerLeft, true);
        fadeComp.Run = false;   
        
        StartCoroutine(RunFadeUpdate(fadeComp, 3.0f, 5.0f, fadeComp.FallbackSize.y, fadeComp.FallbackSize.z, 2.0f));
    }
    
    /// <summary>
    /// Grows the fallback width from start to end over time seconds while pinning the left edge:
    /// -sz.x/2 + add/2 always equals -start/2. With start 3, end 5 and time 2, at one second sz.x
    /// is 4 and add is 1, giving bounds of -1.5 and 2.5 minus half the border.
    /// </summary>
    private IEnumerator RunFadeUpdate(MagnetFadeTextContents mft, float start, float end, float y, float z, float time) {
        float elapsed = 0;
        while (elapsed < time) {
            // Waits a frame before each step, so the first step uses progress 0 and the loop ends
            // once elapsed reaches time, usually just short of progress 1.
            yield return new WaitForEndOfFrame();
            float sec = elapsed/time;
            Vector3 sz = new Vector3(Mathf.Lerp(start, end, sec), y, z);
            float add = Mathf.Lerp(0, end-start, sec);
            Vector2 bounds = new Vector2(sz.x *-0.5f, sz.x * 0.5f);
            float border = mft.BorderOffset;
            bounds.y -= (border * 0.5f);
            bounds.x += add * 0.5f;
            bounds.y += add * 0.5f;
            
            mft.ReconfigureFallbackBounds(sz, bounds);
            
            elapsed += Time.deltaTime;
        }
        
        // Reparents the text under a new object shifted right by half the growth, 1 unit for 3 to
        // 5, then starts scrolling.
        GameObject go = new GameObject();
        Transform t = go.transform;
        mft.Text.transform.parent = t;
        t.localPosition = new Vector3((end-start) * 0.5f, 0, 0);
        
        mft.BeginScrollingWithSetup();
    }
    
    private void DoHintUrl() {
        HintUrl url = HintUrl.CreateInstance("www.elyrics.net/read/b/beyonce-lyrics/halo-lyrics.htm", 0);
        url.transitState = TransitionState.TRANSIT_IN;
    }
    
    /// <summary>
    /// Every two seconds switches mode, transits the URL out, waits two more seconds and transits
    /// it back in. Only HORIZONTAL becomes VERTICAL; any other mode becomes PLANAR, so from
    /// horizontal the sequence is vertical, then planar, then planar from then on.
    /// </summary>
    private IEnumerator TransitLoop(HintUrl hu) {
        while (true) {
            yield return new WaitForSeconds(2.0f);
            if (hu.MoveMode == SinkAnimation.MovementMode.HORIZONTAL)
                hu.MoveMode = SinkAnimation.MovementMode.VERTICAL;
            else
                hu.MoveMode = SinkAnimation.MovementMode.PLANAR;
            hu.transitState = TransitionState.TRANSIT_OUT;
            yield return new WaitForSeconds(2.0f);
            hu.transitState = TransitionState.TRANSIT_IN;
        }
    }
    
    /// <summary>
    /// Flips the URL's Show flag once a second, forever.
    /// </summary>
    private IEnumerator ShowHideLoop(HintUrl hu) {
        while (true) {
            yield return new WaitForSeconds(1.0f);
            hu.Show = !hu.Show;
        }
    }
    
    private void Update() {
    }
}
