/*
 * Builds the news hint shown for a word: a title box, a one-row byline box and a body box, stacked
 * downward so each box's bottom sets where the next begins. Title and body text are analysed
 * against the owner word, and the resulting words and this presentation are written back onto the
 * news result. The URL text shown to the player depends on whether the owner word is solved. The
 * three boxes are added to mElements in top-to-bottom order.
 */
using UnityEngine;

public class NewsHintPresentation : UrlDisplayPresentation
{
    protected HintTextBox TitleBox;
    protected HintTextBox BodyBox;
    protected NewsBylineBox BylineBox;
    protected string mUrlDescrip;

    public override HintType HType
    {
        get { return HintType.WORD_NEWS_HINT; }
    }

    public override bool isGameplayPresentation
    {
        get { return true; }
    }

    public override string UrlDesccription
    {
        get
        {
            // With no owner word, or once it is solved, the full URL shows; before that a supplied
            // hidden URL is preferred, else the stripped form.
            if (OwnerWord == null || OwnerWord.IsSolved)
                return mUrlDescrip;

            if (!string.IsNullOrEmpty(mHiddenUrl))
                return mHiddenUrl;

            return UrlDisplayPresentation.StripUrl(mUrlDescrip);
        }
    }

    public override string DisplayUrl
    {
        get
        {
            return mUrlDescrip;
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    public static NewsHintPresentation CreateInstance(HintCache.NsResult result, PhraseWord ownerWord, string hiddenUrl)
    {
        GameObject go = new GameObject();
        go.name = HintType.WORD_NEWS_HINT.ToString();
        NewsHintPresentation sm = go.AddComponent<NewsHintPresentation>();
        go.transform.parent = FridgeHintInput.PresentationParent;
        sm.mUrlDescrip = result.DisplayUrl;

        // Setup sub-boxes
        Rect iconRect = FridgeHintInput.HintIconRect;
        Rect textRect = FridgeHintInput.HintLowerRect;
        int len;
        // title
        DisplayableWord[] titleWords = AnalyzeHintText.AnalyzeInternetText(result.Title, ownerWord, out len);
        // len is overwritten by each call and not read afterwards.
        DisplayableWord[] bodyWords = AnalyzeHintText.AnalyzeInternetText(result.Body, ownerWord, out len);
        result.TitleWords = titleWords;
        result.BodyWords = bodyWords;
        result.Presentation = sm;
        sm.mHiddenUrl = hiddenUrl;

        // Lowering yMin extends the title's area 0.75 screen-height units downward.
        iconRect.yMin -= PlayAreaConstants.ShToWorld(0.75f);
        float lineSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TitleTextSpacingSh);

        sm.TitleBox = HintTextBox.CreateInstance(sm, titleWords, "TitleBox", iconRect, MagnetMaker.SerifBoldBlack,
                        PlayAreaConstants.GetFontHeights("SerifBold"), 
                        MagnetMaker.FridgeHint.TitleTextScale, MagnetMaker.FridgeHint.TitleTextScale,
                        lineSpacing, MagnetMaker.FridgeHint.MaxTitleLines);

        sm.OwnerWord = ownerWord;

        // Byline.  Must be packed on one row.


        float linesBelow = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterTitleSpacingSh);

        float y = sm.TitleBox.BoxBottom;
        // The byline top sits one gap below the title and, through Min, also one gap below the
        // hint icon; title bottom 3, gap 0.5 and icon bottom 2 give 1.5.
        float y2 = y - linesBelow;
        float bottom = FridgeHintInput.instance.HintIcon.IconBottom - linesBelow;
        y2 = Mathf.Min(y2, bottom);
        // The height is chosen so the rectangle's yMax equals y2, making it the byline's top.
        textRect = new Rect(textRect.xMin, textRect.yMin, textRect.width, y2 - textRect.yMin);

        sm.BylineBox = NewsBylineBox.CreateInstance(sm, result, "BylineBox", textRect, PlayAreaConstants.GetFontHeights("SerifBold"), ownerWord);

        // The body starts 1.5 gaps under the byline; an empty byline has zero height, so this is
        // measured from its top.
        float body_ymax = sm.BylineBox.BoxBottom - linesBelow * 1.5f;
        textRect.yMax = body_ymax;
        lineSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.BodyTextSpacingSh);
        sm.BodyBox = HintTextBox.CreateInstance(sm, bodyWords, "BodyBox", textRect, MagnetMaker.SerifBlack,
                        PlayAreaConstants.GetFontHeights("SerifSpaced"),
                        MagnetMaker.FridgeHint.BodyTextScale, MagnetMaker.FridgeHint.BodyTextScale,
                        lineSpacing, FridgeHintInput.MaxHintBodyLines);

        sm.mElements.Add(sm.TitleBox);
        sm.mElements.Add(sm.BylineBox);
        sm.mElements.Add(sm.BodyBox);

        sm.AttemptPromptAdd(true);

        return sm;
    }
}
