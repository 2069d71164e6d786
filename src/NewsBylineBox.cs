/*
 * Lays out a one-row news byline, source text followed by a relative timestamp, starting at the
 * top-left of a given rectangle, and fades it with the owning container's transitions. Building
 * runs CreateInstance, then SetupBox, GenerateDisplayableWords and CompleteSetup, which leaves
 * both lines at alpha 0. Setting transitState loads a countdown of delay plus fade time and
 * activates the lines. Update counts that down and writes one alpha to every line. When a
 * transit-out ends, the lines are hidden and the countdown cleared.
 */
using UnityEngine;
using System.Text;

public class NewsBylineBox : HintPresentationContainer
{
    public float BoxTop;
    public float BoxLeft;
    public float BoxMaxWidth;
    public float BoxLineSpacing;
    /// <summary>
    /// Space the packed byline takes; both stay 0 when there is nothing to show.
    /// </summary>
    float mBoxUsedWidth;
    float mBoxUsedHeight;
    public HintCache.NsResult NewsParent;
    public DisplayableWord[] SourceWords;
    public DisplayableWord[] TimeWords;
    public HintTextUnit[] Lines;
    public HintTextUnit SourceLine;
    public HintTextUnit TimeLine;
    protected float mTextTransitionElapsed;

    public float UsedWidth { get { return mBoxUsedWidth; } }
    public float UsedHeight { get { return mBoxUsedHeight; } }
    /// <summary>
    /// y grows upward, so the bottom is the top minus the used height.
    /// </summary>
    public float BoxBottom { get { return BoxTop - mBoxUsedHeight; } }
    public float BoxRight { get { return BoxLeft + BoxMaxWidth; } }
    public float BoxUsedRight { get { return BoxLeft + mBoxUsedWidth; } }

    public HintTextMagnet GetMagnet(int ndx) { return null; }
    /// <summary>
    /// Fade times are fractions of the fridge sink's transit times, so text fades track the
    /// container's motion.
    /// </summary>
    public float FadeInTime { get { return MagnetMaker.FridgeHint.TextFadeInTimeInterp * FridgeFreezerInput.FridgeSink.TransitInTime; } }
    public float FadeOutTime { get { return MagnetMaker.FridgeHint.TextFadeOutTimeInterp * FridgeFreezerInput.FridgeSink.TransitOutTime; } }

    protected void Update()
    {
        // A zero countdown means no fade is running, and lines keep their last alpha.
        if (mTextTransitionElapsed > 0)
        {
            // Clamped at 0 so the last frame computes the end alpha: 1 for transit-in, 0 for
            // transit-out.
            mTextTransitionElapsed = Mathf.Max(mTextTransitionElapsed - Time.deltaTime, 0f);
            float alpha = 1;
            switch (transitState)
            {
                case TransitionState.TRANSIT_IN:
                    {
                        float ti = FadeInTime;
                        // While the countdown is still inside the start delay, text stays
                        // invisible; afterwards alpha eases in quadratically, e.g. FadeInTime 0.5
                        // and 0.25 remaining gives rt 0.5 and alpha 0.25.
                        if (mTextTransitionElapsed > ti)
                        {
                            alpha = 0;
                        }
                        else
                        {
                            float rt = 1.0f - (mTextTransitionElapsed / ti);
                            alpha = Mathf.Clamp01(rt * rt);
                        }
                    }
                    break;
                case TransitionState.TRANSIT_OUT:
                    {
                        float to = FadeOutTime;
                        // Text stays fully visible through the out delay, then fades linearly to 0
                        // as the countdown ends.
                        if (mTextTransitionElapsed > to) 
                        {
                            alpha = 1;
                        }
                        else
                        {
                            float rt = (mTextTransitionElapsed / to);
                            alpha = Mathf.Clamp01(rt);
                        }
                    }
                    break;
            }
            foreach (HintTextUnit hu in Lines)
                hu.Alpha = alpha;
        }
    }

    public override TransitionState transitState
    {
        set
        {
            base.transitState = value;
            // The timer is reset before lines are activated, so the first Update after a state
            // change uses the new countdown.
            SetTextTransitionTime(value);
            ActivateLines();
        }
    }

    void SetTextTransitionTime(TransitionState state)
    {
        // States other than the two transits clear the countdown, which stops Update from touching
        // alpha.
        if (state == TransitionState.TRANSIT_IN)
            mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeInDelay + FadeInTime;
        else if (state == TransitionState.TRANSIT_OUT)
            mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeOutDelay + FadeOutTime;
        else
            mTextTransitionElapsed = 0;
    }

    private void ActivateLines()
    {
        foreach (HintTextUnit hu in Lines)
            hu.Text.gameObject.SetActive(true);
    }

    private void DeactivateLines()
    {
        foreach (HintTextUnit hu in Lines)
            hu.Text.gameObject.SetActive(false);
        // Clearing the countdown keeps a fade still in progress from changing hidden lines.
        mTextTransitionElapsed = 0;
    }

    public override void OnTransitionEnded(TransitionState prevState)
    {
        base.OnTransitionEnded(prevState);
        // Only the end of a transit-out hides the lines; other transitions leave them active.
        if (prevState == TransitionState.TRANSIT_OUT)
            DeactivateLines();
    }

    protected void SetupBox(HintCache.NsResult news, Rect bounds, FontHeights font, PhraseWord pw)
    {
        // NewsParent must be set before GenerateDisplayableWords, which reads Source and Dateline
        // from it.
        NewsParent = news;
        BoxTop = bounds.yMax;
        BoxLeft = bounds.xMin;
        BoxMaxWidth = bounds.width;

        // With no title and no body the box takes no space and Lines is left empty, so Update and
        // activation have nothing to loop over.
        if (news == null || (string.IsNullOrEmpty(news.Title) && string.IsNullOrEmpty(news.Body)))
        {
            mBoxUsedWidth = 0;
            mBoxUsedHeight = 0;
            Lines = new HintTextUnit[0];
            return;
        }

        GenerateDisplayableWords(pw);

        CompleteSetup(font);
    }

    protected void GenerateDisplayableWords(PhraseWord pw)
    {
        SourceWords = AnalyzeHintText.GeneratePresentationWords(NewsParent.Source);
        TimeWords = AnalyzeHintText.GeneratePresentationWords(TimeString(NewsParent.Dateline));
    }

    protected string TimeString(System.DateTime created_at)
    {
        // Age is measured from the local clock; each unit is used only while the next larger one
        // is under 1, so 30 seconds gives "about 30s ago" and 100 minutes gives "about 2h ago".
        System.TimeSpan deltat = System.DateTime.Now - created_at;
        if (deltat.TotalDays < 1)
        {
            if (deltat.TotalHours < 1)
            {
                if (deltat.TotalMinutes < 1)
                    return string.Format("about {0}s ago", Mathf.RoundToInt((float)deltat.TotalSeconds));
                return string.Format("about {0}m ago", Mathf.RoundToInt((float)deltat.TotalMinutes));
            }
            return string.Format("about {0}h ago", Mathf.RoundToInt((float)deltat.TotalHours));
        }
        // Ages from one day up to two days read "Yesterday" with month and day; anything older
        // gives month, day and year.
        if (deltat.TotalDays < 2)
            return string.Format("Yesterday, {0}", created_at.ToString("MMM d"), created_at.Year, created_at.ToString("t"));

        return string.Format("{0}, {1}", created_at.ToString("MMM d"), created_at.Year);
    }
       
    protected void CompleteSetup(FontHeights font)
    {
        int wordCount = 0;
        foreach (DisplayableWord dw in SourceWords)
            if (dw.isPhraseWord) wordCount++;

        foreach (DisplayableWord dw in TimeWords)
            if (dw.isPhraseWord) wordCount++;

        StringBuilder sb = new StringBuilder();
        int skipWords = 0;
        float scale = MagnetMaker.FridgeHint.SmallTextScale;
        string spacing = HintTextBox.GenerateSpacingForLength(0, font, scale, sb);

        mBoxUsedWidth = 0;
        Lines = new HintTextUnit[2];
        Transform magParent = transform;

        SourceLine = new HintTextUnit(MagnetMaker.SerifBoldTwitterBlue, scale, 0, font);
        SourceLine.PackLine(SourceWords, BoxMaxWidth, magParent, 0, spacing, sb, false);

        TimeLine = new HintTextUnit(MagnetMaker.SerifBoldBlack, scale, 0, font);
        // The time text is packed into what the source leaves; with BoxMaxWidth 10 and a source 3
        // wide it gets 7.
        TimeLine.PackLine(TimeWords, BoxMaxWidth - SourceLine.Width, magParent, skipWords, spacing, sb, false);

        // Used width counts one space between the two parts; a 3-wide source, 0.2 space and 2-wide
        // time give 5.2.
        mBoxUsedWidth = SourceLine.Width + TimeLine.Width + font.Whitespace(scale);
        Lines[0] = SourceLine;
        Lines[1] = TimeLine;

        SourceLine.PlaceLineFromTop(SourceWords, scale, BoxLeft, BoxTop);
        float x = BoxLeft + SourceLine.Width + font.Whitespace(scale);
        // The time starts after the source plus that same space, on the same top line.
        TimeLine.PlaceLineFromTop(TimeWords, scale, x, BoxTop);

        // The byline is one row, so its height is a single x-height at the small text scale.
        mBoxUsedHeight = font.XHeight(scale);

        // Lines start invisible and appear only through a transit-in fade.
        for (int i = 0; i < Lines.Length; i++)
            Lines[i].Alpha = 0;
    }

    public static NewsBylineBox CreateInstance(HintPresentationContainer parent, HintCache.NsResult news, string boxName, Rect bounds, FontHeights font, PhraseWord pw)
    {
        GameObject go = new GameObject();
        go.name = boxName;
        go.transform.parent = FridgeHintInput.PresentationParent;
        NewsBylineBox nb = go.AddComponent<NewsBylineBox>();
        // The box is laid out before mParent is assigned.
        nb.SetupBox(news, bounds, font, pw);
        nb.mParent = parent;
        return nb;
    }
}
