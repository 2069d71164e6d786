/*
 * Builds a gameplay hint that shows a web result as a title text box above a body text box. Both
 * CreateInstance overloads make a GameObject under FridgeHintInput.PresentationParent. Each
 * analyses the title and body into DisplayableWord arrays, with internet or plain analysis chosen
 * per flag, and writes the arrays and the presentation back onto the WebHintResult. Each then
 * places the title box and fits the body box between the title's bottom and the bottom of the
 * lower rect. Both boxes are registered as elements before a prompt is added. UrlDesccription
 * decides which URL text is announced, based on the owner word's state.
 */
using UnityEngine;

//------------------------------------------------------
// Web Hint Presentation -- Instantiated for an "open a web page" hint event.
//
//  Arrange the web title and card body. Please note that the initial intent of this class is to
//  produce a "web result hint" internet example. Not all "web result hints" come out as actual
//  examples of internet text snippets. For example, wiki can be questionable.
//

public class WebHintPresentation : UrlDisplayPresentation
{
	/// <summary>
	/// This is set only by CreateInstance, and HType returns it unchanged.
	/// </summary>
	protected HintType mHintType;

	protected HintTextBox TitleBox;
	protected HintTextBox BodyBox;

    /// <summary>
    /// This is the result's full display URL. DisplayUrl always returns it, while UrlDesccription
    /// may substitute another form.
    /// </summary>
    protected string mUrlDescrip;

	//----------------------------------------------------------------
	override public HintType HType
	{
		get { return mHintType; }
	}
    override public bool isGameplayPresentation
	{
		get { return true; }
    }
    override public string UrlDesccription
    {
        get
        {
            // With no owner word, or once it is solved, the full URL is given. Otherwise a
            // non-empty hidden URL takes priority, and failing that the stripped URL is used.
            if( ( OwnerWord == null ) || OwnerWord.IsSolved )
                return mUrlDescrip;

			// All announced descriptions are restricted to the hidden presentation URL:
			if( !string.IsNullOrEmpty( mHiddenUrl ) )
				return mHiddenUrl;

            return UrlDisplayPresentation.StripUrl( mUrlDescrip );
        }
    }
    public override string DisplayUrl
    {
        get { return mUrlDescrip; }
    }

	//----------------------------------------------------------------
	override protected void Update()
	{
		base.Update();
	}

	//----------------------------------------------------------------
	public static WebHintPresentation CreateInstance(
			WebHintResult result,
			HintType hType,
			PhraseWord ownerWord,
			bool titleInternetWords,
			bool bodyInternetWords,
			string hiddenUrl
	)
	{
		GameObject go = new GameObject();
		// The GameObject is named after the hint type.
		go.name = hType.ToString();
		WebHintPresentation presentation = go.AddComponent<WebHintPresentation>();
		presentation.mHintType = hType;
		go.transform.parent = FridgeHintInput.PresentationParent;
        presentation.mUrlDescrip = result.DisplayUrl;
		// This is the inherited hidden-URL field that UrlDesccription prefers while the owner word
		// is unsolved.
		presentation.mHiddenUrl = hiddenUrl;

		// Create the title box
		Rect titleRect = FridgeHintInput.HintIconRect;
		// The body starts as the whole lower rect and is trimmed below once the title's real
		// height is known.
		Rect bodyRect = FridgeHintInput.HintLowerRect;

		// Analyze the text
		int hintCount;
		// Only the last analysis call's count survives in hintCount, and nothing reads it
		// afterwards.
		DisplayableWord[] titleWords = titleInternetWords ?
			AnalyzeHintText.AnalyzeInternetText( result.Title, ownerWord, out hintCount ) :
			AnalyzeHintText.AnalyzeTextString( result.Title, ownerWord, out hintCount );
		DisplayableWord[] bodyWords = bodyInternetWords ?
			AnalyzeHintText.AnalyzeInternetText( result.Body, ownerWord, out hintCount ) :
			AnalyzeHintText.AnalyzeTextString( result.Body, ownerWord, out hintCount );
		// Writing back links the caller's result to the analysed words and to this presentation.
		result.TitleWords = titleWords;
		result.BodyWords = bodyWords;
		result.Presentation = presentation;
		float spacing = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.TitleTextSpacingSh );
        presentation.TitleBox = HintTextBox.CreateInstance(
				presentation,
				titleWords,
				"TitleBox",
				titleRect,
				MagnetMaker.SerifBoldBlack,
                PlayAreaConstants.GetFontHeights( "SerifBold" ),
				MagnetMaker.FridgeHint.TitleTextScale,
				MagnetMaker.FridgeHint.TitleTextScale,
				spacing,
				MagnetMaker.FridgeHint.MaxTitleLines,
				false );
		presentation.TitleBox.ForceLinesBelow( titleRect.yMax );
		// UrlDesccription reads OwnerWord to choose between the full and the hidden or stripped
		// URL.
		presentation.OwnerWord = ownerWord;

		/////
		// Create the body box
		float titleBoxBottom = presentation.TitleBox.BoxBottom;
		// The body top is the title bottom minus one gap, and a second gap is taken if the title
		// overran its rect. With a title bottom of 2.0, a gap of 0.1 and titleRect.yMin of 2.2,
		// the top is 1.8. It is then capped at bodyRect.yMax.
		float bodyBoxTop = titleBoxBottom - PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.InterRegionSpacingSh );
		if( titleBoxBottom < titleRect.yMin )
		{
			bodyBoxTop -= PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.InterRegionSpacingSh );
		}
		bodyBoxTop = Mathf.Min( bodyBoxTop, bodyRect.yMax );
		// The rebuilt rect keeps the lower rect's left edge, bottom and width, and only the top
		// moves down to bodyBoxTop.
		bodyRect = new Rect(
			bodyRect.xMin,
			bodyRect.yMin,
			bodyRect.width,
			bodyBoxTop - bodyRect.yMin
		);

        spacing = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.BodyTextSpacingSh );
        presentation.BodyBox = HintTextBox.CreateInstance(
				presentation,
				bodyWords,
				"BodyBox",
				bodyRect,
				MagnetMaker.SerifBlack,
				PlayAreaConstants.GetFontHeights("SerifSpaced"),
				MagnetMaker.FridgeHint.BodyTextScale,
				MagnetMaker.FridgeHint.BodyTextScale,
				spacing,
				FridgeHintInput.MaxHintBodyLines,
				true );

		// Add box elemets to the mElements container
		presentation.mElements.Add( presentation.TitleBox );
		// The title is added before the body, so mElements holds them in that order.
		presentation.mElements.Add( presentation.BodyBox );

		// Prompt Setup
		presentation.AttemptPromptAdd( true );
		return presentation;
	}
    /// <summary>
    /// This overload has no owner word and places the title in HintUpperRect. It passes true as the
    /// title box's last argument, skips ForceLinesBelow, and adds no extra gap when the title
    /// overruns its rect.
    /// </summary>
    public static WebHintPresentation CreateInstance(
            WebHintResult result,
            HintType hType,
			bool titleInternetWords,
			bool bodyInternetWords,
			string hiddenUrl
    )
    {
        GameObject go = new GameObject();
		go.name = hType.ToString();
		WebHintPresentation presentation = go.AddComponent<WebHintPresentation>();
		presentation.mHintType = hType;
		go.transform.parent = FridgeHintInput.PresentationParent;
        presentation.mUrlDescrip = result.DisplayUrl;
		presentation.mHiddenUrl = hiddenUrl;

        // Create the title box
        Rect titleRect = FridgeHintInput.HintUpperRect;
		Rect bodyRect = FridgeHintInput.HintLowerRect;

		// Analyze the text
		int hintCount;
		DisplayableWord[] titleWords = titleInternetWords ?
			AnalyzeHintText.AnalyzeInternetText( result.Title, out hintCount ) :
			AnalyzeHintText.AnalyzeTextString( result.Title, out hintCount );
		DisplayableWord[] bodyWords = bodyInternetWords ?
			AnalyzeHintText.AnalyzeInternetText( result.Body, out hintCount ) :
			AnalyzeHintText.AnalyzeTextString( result.Body, out hintCount );
		result.TitleWords = titleWords;
		result.BodyWords = bodyWords;
		result.Presentation = presentation;
		float spacing = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.TitleTextSpacingSh );
        presentation.TitleBox = HintTextBox.CreateInstance(
			presentation,
			titleWords,
			"TitleBox",
			titleRect,
			MagnetMaker.SerifBoldBlack,
            PlayAreaConstants.GetFontHeights( "SerifBold" ),
			MagnetMaker.FridgeHint.TitleTextScale,
			MagnetMaker.FridgeHint.TitleTextScale,
			spacing,
			MagnetMaker.FridgeHint.MaxTitleLines,
			true );
		// With no owner word, UrlDesccription always returns the full mUrlDescrip.
		presentation.OwnerWord = null;

		/////
		// Create the body box
		float titleBoxBottom = presentation.TitleBox.BoxBottom;
		float bodyBoxTop = titleBoxBottom - PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.InterRegionSpacingSh );
		// The cap keeps the body from rising above the lower rect when the title ends higher than
		// that rect's top.
		bodyBoxTop = Mathf.Min( bodyBoxTop, bodyRect.yMax );
		bodyRect = new Rect(
			bodyRect.xMin,
			bodyRect.yMin,
			bodyRect.width,
			bodyBoxTop - bodyRect.yMin
		);

        spacing = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.BodyTextSpacingSh );
        presentation.BodyBox = HintTextBox.CreateInstance(
				presentation,
				bodyWords,
				"BodyBox",
				bodyRect,
				MagnetMaker.SerifBlack,
				PlayAreaConstants.GetFontHeights("SerifSpaced"),
				MagnetMaker.FridgeHint.BodyTextScale,
				MagnetMaker.FridgeHint.BodyTextScale,
				spacing,
				FridgeHintInput.MaxHintBodyLines,
				true );

		// Add box elemets to the mElements container
		presentation.mElements.Add( presentation.TitleBox );
		presentation.mElements.Add( presentation.BodyBox );

		// Prompt Setup
		presentation.AttemptPromptAdd( true );
		return presentation;
    }
}
