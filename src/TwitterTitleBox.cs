/*
 * Lays out a post header: an author line above a row holding the handle and then the time.
 * Phrase-word occurrences in the author and handle text become hint text magnets. CreateInstance
 * calls SetupBox, which calls GenerateDisplayableWords and then CompleteSetup. The transitState
 * setter starts a fade countdown, Update turns that countdown into line alpha, and
 * OnTransitionEnded hides the lines after a transit-out.
 */
using System;
using System.Text;
using UnityEngine;

public class TwitterTitleBox : HintPresentationContainer
{
    // in
    /// <summary>
    /// The box bottom.
    /// </summary>
    public float BoxBottom;
    /// <summary>
    /// The box left.
    /// </summary>
    public float BoxLeft;
    /// <summary>
    /// The width of the box.
    /// </summary>
    public float BoxMaxWidth;
    /// <summary>
    /// The line spacing.
    /// </summary>
    public float BoxLineSpacing;
    
    // out

    private float mBoxUsedWidth;
    /// <summary>
    /// BoxTop adds this to BoxBottom, so the box grows upward from its bottom edge.
    /// </summary>
    private float mBoxUsedHeight;

    /// <summary>
    /// The twit.
    /// </summary>
    public Tweet TweetParent;
    /// <summary>
    /// The author words.
    /// </summary>
    public DisplayableWord[] AuthorWords;
    /// <summary>
    /// The username words.
    /// </summary>
    public DisplayableWord[] UsernameWords;
    /// <summary>
    /// The age words.
    /// </summary>
    public DisplayableWord[] TimeWords;
    /// <summary>
    /// The hint words.
    /// </summary>
    public HintWord[] HWords;
    /// <summary>
    /// The lines.
    /// </summary>
    public HintTextUnit[] Lines;
    /// <summary>
    /// The author line.
    /// </summary>
    public HintTextUnit AuthorLine;
    /// <summary>
    /// The username line.
    /// </summary>
    public HintTextUnit UsernameLine;
    /// <summary>
    /// The time line.
    /// </summary>
    public HintTextUnit TimeLine;

    /// <summary>
    /// Remaining countdown, made of the delay plus the fade. Update only acts while it is above
    /// zero.
    /// </summary>
    protected float mTextTransitionElapsed;

    public float UsedWidth
    {
        get
        {
            return mBoxUsedWidth;
        }
    }
    public float UsedHeight
    {
        get
        {
            return mBoxUsedHeight;
        }
    }
    public float BoxTop
    {
        get
        {
            return BoxBottom + mBoxUsedHeight;
        }
    }
    public float BoxRight
    {
        get
        {
            return BoxLeft + BoxMaxWidth;
        }
    }
    public float BoxUsedRight
    {
        get
        {
            return BoxLeft + mBoxUsedWidth;
        }
    }
   
    /// <summary>
    /// Gets the magnet.
    /// </summary>
    /// <returns>The magnet.</returns>
    /// <param name="ndx">Ndx.</param>
    public HintTextMagnet GetMagnet(int ndx)
    {
        return mElements[ndx] as HintTextMagnet;
    }
    /// <summary>
    /// The fades are fractions of the fridge sink's transit-in and transit-out times.
    /// </summary>
    public float FadeInTime { get { return MagnetMaker.FridgeHint.TextFadeInTimeInterp * FridgeFreezerInput.FridgeSink.TransitInTime; } }
    public float FadeOutTime { get { return MagnetMaker.FridgeHint.TextFadeOutTimeInterp * FridgeFreezerInput.FridgeSink.TransitOutTime; } }
    
    /// <summary>
    /// Fade-in example: with a delay of 0.2 and a fade of 0.5, the count starts at 0.7. Alpha stays
    /// 0 until the count drops below 0.5. At 0.25 the linear value is 0.5, giving an alpha of 0.25.
    /// The frame that reaches 0 still runs and sets alpha to 1. Fade-out holds alpha at 1 during
    /// the delay, then falls linearly to 0.
    /// </summary>
    protected void Update()
    {
        if(mTextTransitionElapsed > 0.0f)
        {
            mTextTransitionElapsed = Mathf.Max(mTextTransitionElapsed - Time.deltaTime, 0.0f);
            
            float alpha = 1.0f;

            TransitionState state = transitState;
            if(state == TransitionState.TRANSIT_IN)
            {
                float fadeInTime = FadeInTime;
                if(mTextTransitionElapsed > fadeInTime)
                {
                    alpha = 0.0f;
                }
                else
                {
                    float linAlpha = (1.0f - mTextTransitionElapsed / fadeInTime);
                    // Squaring makes the fade-in start slowly and speed up toward full opacity.
                    alpha = Mathf.Clamp01(linAlpha * linAlpha);
                }
            }
            else if(state == TransitionState.TRANSIT_OUT)
            {
                float fadeOutTime = FadeOutTime;
                if(mTextTransitionElapsed > fadeOutTime)
                {
                    alpha = 1.0f;
                }
                else
                {
                    float linAlpha = (mTextTransitionElapsed / fadeOutTime);
                    alpha = Mathf.Clamp01(linAlpha);
                }
            }

            foreach(HintTextUnit ht in Lines)
            {
                ht.Alpha = alpha;
            }
        }
    }
    /// <summary>
    /// On transition change
    /// </summary>
    public override TransitionState transitState 
    { 
        // Every state change, including transit-out, restarts the countdown and switches the lines
        // on.
        set
        {
            base.transitState = value;
            SetTextTransitionTime(value);
            ActivateLines();
        }
    }
    private void SetTextTransitionTime(TransitionState state)
    {
        if(state == TransitionState.TRANSIT_IN)
        {
            mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeInDelay + FadeInTime;
        }
        else if(state == TransitionState.TRANSIT_OUT)
        {
            mTextTransitionElapsed = MagnetMaker.FridgeHint.TextFadeOutDelay + FadeOutTime;
        }
        else
        {
            // Any other state stops the fade where it is.
            mTextTransitionElapsed = 0.0f;
        }
    }
    private void ActivateLines()
    {
        foreach(HintTextUnit ht in Lines)
        {
            ht.Text.gameObject.SetActive(true);
        }
    }
    private void DeactivateLines()
    {
        foreach(HintTextUnit ht in Lines)
        {
            ht.Text.gameObject.SetActive(false);
        }
        // Clearing the countdown stops Update from changing alpha on lines that are already
        // hidden.
        mTextTransitionElapsed = 0.0f;
    }

    public override void OnTransitionEnded(TransitionState prevState)
    {
        base.OnTransitionEnded(prevState);

        // The lines are hidden only when a transit-out finishes, not when one starts.
        if(prevState == TransitionState.TRANSIT_OUT)
        {
            DeactivateLines();
        }
    }

    /// <summary>
    /// Setups the box.
    /// </summary>
    /// <param name="tweet">Tweet.</param>
    /// <param name="bounds">Bounds.</param>
    /// <param name="font">Font.</param>
    /// <param name="pw">Phrase word.</param>
    /// <param name="scanForHintWords">Scan for hint words.</param>
    protected void SetupBox(Tweet tweet, Rect bounds, FontHeights font, 
        PhraseWord pw, bool scanForHintWords)
    {
        TweetParent = tweet;

        // Bounds are stored before the empty check, so BoxLeft, BoxBottom and BoxRight are valid
        // even for an empty post.
        BoxBottom = bounds.yMin;
        BoxLeft = bounds.xMin;
        BoxMaxWidth = bounds.width;
        
        // A missing or empty post leaves Lines empty, so Update, ActivateLines and DeactivateLines
        // have nothing to loop over.
        if(tweet == null || String.IsNullOrEmpty(tweet.text))
        {
            mBoxUsedWidth = 0.0f;
            mBoxUsedHeight = 0.0f;
            HWords = null;
            Lines = new HintTextUnit[0];
            return;
        }

        GenerateDisplayableWords(pw, scanForHintWords);

        CompleteSetup(font);
    }
    protected void GenerateDisplayableWords(PhraseWord pw, bool scanForHintWords)
    {
        // When scanning, the name and handle are analysed for the phrase word and can yield hint
        // words. Otherwise they become plain words. The time text is always plain and is produced
        // from the current clock.
        if(scanForHintWords)
        {
            int phraseWordCount;
            AuthorWords = AnalyzeHintText.AnalyzeInternetText(TweetParent.from_user_name, pw, out phraseWordCount);
            UsernameWords = AnalyzeHintText.AnalyzeInternetText(TweetParent.from_user, pw, out phraseWordCount);
        }
        else
        {
            // these shouldn't have phrases in them
            AuthorWords = AnalyzeHintText.GeneratePresentationWords(TweetParent.from_user_name);
            UsernameWords = AnalyzeHintText.GeneratePresentationWords(TweetParent.from_user);
        }
        
        TimeWords = AnalyzeHintText.GeneratePresentationWords(TweetParent.TimeString(DateTime.Now));
    }

    protected void CompleteSetup(FontHeights font)
    {
        // A first pass counts phrase words in the author and handle lists to size the arrays, and
        // a second pass fills them in the same order.
        int wordCount = 0;
        foreach(DisplayableWord dw in AuthorWords)
        {
            if(dw.isPhraseWord)
                wordCount += 1;
        }
        foreach(DisplayableWord dw in UsernameWords)
        {
            if(dw.isPhraseWord)
                wordCount += 1;
        }
        
        HWords = new HintWord[wordCount];
        HintPresentationContainer[] parents = new HintPresentationContainer[wordCount];
        
        StringBuilder strB = new StringBuilder();
        
        // collect hint word magnets
        wordCount = 0;
        
        float bodyTextScale = MagnetMaker.FridgeHint.BodyTextScale;
        foreach(DisplayableWord dw in AuthorWords)
        {
            if(dw.isPhraseWord)
            {
                parents[wordCount] = this;
                HWords[wordCount] = dw as HintWord;
                wordCount++;
            }
        }
        foreach(DisplayableWord dw in UsernameWords)
        {
            if(dw.isPhraseWord)
            {
                parents[wordCount] = this;
                HWords[wordCount] = dw as HintWord;
                wordCount++;
            }
        }
        
        // The magnets come back in HWords order: the author's words first, then the handle's. The
        // loops below rely on that order to pair each magnet with its word.
        HintTextMagnet[] mags = HintTextMagnet.CreateInstances(HWords, parents, bodyTextScale, MagnetMaker.SansBlack);
        
        // add magnets to map
        int cur = 0;
        // WordIndex is the position within that word's own line array. An author word and a handle
        // word can therefore share an index.
        for(int ndx = 0; ndx < AuthorWords.Length; ndx++)
        {
            if(AuthorWords[ndx].isPhraseWord)
            {
                HintTextMagnet mag = mags[cur];
                mag.WordIndex = ndx;
                mElements.Add(mag);
                cur++;
            }
        }
        for(int ndx = 0; ndx < UsernameWords.Length; ndx++)
        {
            if(UsernameWords[ndx].isPhraseWord)
            {
                HintTextMagnet mag = mags[cur];
                mag.WordIndex = ndx;
                mElements.Add(mag);
                cur++;
            }
        }
        
        // generate the background lines
        int lineNo = 0;
        float titleTextScale = MagnetMaker.FridgeHint.TitleTextScale;
        float smallTextScale = MagnetMaker.FridgeHint.SmallTextScale;
        // The packer sizes each magnet's gap to that magnet; these strings, sized from the first
        // magnet, are only handed on.
        string authorTitleSpacing = HintTextBox.GenerateSpacingForLength(
            mags.Length > 0 ? mags[0].magnetWidth : 0.0f, font,
            titleTextScale, strB);
        string miscTitleSpacing = HintTextBox.GenerateSpacingForLength(
            mags.Length > 0 ? mags[0].magnetWidth : 0.0f, font,
            smallTextScale, strB);

        mBoxUsedWidth = 0.0f;

        // The array always holds three lines in a fixed order: author, handle, time.
        Lines = new HintTextUnit[3];

        Transform transform = this.transform;

        AuthorLine = new HintTextUnit(MagnetMaker.SerifBoldBlack, titleTextScale, lineNo, font);
        AuthorLine.PackLine(AuthorWords, BoxMaxWidth, transform, lineNo, authorTitleSpacing, strB);
        
        UsernameLine = new HintTextUnit(MagnetMaker.SerifBoldTwitterBlue, smallTextScale, lineNo, font);
        UsernameLine.PackLine(UsernameWords, BoxMaxWidth, transform, lineNo, miscTitleSpacing, strB);
        
        TimeLine = new HintTextUnit(MagnetMaker.SerifBoldBlack, smallTextScale, lineNo, font);
        // The time line only gets the width that the handle line leaves over.
        TimeLine.PackLine(TimeWords, BoxMaxWidth - UsernameLine.Width, transform, lineNo, miscTitleSpacing, strB);
        
        // For example, an author line of 3.0, a handle of 1.5, a time of 1.0 and a space of 0.2
        // give 3.0. With an author line of 2.5, the result is 2.7.
        mBoxUsedWidth = Mathf.Max(AuthorLine.Width, UsernameLine.Width + TimeLine.Width + font.Whitespace(smallTextScale));
        Lines[0] = AuthorLine;
        Lines[1] = UsernameLine;
        Lines[2] = TimeLine;

        
        // place the name/time/username lines at the bottom
        float heightModifier = (1.0f - font.Baseline) * font.FullHeight;
        float boxFromLeft = BoxLeft;
        float boxFromBottom = BoxBottom;

        // The handle and the time share one row at the box bottom, and the time starts one
        // small-text space after the handle ends.
        UsernameLine.PlaceLineFromTop(UsernameWords, smallTextScale, boxFromLeft, 
                                   (boxFromBottom + heightModifier * smallTextScale));
        float titleStartX = boxFromLeft + UsernameLine.Width + font.Whitespace(smallTextScale);
        TimeLine.PlaceLineFromTop(TimeWords, smallTextScale, titleStartX,
                                   (boxFromBottom + heightModifier * smallTextScale));
        
        // place the author title at top
        heightModifier = (1.0f - font.Baseline) * font.FullHeight;
        // The author line is lifted above the bottom row by the small text's x-height plus the
        // title spacing.
        boxFromBottom = BoxBottom + font.XHeight(smallTextScale) + PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterTitleSpacingSh);
        AuthorLine.PlaceLineFromTop(AuthorWords, titleTextScale, boxFromLeft, 
                                   (boxFromBottom + heightModifier * titleTextScale));

        // Lines start invisible, and the fade-in in Update brings them up.
        for(int ndx = 0; ndx < Lines.Length; ndx++)
        {
            Lines[ndx].Alpha = 0.0f;
        }
    }
    /// <summary>
    /// Creates the instance.
    /// </summary>
    /// <returns>The instance.</returns>
    /// <param name="parent">Parent.</param>
    /// <param name="tweet">Tweet.</param>
    /// <param name="boxName">Box name.</param>
    /// <param name="bounds">Bounds.</param>
    /// <param name="font">Font.</param>
    /// <param name="pw">Phrase word.</param>
    /// <param name="scanForHintWords">Scan for hint words.</param>
    public static TwitterTitleBox CreateInstance(HintPresentationContainer parent, 
        Tweet tweet,
        string boxName, Rect bounds, FontHeights font, PhraseWord pw, 
        bool scanForHintWords)
    {
        GameObject ob = new GameObject();
        ob.name = boxName;
        Transform obTrans = ob.transform;
        // The object goes under the shared presentation parent. The logical parent container is
        // assigned only after the layout is done.
        obTrans.parent = FridgeHintInput.PresentationParent;
        
        TwitterTitleBox bp = ob.AddComponent<TwitterTitleBox>();
        bp.SetupBox(tweet, bounds, font, pw, scanForHintWords);
        bp.mParent =  parent;
        
        return bp;
    }
}
