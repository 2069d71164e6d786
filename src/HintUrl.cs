/*
 * Draws a two-part horizontal bar: a fixed white box labelled "URL", followed by a red bar that
 * grows rightward to reveal a scrolling line of text and later shrinks back. CreateInstance builds
 * the whole object tree and its layout once. After that, Update animates the bar from mElapsed,
 * which counts up toward ShowTime while showing and down toward zero while hiding or replacing. A
 * sink component drives the slide-in and slide-out and calls back into the OnTransition methods,
 * which collapse, grow or shrink the bar. A replacement text shrinks the bar to zero, swaps the
 * text and, if the bar is still showing, grows it again.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.CompilerServices;

/// <summary>
/// The black bar that says 'Url'
/// </summary>
/// 
public class HintUrl : GestureReceiver, FingerHoldable, HintPresentationElement, GrayableItem, InterfaceElement, SinkContainer, Sinkable
{
	public PresentationElementType ElementType
	{
		get
		{
			return PresentationElementType.URL_ELEMENTS;
		}
	}

	public int SubelementCount
	{
		get
		{
			return 0;
		}
	}

	public MagnetFadeTextContents UrlText
	{
		get
		{
			return mUrlText;
		}
	}

	/// <summary>
	/// Full length the red bar reaches when fully shown; Update multiplies it by the animation
	/// fraction. Example: mUrlLeft 1.5 and mUrlRight 6 give 4.5, so halfway through the grow the
	/// bar is 2.25 wide.
	/// </summary>
	public float UrlBarWidth
	{
		get
		{
			return mUrlRight - mUrlLeft;
		}
	}

	public string ReplacementText
	{
		get
		{
			return mReplacementText;
		}
	}

	/// <summary>
	/// A non-null mReplacementText marks a swap in progress. While it is set, isTransforming,
	/// transformationInterpolent and Update treat the bar as hiding even if mShowing is true.
	/// </summary>
	public bool IsReplacing
	{
		get
		{
			return mReplacementText != null;
		}
	}

	/// <summary>
	/// Ends a swap once the bar has collapsed. The new text goes in and the pending text is
	/// cleared, so IsReplacing turns false. Scrolling is stopped with Run left false, which lets
	/// Update restart scrolling on the new text when the bar is full again.
	/// </summary>
	public void FinishReplacement()
	{
		if( !IsReplacing )
			return;
		SetupUrlText( mReplacementText );
		mReplacementText = null;
		mUrlText.NeutralizeAlignment();
		mUrlText.Run = false;
		mUrlText.StopRunning();
	}

	/// <summary>
	/// Drops a pending swap without changing the displayed text.
	/// </summary>
	public void ClearReplacement()
	{
		mReplacementText = null;
	}

	// SINK ANIMATION - Fridge-bound interface behavior

	public SinkAnimation SinkAnim
	{
		get
		{
			return mSink;
		}
	}

	public virtual SinkAnimation.MovementMode MoveMode
	{
		get
		{
			return mSink.Mode;
		}

		set
		{
			mSink.Mode = value;
		}
	}

	/// <summary>
	/// Graying is not supported: reads always return false and writes are ignored.
	/// </summary>
	public bool GrayedOut
	{
		get{return false;}
		set{}
	}

	/// <summary>
	/// The cast uses Unity's object check, so a destroyed text is skipped. Clearing Run means
	/// Update starts scrolling afresh the next time the bar reaches full width.
	/// </summary>
	private void OnDisable()
	{
		if( (UnityEngine.Object)mUrlText )
		{
			mUrlText.Run = false;
		}
	}

	public bool PromptBarAllowed
	{
		get
		{
			// Blocks the prompt bar during the first 70% of a slide-out. From an interpolant of
			// 0.7 onward, and in every other transit state, the prompt bar is allowed.
			if( mSink.transitState == TransitionState.TRANSIT_OUT
			   && mSink.Interpolant < 0.7f )
			{
				return false;
			}
			return true;
		}
	}

	public virtual UnityEngine.Transform sinkTarget
	{
		get
		{
			return Tx;
		}
	}

	public virtual bool isVisible
	{
		get
		{
			// Visibility comes from the text renderer; a missing or destroyed text reads as not
			// visible.
			if( (UnityEngine.Object)mUrlText )
				return mUrlText.renderer.isVisible;
			return false;
		}
	}

	public virtual void OnTransitionInBegin( SinkAnimation sink )
	{
		// Starting a slide-in collapses the bar to hidden, elapsed zero and width zero, so it can
		// grow from nothing once the slide completes.
		HideReset();
		UpdateUrlText( 0f );
	}

	public virtual void OnTransitionInComplete( SinkAnimation sink )
	{
		// The bar only starts to grow after the slide-in finishes.
		ShowUrl();
	}

	public virtual void OnTransitionOutBegin( SinkAnimation sink )
	{
		// Shrinking starts as the slide-out begins, so the bar retracts while the element moves.
		HideUrl();
	}

	public virtual void OnTransitionOutComplete( SinkAnimation sink )
	{
		// Resets the animation state to hidden at zero; unlike ForceHide, it does not redraw the
		// bar width.
		HideReset();
	}

	public string InSoundName
	{
		get
		{
			return FridgeFreezerInput.FridgeSinkSound.InSoundName;
		}
	}

	public string OutSoundName
	{
		get
		{
			return FridgeFreezerInput.FridgeSinkSound.OutSoundName;
		}
	}

	public float InSoundLeadTime
	{
		get
		{
			return AudioMixer.TileSounds.TileSoundTime;
		}
	}

	public float OutSoundLeadTime
	{
		get
		{
			return AudioMixer.TileSounds.SecondaryClipLength;
		}
	}

	private void HideReset()
	{
		mShowing = false;
		mElapsed = 0f;
	}

	public virtual void SetInterfacePos( Vector3 p )
	{
		mInterfacePos = p;
	}

	// TRANSFORMABLE IMPLEMENTATION - public control of magnet animated sinking:

	public bool Show
	{
		get
		{
			return mShowing;
		}
		set
		{
			if( value )
				ShowUrl();
			else
				HideUrl();
		}
	}

	public void ShowUrl()
	{
		if( mShowing )
			return;
		// Converts the current fraction into show time so that a reversal continues from the same
		// width. mShowing is still false here, so the fraction uses HideTime. Example: hiding at
		// mElapsed 0.075 of 0.15 gives 0.5, and mElapsed becomes 0.5 × 0.2 = 0.1. A second call
		// while already showing does nothing.
		mElapsed = transformationInterpolent * ShowTime;
		mShowing = true;
	}

	public void HideUrl()
	{
		if( !mShowing )
			return;
		// Mirror of ShowUrl: with mShowing still true, the fraction uses ShowTime. Example: a full
		// bar (0.2 of 0.2) becomes 1 × 0.15 = 0.15 and counts down from there.
		mElapsed = transformationInterpolent * HideTime;
		mShowing = false;
	}

	public void ForceShow()
	{
		// Jumps to fully shown and draws the full width at once. Because mElapsed then equals
		// ShowTime, isTransforming is false and Update's animation branch does not run.
		mShowing = true;
		mElapsed = ShowTime;
		UpdateUrlText( mUrlRight - mUrlLeft );
	}

	public void ForceHide()
	{
		// Jumps to hidden and collapses the bar to zero width immediately.
		mShowing = false;
		mElapsed = 0f;
		UpdateUrlText( 0f );
	}

	public bool isTransforming
	{
		get
		{
			// Growing counts as transforming while mElapsed is below ShowTime. Otherwise (hiding
			// or swapping), shrinking counts while mElapsed is above zero.
			if( mShowing && !IsReplacing )
				return mElapsed < ShowTime;
			return mElapsed > 0f;
		}
	}

	public float transformationInterpolent
	{
		get
		{
			// Maps mElapsed to 0..1 using ShowTime while growing and HideTime otherwise. A swap
			// that starts from full has mElapsed 0.2 against a HideTime of 0.15, so the fraction
			// stays clamped at 1 for the first 0.05 s before the bar visibly shrinks.
			if( mShowing && !IsReplacing )
				return Mathf.Clamp01( mElapsed / ShowTime );
			return Mathf.Clamp01( mElapsed / HideTime );
		}
	}

	public void PerformReplacement( string text )
	{
		// Only records the new text; Update performs the shrink, the swap and the regrowth.
		mReplacementText = text;
	}

	protected virtual void Awake()
	{
		Tx = base.transform;
		Go = base.gameObject;
		// AddComponent on an active GameObject runs Awake at once, so the sink already exists when
		// CreateInstance calls SetupSink.
		if( mSink == null )
			mSink = gameObject.AddComponent<StandardFridgeSink>();
	}
	// Use this for initialization
	protected void Start()
	{
	}
	
	// Update is called once per frame
	protected void Update()
	{
		// Each frame advances mElapsed by the frame time in the current direction and clamps it.
		// It then redraws the bar at UrlBarWidth times the fraction.
		if( isTransforming )
		{
			if( mShowing && !IsReplacing )
			{
				mElapsed += Time.deltaTime;
				mElapsed = Mathf.Min( mElapsed, ShowTime );
			}
			else
			{
				mElapsed -= Time.deltaTime;
				mElapsed = Mathf.Max( mElapsed, 0f );
			}
			float normalized = transformationInterpolent;
			float len = UrlBarWidth * normalized;
			UpdateUrlText( len );
			// Scrolling starts once, on the first frame the bar is full while Run is false.
			if( normalized >= 1f && !mUrlText.Run )
			{
				mUrlText.Run = true;
				mUrlText.BeginScrollingWithSetup();
			}
			// A swap completes when the bar reaches zero. mShowing is untouched, so a showing bar
			// then grows again with the new text.
			if( normalized <= 0f && IsReplacing )
			{
				FinishReplacement();
			}
		}
		else if( IsReplacing && mElapsed <= 0f )
		{
			// Covers a swap requested while the bar is already collapsed and idle, which would
			// never reach the branch above.
			FinishReplacement();
		}
	}

	private void UpdateUrlText( float len )
	{
		// Draws the bar at width len. The background cube sits at the parent's origin, so moving
		// the parent to mUrlOffset + len/2 keeps the left edge fixed while the right edge grows.
		// Example: mUrlOffset 0.5 and len 4 put the centre at 2.5, so the bar spans 0.5 to 4.5.
		mUrlParent.localPosition 
			= new Vector3( mUrlOffset + len * 0.5f,
			              PlayAreaConstants.instance.MagnetDepth * 0.5f,
			              0f );
		mUrlText.FallbackSize.x = len;
		// Scroll bounds are recomputed only while the text is active. An idle text is re-aligned,
		// while a scrolling one keeps scrolling within the new extents.
		if( mUrlText.gameObject.activeInHierarchy )
		{
			mUrlText.CalculateScrollBounds();
			if( !mUrlText.IsRunning )
				mUrlText.NeutralizeAlignment();
			else
				mUrlText.ConfigureBoundsAndExtents();
		}
		// Only the x scale changes; the height and depth set in CreateInstance are kept.
		Vector3 textBack = TextBackground.localScale;
		textBack.x = len;
		TextBackground.localScale = textBack;
	}

	public virtual bool isBusy
	{
		get
		{
			// Without a sink, the element never reports busy.
			if( mSink == null )
				return false;
			return mSink.IsBusy;
		}
	}

	public virtual bool BeginHold( FingerHoldNotifier notifier )
	{
		// Holds are declined; only taps are handled.
		return false;
	}
	
	public virtual void EndHold( FingerHoldNotifier notifier, bool fingerDown )
	{}
	
	public virtual bool Tap( FingerHoldNotifier notifier )
	{
		// Runs the optional callback with the stored parameter and always reports the tap as
		// handled.
		if( TapFunc != null )
			TapFunc( OnTapParams );
		return true;
	}
	
	public virtual bool IsTapped()
	{
		return false;
	}
	
	public virtual Collider _Collider
	{
		get{return Go.collider;}
	}

	protected virtual void SetupSink()
	{
		// Must run after TitleBackground exists, since its scale sizes the sink; CreateInstance
		// calls it after building the layout.
		if( mSink != null )
			mSink.Setup( PlayAreaConstants.instance.FridgeGeometry, this,
			            TitleBackground.localScale,
			            FridgeFreezerInput.instance.FridgeSinkParams,
			            0f, this );
		else
			Asserts.Assert( false );
	}

	/// <summary>
	/// Matches the OnTap signature, so it can be assigned to TapFunc; the parameter is ignored.
	/// </summary>
	protected static void ShowEligibleWords( object parms )
	{
		FreezerInputHandler.OrderTo( FreezerEligibleWordList.NAME );
	}
	public virtual Vector3 interfacePos
	{
		get
		{
			return mInterfacePos;
		}
		set
		{
			mInterfacePos = value;
		}
	}
	
	// Transoitable interface
	// (From ReferentBase)
	public TransitionCapacity transitCaps
	{
		// Without a sink the element stays fixed; with one it transits.
		get{return mSink == null ? TransitionCapacity.FIXED
											
				: TransitionCapacity.DYNAMIC;}
	}
	public virtual TransitionState transitState
	{
		get
		{
			// Before setup finishes, the requested state is only stored in mAnteTransition and
			// read back. Afterwards, the sink's own state is reported.
			if( mSink == null )
				return TransitionState.IDLE;
			if( !mSetupComplete )
				return mAnteTransition;
			return mSink.transitState;
		}
		set
		{
			// After setup, a request is refused while a transit is running. TRANSIT_IN sends the
			// sink to interfacePos, TRANSIT_OUT sends it out, and any other value is ignored.
			if( !mSetupComplete )
				mAnteTransition = value;
			else if( inTransition )
			{
				Debug.LogError( "Unable to begin transition while already in transit" );
				return;
			}
			else if( value == TransitionState.TRANSIT_IN )
				mSink.TransitionIn( interfacePos );
			else if( value == TransitionState.TRANSIT_OUT )
				mSink.TransitionOut();
		}
	}
	public bool inTransition
	{
		get
		{
			return transitState != TransitionState.IDLE;
		}
	}

	public bool isSetupComplete
	{
		get{return mSetupComplete;}
	}
	
	// From Hintable

	public virtual void DisableElement()
	{
		// Scrolling is stopped before deactivation. A pending swap is then dropped, so the old
		// text stays.
		if( mUrlText.IsRunning )
		{
			mUrlText.Run = false;
			mUrlText.StopRunning();
		}
		gameObject.SetActive( false );
		ClearReplacement();
	}

	public virtual void EnableElement()
	{
		// Reactivates this object and every child.
		GameObjectUtils.SetActiveRecursively( gameObject, true );
	}

	public virtual void OnPresentationActivated()
	{}
	
	public virtual void OnPresentationDeactivated()
	{}
	
	public virtual void OnTransitionEnded( TransitionState prevState )
	{}
	
	public virtual void DestroyElement()
	{}
	
	// new methods
	
	public void RepositionUrl( float overrideZ = float.MaxValue )
	{
		// float.MaxValue means no override. The bottom is then taken just below the prompt subject
		// when a PromptPresentation is active, and below the prompt box area otherwise.
		mTitleBottom = overrideZ;
		if( mTitleBottom == float.MaxValue )
		{
			PromptPresentation pp = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
			float fontScale = MagnetMaker.FridgeHint.BodyTextScale;
			FontHeights sansH = PlayAreaConstants.GetFontHeights( "Sans" );
			if( pp != null )
				mTitleBottom = pp.AbovePromptSubject + sansH.SpaceBelowBaseline( fontScale );
			else
				mTitleBottom = PromptBox.GetAreaBottom()
						+ sansH.SpaceBelowBaseline( fontScale );
		}
		
		// Centres the root on the label box, between mTitleLeft and mUrlLeft. The interface
		// position follows, so a later TRANSIT_IN returns the sink here.
		float leftCenter = 0.5f * (mTitleLeft + mUrlLeft);
		Tx.localPosition = new Vector3( leftCenter,
			                            PlayAreaConstants.instance.MagnetDepth * 0.5f,
		                                mTitleBottom );
		SetInterfacePos( Tx.localPosition );
	}
	
	public void RepositionUrl( HintType ht )
	{
		PromptPresentation pp = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
		float fontScale = MagnetMaker.FridgeHint.BodyTextScale;
		FontHeights sansH = PlayAreaConstants.GetFontHeights( "Sans" );
		// Same placement as above, but the prompt subject is used only when the hint type includes
		// the prompt box.
		if( HintTypeUtils.ContainsPromptBox( ht ) && pp != null )
			mTitleBottom = pp.AbovePromptSubject + sansH.SpaceBelowBaseline( fontScale );
		else
			mTitleBottom = PromptBox.GetAreaBottom()
					+ sansH.SpaceBelowBaseline( fontScale );

		float leftCenter = 0.5f * (mTitleLeft + mUrlLeft);
		Tx.localPosition = new Vector3( leftCenter,
			                            PlayAreaConstants.instance.MagnetDepth * 0.5f,
		                                mTitleBottom );
		SetInterfacePos( Tx.localPosition );
	}
	
	public void Setup( string urlDescription )
	{
		// Cancels any pending swap as well as setting the text; SetupUrlText below leaves a
		// pending swap in place.
		mReplacementText = null;
		mUrlText.text = urlDescription;
	}

	public void SetupUrlText( string urlDescription )
	{
		mUrlText.text = urlDescription;
	}

	public static float UrlTop
	{
		get
		{
			PromptPresentation pp = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
			// Returns 0 when no PromptPresentation is active; otherwise, the prompt subject top
			// plus one full Sans line at body scale.
			if( pp == null )
				return 0f;
			float fontScale = MagnetMaker.FridgeHint.BodyTextScale;
			FontHeights sansH = PlayAreaConstants.GetFontHeights( "Sans" );
			return pp.AbovePromptSubject + sansH.FullHeight * fontScale;
		}
	}

	public static HintUrl CreateInstance( string urlDescription, float overrideZ = float.MaxValue )
	{
		// Builds the tree under the hint icon. The root holds the "URL" label and its white box; a
		// UrlParent child holds the red bar cube and the scrolling text.
		GameObject goTarget = new GameObject();
		goTarget.name = "HintUrl";
		Transform ttxTarget = goTarget.transform;
		ttxTarget.parent = FridgeHintInput.instance.HintIcon.transform;
		HintUrl target = goTarget.AddComponent<HintUrl>();
		target.mTitleLeft = FridgeHintInput.HintPresoBodyLeft;
		target.mUrlRight = FridgeHintInput.HintPresoRight;
		target.mTitleBottom = overrideZ == float.MaxValue ? PromptBox.GetAreaBottom() : overrideZ;
		// A bottom at either float extreme is replaced with 0.
		if( target.mTitleBottom == float.MaxValue || target.mTitleBottom == float.MinValue )
			target.mTitleBottom = 0.0f;
		// Width available for packing the label, from the body left edge to the right edge.
		float rightX = target.mUrlRight - target.mTitleLeft;
		
		float fontScale = MagnetMaker.FridgeHint.BodyTextScale;
		float subfontScale = MagnetMaker.FridgeHint.SmallTextScale;
		
		target.mUrlParent = new GameObject().transform;
		target.mUrlParent.name = "UrlParent";
		target.mUrlParent.parent = ttxTarget;
		
		FontHeights sansH = PlayAreaConstants.GetFontHeights( "Sans" );

		StringBuilder lefover = new StringBuilder();
		HintTextUnit urlNameHUT = new HintTextUnit( MagnetMaker.SansBlack, fontScale, 0,
			                                       PlayAreaConstants.GetFontHeights( "Sans" ));
		DisplayableWord[] words = AnalyzeHintText.GeneratePresentationWords( "URL" );
		urlNameHUT.PackLine( words, rightX, ttxTarget, 0, string.Empty, lefover, false );
		urlNameHUT.PlaceLineFromBottom( words, fontScale, target.mTitleLeft, target.mTitleBottom );
		target.mTitleText = urlNameHUT;
		target.TitleBackground = urlNameHUT.CreateBackgroundBox( ttxTarget );
		target.TitleBackground.renderer.material.color = Color.white;
		urlNameHUT.Text.transform.parent = ttxTarget;
		
		// The red bar begins where the label box ends, so UrlBarWidth is whatever remains up to
		// the right edge.
		target.mUrlLeft = target.mTitleLeft + target.TitleBackground.localScale.x;
		
		Transform ttBackground = GameObject.CreatePrimitive( PrimitiveType.Cube ).transform;
		ttBackground.renderer.material.color = Color.red;
		ttBackground.name = "UrlBackground";
		ttBackground.parent = target.mUrlParent;
		target.TextBackground = ttBackground;
		
		float textHeight = sansH.CharacterHeight( subfontScale );
		// The bar is one small-text line tall plus the default border.
		float backHeight = textHeight + HintTextUnit.DefaultBorder;
		
		Transform ttText = GameObject.Instantiate( MagnetMaker.SansWhite ) as Transform;
		TextMesh tm = ttText.GetComponent<TextMesh>();
		MagnetFadeTextContents mftc = ttText.gameObject.AddComponent<MagnetFadeTextContents>();
		target.mUrlText = mftc;
		ttText.localScale = new Vector3( subfontScale, subfontScale, subfontScale );
		
		target.mTextHeight = textHeight;
		target.mBackHeight = backHeight;
		
		// A zero x scale keeps the bar invisible until UpdateUrlText widens it.
		ttBackground.localScale = new Vector3( 0f, PlayAreaConstants.instance.MagnetDepth, backHeight );
		
		mftc.Text = tm;
		mftc.FallbackSize = new Vector3( 0f, 1f, backHeight );
		mftc.text = urlDescription;
		mftc.PostAwake( true );
		mftc.LeadBorderCoeff = 0.25f;
		mftc.AlignContents( null, TextAnchor.LowerLeft, true );
		mftc.Run = false;
		ttText.parent = target.mUrlParent;

		// Saved before the label moves, so its box can be placed again at the same offset from the
		// text.
		Vector3 backTextDiff = target.TitleBackground.localPosition
				- urlNameHUT.Text.transform.localPosition;
		float centerX = 0.5f * (target.mTitleLeft + target.mUrlLeft);
		float z = target.mTitleBottom + sansH.SpaceBelowBaseline( fontScale );
		ttxTarget.localPosition
			= new Vector3( centerX,
			               PlayAreaConstants.instance.MagnetDepth * 0.5f,
			               z );
		// Left edge of the bar in root-local x. Example: mTitleLeft -4 and mUrlLeft -3 centre the
		// root at -3.5, so mUrlOffset is 0.5.
		target.mUrlOffset = target.mUrlLeft - ttxTarget.localPosition.x;
		float textLeft = 0.5f * HintTextUnit.DefaultBorder;
		// Places the label text at the body left edge in root-local x, inset by half a border.
		float xLeft = target.mTitleLeft - ttxTarget.localPosition.x + textLeft;
		urlNameHUT.Text.transform.localPosition
			= new Vector3( xLeft,
			               PlayAreaConstants.MagnetTextDepth, 
			               sansH.FullHeight * subfontScale * -0.5f );
		target.TitleBackground.localPosition = urlNameHUT.Text.transform.localPosition + backTextDiff;
		ttText.localPosition = new Vector3( 0f, 
		                                   PlayAreaConstants.MagnetTextDepth,
		                                   sansH.FullHeight * subfontScale * -0.5f );
		// The bar shares the label box's z.
		target.TextBackground.localPosition = new Vector3( 0f, 
		                                                  0f,
		                                                  target.TitleBackground.localPosition.z );
		target.SetInterfacePos( ttxTarget.localPosition );
		target.SetupSink();
		// Only from here on does the transitState setter forward requests to the sink; earlier
		// requests were just stored.
		target.mSetupComplete = true;
		
		// Returned inactive; EnableElement reactivates it.
		goTarget.SetActive( false );
		return target;
	}
	
	// Nested types:
	public delegate void OnTap( object userP );
	
	/// <summary>
	/// Seconds to grow the bar from zero to full width, and to shrink it back.
	/// </summary>
	public float ShowTime = 0.2f;
	public float HideTime = 0.15f;
	/// <summary>
	/// Optional tap callback and the value passed to it.
	/// </summary>
	public OnTap TapFunc;
	public object OnTapParams;
	
	// Data
	protected Transform Tx;
	protected GameObject Go;
	// Transition components
	protected TransitionState mAnteTransition;

	protected Transform TitleBackground;
	protected Transform TextBackground;

	// The title bar comes in setup:
	protected HintTextUnit mTitleText;
	protected Transform mUrlParent;
	protected MagnetFadeTextContents mUrlText;
	/// <summary>
	/// Layout values in the hint icon's local space, among them the label and bar left edges, the
	/// bar right edge, the label bottom z, and the bar's left edge relative to the root.
	/// </summary>
	protected float mTitleLeft,
			mTitleZ,
			mUrlLeft,
			mUrlRight,
			mTitleBottom,
			mUrlOffset,
			mTextHeight,
			mBackHeight;
	// animation
	protected float mElapsed;
	/// <summary>
	/// Direction of the bar animation: true grows toward ShowTime, false shrinks toward zero.
	/// </summary>
	protected bool mShowing;
	/// <summary>
	/// Non-null while a swap is pending.
	/// </summary>
	protected string mReplacementText;
	protected Vector3 mInterfacePos;
	protected StandardSinkBase mSink;
	/// <summary>
	/// Set at the end of CreateInstance; until then, transit requests are only stored.
	/// </summary>
	protected bool mSetupComplete;
}
