/*
 * Builds the Twitter search hint. It picks a cached post, analyses its text against the owner
 * word, and stacks a title box holding author, handle and time above a body text box.
 * SelectTweetIndex chooses which post to show. CreateInstance marks that post as used, so later
 * selections on the same array pass over it. Both boxes become elements of the presentation, and a
 * prompt is added.
 */
using System;
using UnityEngine;

public class TwitterHintPresentation : RootHintPresentation
{   
    protected TwitterTitleBox TitleBox;
    protected HintTextBox BodyBox;

    public override HintType HType
    {
        get
        {
            return HintType.WORD_TWITTER_SEARCH;
        }
    }
    public override bool isGameplayPresentation
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// Gets the title box.
    /// </summary>
    public TwitterTitleBox GetTitleBox() { return TitleBox; }
    /// <summary>
    /// Gets the body box.
    /// </summary>
    public HintTextBox GetBodyBox() { return BodyBox; }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Returns the first unused post that has at least two common words longer than one character,
    /// contains the phrase word and has no bad word. Failing that, it returns the first unused post
    /// that only meets the common-word and bad-word tests. Failing that, it returns 0. For example,
    /// with posts [used, common words only, common words plus the word], it returns 2. Without the
    /// third post it returns 1.
    /// </summary>
    public static int SelectTweetIndex(Tweet[] tweets, string wordText)
    {
        int count = tweets.Length;
        const int minCommonWords = 2;
        // bad twits don't really help anyone, do they?
        int firstGoodWordMatchIndex = -1;
        for(int ndx = 0; ndx < count; ndx++)
        {
            if(tweets[ndx].Used)
            {
                continue;
            }

            string[] words = StringUtils.StandardSplit(tweets[ndx].text);
            
            // count common words, look for the phrase word and reject bad words
            int commonWords = 0;
            int badWords = 0;
            bool hasPhraseWord = false;
            foreach(string msg in words)
            {
                string word = StringUtils.FastStripLower(msg);

                // Counting stops at the threshold, because only reaching two matters.
                if(commonWords < minCommonWords && word.Length > 1 && PhraseLoader.instance.CommonWords.IsCommonLower(word))
                {
                    commonWords++;
                }

                if(!hasPhraseWord && wordText.Equals(word))
                {
                    hasPhraseWord = true;
                }

                if(PhraseLoader.instance.BadWords.IsBadLower(word))
                {
                    Debug.LogWarning(String.Format("Found bad word \"{0}\", skipping tweet...", word));
                    badWords++;
                    // One bad word rejects the whole post, so the rest of its words are not
                    // scanned.
                    break;
                }
            }

            // good results
            if(badWords <= 0)
            {
                if(commonWords >= minCommonWords)
                {
                    if(hasPhraseWord)
                    {
                        return ndx;
                    }
                    if(firstGoodWordMatchIndex < 0)
                    {
                        firstGoodWordMatchIndex = ndx;
                    }
                }
            }
        }

        // Without a candidate this gives 0, even if post 0 was used or rejected, or the array is
        // empty.
        return Mathf.Max(firstGoodWordMatchIndex, 0);
    }
    /// <summary>
    /// Creates an instance.
    /// </summary>
    public static TwitterHintPresentation CreateInstance(HintCache.TwtResult result)
    {   
        ProfileStruct profile = new ProfileStruct();
        
        GameObject presentationObject = new GameObject();
        presentationObject.name = HintType.WORD_TWITTER_SEARCH.ToString();
        TwitterHintPresentation tip = presentationObject.AddComponent<TwitterHintPresentation>();
        presentationObject.transform.parent = FridgeHintInput.PresentationParent;

        // layout presentation
        Rect hintIcon = FridgeHintInput.HintIconRect;
        Rect lowerHintRect = FridgeHintInput.HintLowerRect;

        result.Presentation = tip;

        int tweetIndex = 0;
        // The owner is the parent cache's word when there is a cache, and otherwise the selected
        // word. With no owner, index 0 is used.
        PhraseWord ownerWord = result.ParentCache == null ? PhraseWord.SelectedWord : result.ParentCache.OwnerWord;
        if(ownerWord != null)
        {
            tweetIndex = SelectTweetIndex(result.Tweets, ownerWord.Text.ToLower());
        }
        
        Tweet twit;
        // An empty result is shown as a placeholder post instead of being indexed.
        if(result.Tweets.Length > 0) 
        {
            twit = result.Tweets[tweetIndex];
        }
        else
        {
            twit = new Tweet();

            twit.created_at = DateTime.Now;
            twit.from_user_name = "Unknown";
            twit.from_user = "@Unknown";
            twit.text = "No results found";
        }
        // Marking the post used makes the next SelectTweetIndex call on this array pass over it.
        twit.Used = true;

        int phraseWordCount;
        DisplayableWord[] bodyWords = AnalyzeHintText.AnalyzeInternetText(twit.text, ownerWord, out phraseWordCount);

        // The name and handle are scanned for the phrase word only when the body text found no
        // occurrence of it.
        tip.TitleBox = TwitterTitleBox.CreateInstance(tip, twit, "TitleBox", hintIcon,
                                                      PlayAreaConstants.GetFontHeights("SerifBold"),
                                                      ownerWord,
                                                      phraseWordCount <= 0);
        tip.OwnerWord = ownerWord;

        float titleBoxBottom = tip.TitleBox.BoxBottom;
        
        // The body top is the lower of two lines: the title bottom minus the spacing, and the icon
        // bottom minus the spacing. For example, title bottom 3.0, icon bottom 2.6 and spacing 0.1
        // give 2.5.
        float iconBottom = FridgeHintInput.instance.HintIcon.IconBottom - PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh);
        // - gap between the lowest icon top, and highest title bot, and title bottom
        float lowerHintTop = titleBoxBottom - PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.InterRegionSpacingSh);
        // hint box top = minimum of title bottom and lowest icon top
        lowerHintTop = Mathf.Min(lowerHintTop, iconBottom);
        
        // get body box
        lowerHintRect = new Rect(lowerHintRect.xMin,
                                 lowerHintRect.yMin,
                                 lowerHintRect.width,
                                 lowerHintTop - lowerHintRect.yMin);

        float lineSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.BodyTextSpacingSh);
        tip.BodyBox = HintTextBox.CreateInstance(tip, bodyWords, "BodyBox", lowerHintRect, MagnetMaker.SerifBlack,
                                                 PlayAreaConstants.GetFontHeights("SerifSpaced"),
                                                 MagnetMaker.FridgeHint.BodyTextScale,
                                                 MagnetMaker.FridgeHint.BodyTextScale,
                                                 lineSpacing, FridgeHintInput.MaxHintBodyLines);
        
        // The title box is added before the body box in the element list.
        tip.mElements.Add(tip.TitleBox);
        tip.mElements.Add(tip.BodyBox);

        tip.AttemptPromptAdd(true);

        profile.Report();

        return tip;
    }
}
