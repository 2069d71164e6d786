using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;

public class MiniPrompt : RootHintPresentation {
	public enum ShowType { PROMPT, CATEGORY, NONE };
	protected enum ShowPhase { DELETING, TYPING, IDLE };
	
	Transform PromptBackground;
	HintTextBox PromptDisplay;
	HintTextUnit MainText;
	HintTextUnit UnderText;
	
	public float Left;
	public float Right;
	public float Bottom;
	public float Top;
	
	/// <summary>
	/// Assigned in SetupSink; IsSetup and isBusy test it for null.
	/// </summary>
	SinkHelper_Activation BackgroundSink;

	protected ShowType mShowType;
	protected ShowPhase mShowPhase;
	/// <summary>
	/// The phase as it stood in the previous frame; a mismatch with mShowPhase triggers the
	/// per-line Begin calls.
	/// </summary>
	protected ShowPhase mPrevPhase;
	/// <summary>
	/// Index into PromptDisplay.Lines of the line being typed or deleted. After typing it holds the
	/// last index, so deleting starts there.
	/// </summary>
	int mTypeLine;
	
	float mPromptWidth;
	
	protected bool mShowingUnder;
	protected bool mFadingUnder;
	
	/// <summary>
	/// True while CoTyping waits out its delay; it blocks both Update's phases and a second
	/// StartTyping.
	/// </summary>
	bool typingSet;
	
	protected string mPriorPrompt;
	
	
		// ** DATA INTERCHANGE **
	public override HintType HType { get { return HintType.PROMPT; } }
	
	public override bool isGameplayPresentation { get { return false; } }

	public bool IsSetup { get { return BackgroundSink != null; } }
	public float Width { get { return Right-Left; } }
	public float Height { get { return Top-Bottom; } }
	public Transform BackgroundTx { get { return PromptBackground; } }
	
	public bool IsPrompt { get { return mShowType == ShowType.PROMPT; } }
	public bool IsCategory { get { return mShowType == ShowType.CATEGORY; } }
	public ShowType Show {
		get { return mShowType; }
		// Only a change of value acts; NONE logs an error and leaves mShowType unchanged.
		set {
			if (value != mShowType) {
				if (value == ShowType.PROMPT) ShowPrompt();
				else if (value == ShowType.CATEGORY) ShowCategory();
				else Debug.LogError( string.Format("ShowType of {0} not supported", value));
			}
		}
	}
	
	public override bool PlaySoundOnPlanarTransit { get { return false; } }
	
	public bool ShowUndertext {
		get { return mShowingUnder; }
		set {
			// Acts only on a change, unlike ForceShowUnder, which always clears the text and sets
			// AllowFade.
			if (mShowingUnder != value) {
				ForceShowUnder = value;
			}
		}
	}
	protected bool ForceShowUnder {
		set {
			if (!value) {
				UnderText.ClearText( false );
				UnderText.AllowFade = false;
			}
			else {
				UnderText.ClearText( true );
				UnderText.AllowFade = true;
			}
			mShowingUnder = value;
		}
	}
	/// <summary>
	/// False with no background, while transiting out, or when idle with the background inactive;
	/// true otherwise, including during TRANSIT_IN.
	/// </summary>
	public bool IsShowing { get {
			if (PromptBackground == null) return false;
			if (transitState == TransitionState.TRANSIT_OUT) return false;
			if (transitState == TransitionState.IDLE && !PromptBackground.gameObject.activeInHierarchy)
				return false;
			return true;
		}
	}
	
	
	public override TransitionState transitState { set {
			base.transitState = value;
			if (inTransition) {
				Debug.LogError("Unable to begin transition while already in transit");
			}
			else if (value == TransitionState.TRANSIT_IN) {
				BackgroundSink.SAnimation.TransitionIn( BackgroundSink.InterfacePos, 0 );
				PromptDisplay.ForceFadeIn();
				// Typing is scheduled for 60% of the fridge sink's TransitInTime after the
				// slide-in starts.
				StartTyping( FridgeFreezerInput.FridgeSink.TransitInTime*0.6f );
			}
			else if (value == TransitionState.TRANSIT_OUT) {
				BackgroundSink.SAnimation.TransitionOut( 0 );
			}
		}
	}
	
	public override bool isBusy { get {
			if (BackgroundSink != null) return BackgroundSink.SAnimation.IsBusy;
			// Counts as busy until the sink exists, so callers wait on an unset prompt.
			return true;
		}
	}
	
	public void FadeOutUndertext() {
		if (!mFadingUnder && ShowUndertext) {
			mFadingUnder = true;
			StartCoroutine( FadeUnder() );
		}
	}
	
	protected IEnumerator FadeUnder() {
		// AllowFade is turned off before alpha is driven by hand from 1 toward 0 over FadeOutTime;
		// mFadingUnder blocks a second fade until this one ends.
		float t = HintTextBox.FadeOutTime;
		UnderText.AllowFade = false;
		float elapsed = 0;
		while (elapsed < t) {
			float s = Mathf.Min(elapsed/t,1);
			UnderText.Alpha = 1-s;
			elapsed+=Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Alpha is set before elapsed advances, so the last frame may stay above 0; clearing the
		// text here finishes the fade.
		ShowUndertext = false;
		mFadingUnder = false;
	}
	
	
	public bool IsTyping { get { return mShowPhase != ShowPhase.IDLE; }}
	
	public bool StartTyping( float initialDelay = 0 ) {

		// Returns false, without starting anything, if typing is already running or a delayed
		// start is pending.
		if (mShowPhase == ShowPhase.TYPING || typingSet) return false;
		mPrevPhase = mShowPhase;
		mShowPhase = ShowPhase.TYPING;
		typingSet = true;
		StartCoroutine( CoTyping(initialDelay));
		return true;
	}
	
	IEnumerator CoTyping(float delay) {
		PromptDisplay.ForceFadeOut();
		
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		
		typingSet = false;
		mTypeLine = 0;
		mPrevPhase = mShowPhase;
		if (mPrevPhase == ShowPhase.TYPING) mPrevPhase = ShowPhase.IDLE;
		mShowPhase = ShowPhase.TYPING;
	}
	
	protected void UpdateMainText() {
		string promptPhrase = string.Empty;
		if (mShowType == ShowType.PROMPT) {
			promptPhrase = PhraseObject.ActivePhrase.Prompt.SubjectClause;
			ShowUndertext = false;
		}
		else if (mShowType == ShowType.CATEGORY) {
			promptPhrase = GameStateManager.GameFlow.CurChapter.chptr_title;
			ShowUndertext = true;
		}
		DisplayableWord[] words = AnalyzeHintText.GeneratePresentationWords( promptPhrase );
		StringBuilder build = new StringBuilder();
		
		// The new text is packed into the width saved by SetupPrompt and starts invisible, so
		// typing reveals it.
		MainText.PackLine( words, mPromptWidth, transform, 0, string.Empty, build, true );
		MainText.Alpha = 0;
	}
	
	protected void ShowPrompt() {
		mPrevPhase = mShowPhase;
		mShowPhase = ShowPhase.DELETING;
		
		
		mShowType = ShowType.PROMPT;
	}
	
	protected void ShowCategory() {
		mPrevPhase = mShowPhase;
		mShowPhase = ShowPhase.DELETING;
		
		
		mShowType = ShowType.CATEGORY;
		ShowUndertext = true;
	}
	
	
	
	protected override void Update() {
		base.Update();
		
		if (PromptDisplay == null || PromptDisplay.Lines == null) return;
		
		int numLines = PromptDisplay.Lines.Length;
		
		// Saved before any switch made this frame, so a new phase set below counts as new on the
		// next frame.
		ShowPhase curState = mShowPhase;
		

		if (!typingSet && mShowPhase == ShowPhase.DELETING) { // delete!
			HintTextUnit curLine = PromptDisplay.Lines[mTypeLine];
			
			if (mPrevPhase != mShowPhase) {
				curLine.BeginDeleting( MagnetMaker.FridgeHint.PromptLeadCharsPerSec );
			}
			
			float over = curLine.UpdateDeleting( Time.deltaTime );
			
			// A non-negative result counts as done and is passed on as time, so the next line
			// starts with that leftover instead of losing it.
			if (over >= 0) {
				if (mTypeLine <= 0) { // done deleting all lines - update & type next lines
					mShowPhase = ShowPhase.TYPING;
				}
				else { // next line
					mTypeLine--;
					curLine = PromptDisplay.Lines[mTypeLine];
					curLine.BeginDeleting( MagnetMaker.FridgeHint.PromptLeadCharsPerSec );
					curLine.UpdateDeleting( over );
				}
			}
		}
		
		else if (!typingSet && mShowPhase == ShowPhase.TYPING) { // type!

			HintTextUnit curLine = PromptDisplay.Lines[mTypeLine];
			
			if (mPrevPhase != mShowPhase) {
				// The content is refreshed only when typing begins at the first line.
				if (mTypeLine == 0) {
					UpdateMainText();
				}
				
				curLine.BeginTyping( MagnetMaker.FridgeHint.PromptLeadCharsPerSec );
			}
			
			float over = curLine.UpdateTyping( Time.deltaTime );
			
			if (over >= 0) {
				// After the last line, e.g. index 1 of 2 lines, the prompt goes idle with
				// mTypeLine left at that last index.
				if (mTypeLine+1 >= numLines) {
					mShowPhase = ShowPhase.IDLE;
				}
				else {
					mTypeLine++;
					curLine = PromptDisplay.Lines[mTypeLine];
					curLine.BeginTyping( MagnetMaker.FridgeHint.PromptLeadCharsPerSec );
					curLine.UpdateTyping( over );
				}
			}
		}
		
		mPrevPhase = curState;
	}
	
	private void DestroyOldElements() {
		if (PromptBackground != null) {
			Destroy( PromptBackground.gameObject );
			PromptBackground = null;
		}
		if (PromptDisplay != null) {
			Destroy( PromptDisplay.gameObject );
			PromptDisplay = null;
		}
		GameObjectUtils.DestroyAllChildren( transform );
		mElements.Clear();
	}
	
	void CreateUndertext( Rect r, float textScale, FontHeights font ) {
		GameFlowManager gfm = GameStateManager.GameFlow;
		// CurPuzzleIndex counts from 0, so index 2 of 10 shows "Puzzle 3 of 10".
		DisplayableWord[] words = AnalyzeHintText.GeneratePresentationWords( string.Format( "Puzzle {0} of {1}", gfm.CurPuzzleIndex+1, gfm.ChapterPuzzleCount ));
		StringBuilder build = new StringBuilder();
		
		UnderText = new HintTextUnit( MagnetMaker.SansBlack, textScale, 0, font );
		UnderText.PackLine( words, r.width, null, 0, string.Empty, build, false );
		UnderText.PlaceLineFromTop( words, textScale, r.xMin, r.yMax );
		UnderText.Text.transform.parent = transform;
		
		// Bottom moves to the under-text's lower edge, one character height below r.yMax.
		Bottom = r.yMax - font.CharacterHeight( textScale );
		PromptDisplay.AddLine( UnderText, true );
		
		// The under-text starts cleared, with fading disabled.
		ForceShowUnder = false;
	}
	
	public void SetupPrompt( float left ) {
		if (PhraseObject.ActivePhrase == null || PhraseObject.ActivePhrase.Prompt == null ){
			Debug.LogError( "Cannot setup MiniPrompt with no active phrase prompt" );
			return;
		}
		
		float widthMargin = PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.MiniPromptBorderSh );
		// The left and right edges are inset by half the margin and the top by a full margin.
		float newLeft = left + widthMargin*0.5f;
		
		PhrasePrompt prompt = PhraseObject.ActivePhrase.Prompt;
		
		// A rebuild is skipped when both the subject clause and the left edge match the last
		// setup.
		if ( mPriorPrompt == prompt.SubjectClause && Left == newLeft ) return; // already set
		
		DestroyOldElements();
		Left = newLeft;
		Right = (PlayAreaConstants.playAreaRight - widthMargin*0.5f);
		
		Top = PlayAreaConstants.playAreaTop - widthMargin;
			
		
		string curPromptStr = prompt.SubjectClause;
		mPriorPrompt = curPromptStr;
		
		FontHeights font = PlayAreaConstants.GetFontHeights( "Sans" );
		
		float textScale = MagnetMaker.FridgeHint.BodyTextScale;		
		
		if (!StringUtils.ContainsDescendingCharacter( curPromptStr )) {
			// When ContainsDescendingCharacter is false, Top drops by CharacterHeight minus
			// XHeight at this scale.
			Top -= (font.CharacterHeight(textScale)-font.XHeight(textScale));
		}
		
		// Worked example: with Descender 0.2, FullHeight 1 and scale 0.5, the height is 0.8 × 1 ×
		// 0.5 = 0.4.
		float mainTextHeight = (1-font.Descender) * font.FullHeight * textScale;
		float mainTextTop = Top - mainTextHeight;
		
		Rect r = new Rect( Left, mainTextTop, Right - Left, mainTextHeight );
		
		DisplayableWord[] words = AnalyzeHintText.GeneratePresentationWords( curPromptStr );
		PromptDisplay = HintTextBox.CreateInstance( this, words, "MiniPrompt", r, MagnetMaker.SansWhite, font, textScale, textScale, 0, 1, true );
		Bottom = PromptDisplay.BoxBottom;
		
		if (PromptDisplay.Lines.Length <= 0) {
			// Setup stops here, before the sink and the under-text are built.
			Debug.LogError( "No mini-prompt lines generated!");
			return;
		}
		else {
			MainText = PromptDisplay.Lines[0];
			PromptBackground = MainText.CreateBackgroundBox( transform, MagnetMaker.FridgeHint.MiniPromptBorderSh, Width, -1);
			PromptDisplay.transform.parent = transform;
			mPromptWidth = r.width;
		}
		
		// The background's z scale is taken as its height; moving the rect down by it puts the
		// under-text below the background.
		float promptHeight = PromptBackground.transform.localScale.z;
		r.yMax -= promptHeight;
		r.yMin -= promptHeight;
		
		// Must follow CreateBackgroundBox because SetupSink reads PromptBackground's position and
		// scale.
		SetupSink();
		CreateUndertext( r, textScale, font );
	
		
		mElements.Add( PromptDisplay);
		OnPresentationDeactivated();
		PromptBackground.gameObject.SetActive(false);
		
		typingSet = false;
		mTypeLine = 0;
		mShowType = ShowType.PROMPT;
		mShowPhase = ShowPhase.IDLE;
	}
	
	void SetupSink() {
		Transform t = transform;
		
		Vector3 firstPos = PromptBackground.position;
		Vector3 offsetPos = firstPos-t.position;
		// The root moves onto the background and each child is shifted back by the same offset:
		// background (2,0,1) with the root at the origin moves each child by (−2,0,−1).
		t.position = firstPos;
		
		foreach(Transform child in t) {
			child.localPosition -= offsetPos;
		}
		
		
		StandardFridgeSink sink = gameObject.GetComponent<StandardFridgeSink>();
		// An existing sink is reused, so repeated setups don't add more components.
		if (sink == null) sink = gameObject.AddComponent<StandardFridgeSink>();
		BackgroundSink = new SinkHelper_Activation(t, PromptBackground.renderer, t.localPosition, sink );
		BackgroundSink.RecursiveActivation = true;
		
		sink.Setup(PlayAreaConstants.instance.FridgeGeometry,
			BackgroundSink,
			PromptBackground.localScale*0.5f,
			FridgeFreezerInput.instance.FridgeSinkParams,
			0, null);
		
		// Extents are half the background scale, and the sink moves in PLANAR mode.
		sink.Mode = SinkAnimation.MovementMode.PLANAR;
	}
	
}
