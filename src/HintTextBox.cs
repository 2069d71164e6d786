/*
 * Lays out a wrapped block of hint text in which each phrase word is a tappable magnet, and fades
 * the text lines in and out with the container's transitions. CreateInstance builds the
 * GameObject, and SetupBox stores the bounds and scales. CompleteSetup then makes one magnet per
 * phrase word, packs the words into HintTextUnit lines up to MaxLines, drops the magnets of words
 * that did not fit, and stacks the lines from an anchor Z. Setting transitState starts a countdown
 * that Update turns into line alpha, and the end of an out transition hides the lines. MaxLines
 * must be set before SetupBox runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class HintTextBox : HintPresentationContainer
{
    // position ---------------------
    public float BoxLeft;
    public float BoxMaxWidth;
    public float BoxTop
    {
        get
        {
            // When placing from the top, mBoxAnchorZ is the top edge; otherwise it is the bottom
            // edge, and the other edge is the anchor plus or minus the used height. For example,
            // with anchor 5, height 2 and placement from the bottom, the top is 7 and the bottom
            // is 5.
            return PlaceFromTop ? mBoxAnchorZ : mBoxAnchorZ + mBoxUsedHeight;
        }
    }
    public float UsedWidth { get { return mBoxUsedWidth; } }
    public float UsedHeight { get { return mBoxUsedHeight; } }
    public float BoxBottom
    {
        get
        {
            return PlaceFromTop ? mBoxAnchorZ - mBoxUsedHeight : mBoxAnchorZ;
        }
    }
    public float BoxRight { get { return BoxLeft + BoxMaxWidth; } }
    public float BoxUsedRight { get { return BoxLeft + mBoxUsedWidth; } }
    private float mBoxAnchorZ;
    private float mBoxUsedWidth;
    private float mBoxUsedHeight;
    public int LineCount
    {
        get
        {
            // Sums each unit's LineCount because one unit from PackMultiline can span several
            // lines.
            if (Lines == null) return 0;
            int retVal = 0;
            foreach (HintTextUnit htu in Lines)
                retVal += htu.LineCount;
            return retVal;
        }
    }
    public int MaxLines;
    public bool PlaceFromTop;

    // magnets ---------------------
    public float MagnetTextScale;
    public float BoxTextScale;
    public float BoxLineSpacing;
    public DisplayableWord[] AllWords;
    public HintWord[] HWords;           // HWords[i] is a phrase word instance corresponding to AllWords[j], where
                                        // j is the i-th phrase word index
    public HintTextUnit[] Lines;        // the text

    public HintTextMagnet GetMagnet(int ndx)
    {
        // Returns null for elements that are not magnets, and throws for an index outside
        // mElements.
        return mElements[ndx] as HintTextMagnet;
    }
    public override bool isBusy
    {
        get
        {
            if (mElements == null) return false;
            // The box reports busy while any magnet's sink animation is still running.
            foreach (HintPresentationElement hpe in mElements)
            {
                HintTextMagnet htm = hpe as HintTextMagnet;
                if (htm != null && htm.SinkAnim.IsBusy) return true;
            }
            return false;
        }
    }

    // text animation
    public static float FadeInTime
    {
        // The fade length is a fraction of the sink's transit time, so text timing scales with the
        // magnet movement.
        get { return (MagnetMaker.FridgeHint.TextFadeInTimeInterp * FridgeFreezerInput.FridgeSink.TransitInTime); }
    }
    public static float FadeOutTime
    {
        get { return (MagnetMaker.FridgeHint.TextFadeOutTimeInterp * FridgeFreezerInput.FridgeSink.TransitOutTime); }
    }
    /// <summary>
    /// Counts down rather than up: it holds the remaining delay plus fade time, and 0 means no fade
    /// is running.
    /// </summary>
    protected float mTextTransitionElapsed;
    public void ForceFadeIn()
    {
        // show text lines immediately, without animating it
        if (Lines == null) return;
        foreach (HintTextUnit htu in Lines)
            if (htu != null) htu.Alpha = 1f;
        mTextTransitionElapsed = 0;
    }
    public void ForceFadeOut()
    {
        // hide text lines immediately, without animating it
        if (Lines == null) return;
        foreach (HintTextUnit htu in Lines)
            if (htu != null) htu.Alpha = 0f;
        mTextTransitionElapsed = 0;
    }

    protected void Update()
    {
        if (Lines == null) return;
        if (mTextTransitionElapsed > 0)
        {
            // Clamping to 0 means the last frame computes the end alpha exactly: 1 after fading in
            // and 0 after fading out.
            mTextTransitionElapsed = Mathf.Max(mTextTransitionElapsed - Time.deltaTime, 0);

            float tDelta = 0f;
            switch (transitState)
            {
                case TransitionState.TRANSIT_IN:
                    float tInTime = FadeInTime;
                    // While the remaining time still exceeds the fade length, the delay is running
                    // and the text stays hidden. After that, alpha rises quadratically; for
                    // example, with FadeInTime 1 and 0.5 remaining, t is 0.5 and alpha is 0.25.
                    if (mTextTransitionElapsed > tInTime) tDelta = 0f;
                    else
                    {
                        float t = 1 - (mTextTransitionElapsed / tInTime);
                        tDelta = Mathf.Clamp01(t * t);
                    }
                    break;

                case TransitionState.TRANSIT_OUT:
                    float tOutTime = FadeOutTime;
                    // During the delay the text stays fully visible, and then alpha falls linearly
                    // to 0 as the countdown reaches 0.
                    if (mTextTransitionElapsed > tOutTime) tDelta = 1f;
                    else
                    {
                        float t = mTextTransitionElapsed / tOutTime;
                        tDelta = Mathf.Clamp01(t);
                    }
                    break;
            }
            foreach (HintTextUnit htu in Lines)
            {
                // Lines with AllowFade false keep whatever alpha they already have.
                if (htu != null && htu.AllowFade)
                    htu.Alpha = tDelta;
            }
        }
    }
    public override TransitionState transitState
    {
        set
        {
            // Every state change reactivates all lines, so the text objects are live while they
            // fade. Lines are hidden again only by OnTransitionEnded or AddLine.
            base.transitState = value;
            SetTextTransitionTime(value);
            ActivateLines();
        }
    }

    private void SetTextTransitionTime(TransitionState state)
    {
        if (state == TransitionState.TRANSIT_IN)
        {
            mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeInDelay + FadeInTime;
        }
        else if (state == TransitionState.TRANSIT_OUT)
        {
            mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeOutDelay + FadeOutTime;
        }
        else
        {
            mTextTransitionElapsed = 0;
        }
    }
    /// <summary>
    /// Grows the array by copying it, one allocation per call. Passing deactivate hides every line,
    /// not just the new one, and also stops any running fade.
    /// </summary>
    public void AddLine(HintTextUnit line, bool deactivate)
    {
        if (Lines == null)
        {
            Lines = new HintTextUnit[] { line };
        }
        else
        {
            HintTextUnit[] linesNew = new HintTextUnit[Lines.Length + 1];
            for (int i = 0; i < Lines.Length; i++) linesNew[i] = Lines[i];
            linesNew[Lines.Length] = line;
            Lines = linesNew;
        }
        if (deactivate) DeactivateLines();
    }
    private void ActivateLines()
    {
        if (Lines == null) return;
        foreach (HintTextUnit htu in Lines)
        {
            if (htu != null)
                htu.Text.gameObject.SetActive(true);
        }
    }
    private void DeactivateLines()
    {
        if (Lines == null) return;
        foreach (HintTextUnit htu in Lines)
        {
            if (htu != null)
            {
                htu.Text.gameObject.SetActive(false);
            }
        }
        mTextTransitionElapsed = 0;
    }
    public override void OnTransitionEnded(TransitionState prevState)
    {
        base.OnTransitionEnded(prevState);
        // Lines are hidden only after an out transition has finished, so the fade-out can play to
        // its end first.
        if (prevState == TransitionState.TRANSIT_OUT) DeactivateLines();
    }

    public void ForceLinesBelow(float worldZ)
    {
        // Moves the box down only when its top lies above worldZ; for example, with top 3 and
        // worldZ 2 the shift is -1.
        float dif = BoxTop - worldZ;
        if (dif > 0) ApplyZDifference(-dif);
    }
    public void ForceLinesAbove(float worldZ)
    {
        // Moves the box up only when its bottom lies below worldZ, mirroring ForceLinesBelow.
        float dif = worldZ - BoxBottom;
        if (dif > 0) ApplyZDifference(dif);
    }

    protected void ApplyZDifference(float difference)
    {
        // Shifts each line's UnitTop and transform, plus each magnet's transform and interfacePos,
        // by the same amount. It then moves the anchor so BoxTop and BoxBottom follow. Magnets
        // move only when both Lines and HWords are set.
        if (difference == 0) return;
        if (Lines != null)
        {
            foreach (HintTextUnit htu in Lines)
            {
                htu.UnitTop += difference;
                Vector3 p = htu.Tx.localPosition;
                p.z += difference;
                htu.Tx.localPosition = p;
            }
            if (HWords != null)
            {
                for (int i = 0; i < mElements.Count; i++)
                {
                    HintTextMagnet m = GetMagnet(i);
                    if (m != null)
                    {
                        Transform t = m.magnetTx;
                        Vector3 p = t.localPosition;
                        p.z += difference;
                        t.localPosition = p;
                        p = m.interfacePos;
                        p.z += difference;
                        m.interfacePos = p;
                    }
                }
            }
        }
        mBoxAnchorZ += difference;
    }

    protected void SetupBox(DisplayableWord[] words, Rect bounds, Transform textPrefab, FontHeights font, float textSize, float magnetTextSize, float lineSpacing, bool fromTop)
    {
        // When placing from the bottom, the anchor is raised by the font's space below the
        // baseline at this text size, so the lowest baseline sits that far above bounds.yMin.
        mBoxAnchorZ = fromTop ? bounds.yMax : bounds.yMin;
        if (!fromTop)
        {
            float span = font.SpaceBelowBaseline(textSize);
            mBoxAnchorZ += span;
        }
        BoxLeft = bounds.xMin;
        BoxMaxWidth = bounds.width;
        MagnetTextScale = magnetTextSize;
        BoxTextScale = textSize;
        BoxLineSpacing = lineSpacing;
        PlaceFromTop = fromTop;

        AllWords = words;
        // An empty or null word list leaves the box with no lines and zero size, and no magnets
        // are created.
        if (AllWords == null || AllWords.Length == 0)
        {
            mBoxUsedWidth = 0;
            mBoxUsedHeight = 0;
            HWords = null;
            Lines = null;
        }
        else CompleteSetup(textPrefab, font);
    }
    protected void CompleteSetup(Transform textPrefab, FontHeights font)
    {
        // Makes two passes over AllWords: the first counts phrase words to size the arrays, and
        // the second fills them in order. Every magnet's parent is this box.
        List<HintTextUnit> lines = new List<HintTextUnit>();
        int phraseWordCount = 0;
        // get count for hint words
        foreach (DisplayableWord dw in AllWords)
            if (dw.isPhraseWord) phraseWordCount++;
        HWords = new HintWord[phraseWordCount];
        // create parent containers
        HintPresentationContainer[] parents = new HintPresentationContainer[phraseWordCount];
        // generate spacing
        StringBuilder sb = new StringBuilder();
        // pull out into distinct arrays
        phraseWordCount = 0;
        foreach (DisplayableWord word in AllWords)
        {
            if (!word.isPhraseWord) continue;
            parents[phraseWordCount] = this;
            HWords[phraseWordCount] = word as HintWord;
            phraseWordCount++;
        }
        // create magnets
        HintTextMagnet[] magnets = HintTextMagnet.CreateInstances(HWords, parents, MagnetTextScale, MagnetMaker.SansBlack);
        // integrate magnets into display array
        int ndx = 0;
        // Magnets come back in HWords order, so the ndx-th magnet belongs to the i-th word of
        // AllWords, which is recorded as WordIndex.
        for (int i = 0; i < AllWords.Length; i++)
        {
            if (AllWords[i].isPhraseWord)
            {
                HintTextMagnet htm = magnets[ndx];
                htm.WordIndex = i;
                mElements.Add(htm);
                ndx++;
            }
        }

        int wordIndex = 0;
        // The packer sizes each phrase word's gap to its own magnet; this string, sized from the
        // first magnet, is only handed on.
        string spacing = GenerateSpacingForLength((magnets.Length > 0) ? magnets[0].magnetWidth : 0, font, BoxTextScale, sb);
        int lineCount = 0;
        mBoxUsedWidth = 0;
        int hintWordCount = 0;
        // Each unit consumes words from wordIndex and returns the next unconsumed index. The loop
        // stops once all words are placed or MaxLines lines exist. The used width is the widest
        // unit.
        while (wordIndex < AllWords.Length && lineCount < MaxLines)
        {
            HintTextUnit htu = new HintTextUnit(textPrefab, BoxTextScale, lineCount, font);
            wordIndex = htu.PackMultiline(AllWords, BoxMaxWidth, base.transform, wordIndex, spacing, sb, MaxLines);
            float width = htu.Width;
            mBoxUsedWidth = Mathf.Max(mBoxUsedWidth, width);
            lines.Add(htu);
            hintWordCount += htu.HintWordCount;
            lineCount += htu.LineCount;
        }
        // Magnets past hintWordCount belong to words that did not fit, and they are removed from
        // the end backwards. Index i in mElements matches magnet i only when mElements held
        // nothing before setup. For example, with 5 phrase words of which 3 fit, indices 4 and 3
        // are removed and HWords is cut to 3.
        if (hintWordCount != HWords.Length)
        {
            for (int i = HWords.Length - 1; i >= hintWordCount; i--)
            {
                mElements.RemoveAt(i);
                Object.Destroy(magnets[i].gameObject);
            }
        }
        if (hintWordCount < HWords.Length)
        {
            int finalHWordCount = hintWordCount;
            HintWord[] finals = new HintWord[finalHWordCount];
            for (int i = 0; i < finalHWordCount; i++) finals[i] = HWords[i];
            HWords = finals;
        }
        // The first line sits at the anchor, and each later baseline steps by its height plus
        // spacing: down when placing from the top, up otherwise. The trailing spacing is then
        // removed, so two lines of height 1 with spacing 0.2 give a height of 2.2. Lines start at
        // alpha 0 until a transition fades them in.
        float baselineZ = mBoxAnchorZ;
        float placeDiffSign = PlaceFromTop ? -1 : 1;
        mBoxUsedHeight = 0;
        foreach (HintTextUnit htu in lines)
        {
            if (htu == null) continue;
            if (PlaceFromTop)
                htu.PlaceLineFromTop(AllWords, BoxTextScale, BoxLeft, baselineZ);
            else
                htu.PlaceLineFromBottom(AllWords, BoxTextScale, BoxLeft, baselineZ);
            htu.Alpha = 0;
            mBoxUsedHeight += htu.Height + BoxLineSpacing;
            baselineZ += (htu.Height + BoxLineSpacing) * placeDiffSign;
        }
        if (lines.Count > 0)
            mBoxUsedHeight -= BoxLineSpacing;
        else mBoxUsedHeight = 0;
        Lines = lines.ToArray();
    }

    public static string GenerateSpacingForLength(float magnetLength, FontHeights fh, float scale, StringBuilder sb)
    {
        // Uses ceil(magnetLength / whitespace width) spaces; for example, 2.5 / 0.6 gives 4.17, so
        // 5 spaces. The shared builder is cleared before use, and a zero length returns an empty
        // string.
        if (magnetLength == 0) return string.Empty;
        float NSWidth = fh.Whitespace(scale);
        int count = Mathf.CeilToInt(magnetLength / NSWidth);
        sb.Length = 0;
        for (int i = 0; i < count; i++)
            sb.Append(" ");
        return sb.ToString();
    }

    public static HintTextBox CreateInstance(HintPresentationContainer parent, DisplayableWord[] words, string boxName, Rect bounds, Transform textPrefab, FontHeights font, float textSize, float magnetTextSize, float lineSpacing, int maxLines, bool placeFromTop = true)
    {
        GameObject go = new GameObject();
        go.name = boxName;
        Transform tx = go.transform;
        tx.parent = FridgeHintInput.PresentationParent;
        HintTextBox htb = go.AddComponent<HintTextBox>(); // add text container behavior to game object
        // MaxLines is assigned before SetupBox because packing reads it. The parent container is
        // linked only after setup.
        htb.MaxLines = maxLines;
        htb.SetupBox(words, bounds, textPrefab, font, textSize, magnetTextSize, lineSpacing, placeFromTop);
        htb.mParent = parent;

        return htb;
    } 
}
