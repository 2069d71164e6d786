using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MagnetFadeTextContents for scrolling ticker text on magnets:
/// 
/// Also see:
/// MagnetTextContents for simple magnet text contents
/// ColoredBox and ColoredMagnet for the magnet itself
/// MagnetController for the magnet logic
/// </summary>
public class MagnetFadeTextContents : MagnetTextContents
{
	/// <summary>
	/// Acts as "no fallback size set"; SetText and AlignContents skip scroll setup while x is still
	/// float.MaxValue and there is no parent magnet.
	/// </summary>
	public Vector3 FallbackSize = float.MaxValue * Vector3.one; // WARNING bounds for fallback case where text is not parented to a magnet at setup stage

	private float mStartingScale;
	public float StartingScale {
		get {
			return mStartingScale;
		}
		
		set {
			mStartingScale = value;
			// Cached reciprocal so shader values can be divided by the starting scale; a zero
			// scale gives an infinite reciprocal.
			rStartingScale = 1.0f / mStartingScale;
		}
	}
	
	public float Width {
		get {
			if (ParentMagnet == null) {
				return FallbackSize.x; 
			} else {
				return ParentMagnet.magnetWidth;
			}
		}
	}
	
	private float mStartingSize;             // calculated maximum Text dimension
	private float rStartingScale;
	private Material TextMaterial;	// Shader Material
	private Transform Tx;
	private Renderer Rend;
	private float mScrollLeft;                // world offscreen to the left
	private float mScrollRight;               // world offscreen to the right
	protected bool mRunning = false;		  //	we have called iTween
	private float mScrollInterval = -1;       // dependent on length of text
	public float ScrollPause = 2f;            // seconds of pause between scrolls
	public float ScrollInOutTime = 0.5f;      // seconds for self to scroll into view/out of view
	public float ScrollPixelsPerSecond = 120; // width of text scroll
	public float LeadBorderCoeff = 1;         // border multiplier at text lead-in
	public float TrailBorderCoeff = 3;        // border multiplier at text trail-off
	public bool ShouldScroll = true;          // debug ability to disable scrolling
	public bool Run = true;					  // true, otherwise shut down state machine on next update

	/// <summary>
	/// Returns the bounds of the box plus the text.
	/// </summary>
	/// <returns>The bounds.</returns>
	public override Bounds GetBounds()
	{
		Bounds bounds = Rend.bounds;
		float width = ParentMagnet == null ? FallbackSize.x : ParentMagnet.magnetWidth;
		bounds.extents = new Vector3( Mathf.Min(bounds.extents.x, width), bounds.extents.y, bounds.extents.z);

		return bounds;
	}
	
	/// <summary>
	/// Sets the parent.
	/// </summary>
	/// <param name="mag">Mag.</param>
	public override void SetParent(MagnetController mag)
	{
		// Reparent the text
		Tx.parent = mag.transform;
		base.SetParent(mag);
		if (mAnchor != TextAnchor.MiddleCenter)
		{
			CalculateScrollBounds();

			NeutralizeAlignment();
		}
	}

	// Defines possible 'neutral' positions for this peculiar text object that requires iTween movement

	/// <summary>
	/// Neutrals the alignment.
	/// </summary>
	public enum NeutralAlignment
	{
		LEFT,
		RIGHT,
		NONE
	}

	/// <summary>
	/// Gets the align.
	/// </summary>
	/// <value>The align.</value>
	public NeutralAlignment Align {
		get {
			if (mAnchor == TextAnchor.LowerLeft)
			{
				return NeutralAlignment.LEFT;
			} else if (mAnchor == TextAnchor.LowerRight) {
				return NeutralAlignment.RIGHT;
			} else {
				return NeutralAlignment.NONE;
			}
		}
	}

	/// <summary>
	/// Gets the scroll interval.
	/// </summary>
	/// <value>The scroll interval.</value>
	public float ScrollInterval {
		get {
			return mScrollInterval;
		}
	}

	/// <summary>
	/// Gets the scroll cycle time.
	/// </summary>
	/// <value>The scroll cycle time.</value>
	public float ScrollCycleTime {
		get {
			return 0;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is running.
	/// </summary>
	/// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
	public bool IsRunning {
		get {
			return mRunning;
		}
	}
	
	/// <summary>
	/// Gets the speed of the scroll.
	/// </summary>
	/// <value>The length of the scroll.</value>
	public float scrollSpeedWorld {
		get {
			return PlayAreaConstants.PxWidthToWorld(ScrollPixelsPerSecond);
		}
	}
	

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// Adjust the magnet text positioning to neutral, and start scrolling
		if (mAnchor != TextAnchor.MiddleCenter)
		{
			Asserts.Assert(!mRunning);
			NeutralizeAlignment();
			BeginScrolling();
		}
	}

	/// <summary>
	/// Stops the running.
	/// </summary>
	public void StopRunning()
	{
		if (mRunning)
		{
			iTween.Stop(Text.gameObject);
			mRunning = false;
		}
	}

	/// <summary>
	/// End our animation if we had one.
	/// </summary>
	void OnDisable()
	{
		StopRunning();
	}
	
	/// <summary>
	/// Initializes the position.
	/// </summary>
	/// <param name="localPos">Local position.</param>
	public override void InitializePosition(Vector3 localPos)
	{
		Tx.localPosition = localPos;
	}

	/// <summary>
	/// Neutrals the alignment.  First, we make ourselves neutral as far as Unity is concerned.
	/// Once we're neutral, we set up the bounds and extents for the shader.
	/// </summary>
	public void NeutralizeAlignment()
	{
		PositionTextToLeftBound();

		ConfigureBoundsAndExtents();
	}
	
	/// <summary>
	/// Calculates the scroll bounds.
	/// </summary>
	public void CalculateScrollBounds()
	{
		Asserts.Assert(gameObject.activeInHierarchy);
		float border = BorderOffset;
		float width = Width;
		// Uses the diagonal of the renderer bounds as the text length, so a tall glyph box makes
		// the length a little larger than the pure width.
		float halfLength = Rend.bounds.size.magnitude * 0.5f; // half of total text length = half of hypotenuse = half of radius
		
		// in units - the scroll bounds to use for lhs and rhs
		mScrollLeft = width * -0.5f + border;
		// Right scroll bound leaves the trail border (times TrailBorderCoeff) plus the full text
		// length, so the text's tail stops inside the tile.
		mScrollRight = width * 0.5f - border * TrailBorderCoeff - halfLength * 2;
		
		float speed = scrollSpeedWorld;
		
		// note: Scroll interval is used to trigger refreshes of the contents according to how long
		// they take to scroll once.
		mScrollInterval = ScrollDistance / speed;
	}
	
	/// <summary>
	/// Positions the text to left bound.
	/// </summary>
	private void PositionTextToLeftBound()
	{
		Tx.localPosition = new Vector3( mScrollLeft, Tx.localPosition.y, Tx.localPosition.z );
	}

	/// <summary>
	/// Initializes the starting values.
	/// </summary>
	public void InitStartingValues()
	{
		mStartingSize = Rend.bounds.size.magnitude;
	}
	
	/// <summary>
	/// Configures the bounds and extents.  Different reference frames require different bounds.
	/// When scrolling, we care about the bounds relating to scroll solving for the lead-in and lead-out fade.
	/// When neutral, we care about bounds solving for prelimiting the left scroll fade.
	/// </summary>
	public void ConfigureBoundsAndExtents()
	{
		float border = BorderOffset;               // distance to magnet borders
		float width = Width;
		
		// Must run before the bounds are computed below, since rStartingScale converts world
		// widths into the text's local units for the shader.
		StartingScale =  Tx.localScale.x;
		
		// this method is used by a method that gets called prior to the text being assigned (unfortunately).  however
		// we have enough data to determine this if required.
		if (mStartingSize == 0)
		{
			mStartingSize = Rend.bounds.size.magnitude;
		}
		
		// Bounds run from the left edge to the right edge less half a border; fade extents are the
		// lead and trail borders, all divided by the starting scale.
		ConfigureBoundsAndExtents( new Vector2( width * -0.5f, width * 0.5f - border * 0.5f) * rStartingScale, new Vector2( border * LeadBorderCoeff * rStartingScale, border * TrailBorderCoeff * rStartingScale));
	}
	
	/// <summary>
	/// Configures the bounds and extents.
	/// </summary>
	/// <param name="b">The bounds.</param>
	/// <param name="e">The fade extents.</param>
	private void ConfigureBoundsAndExtents( Vector2 b, Vector2 e)
	{
		TextMaterial.SetVector("_Bounds", new Vector4( b.x, b.y, 0, 0));
		TextMaterial.SetVector("_FadeExtent", new Vector4( e.x, e.y, 0, 0 ));
	}

	/// <summary>
	/// Reconfigures the fallback bounds.
	/// </summary>
	/// <param name="sz">Size.</param>
	/// <param name="b">The bounds.</param>
	public void ReconfigureFallbackBounds(Vector3 sz, Vector2 b)
	{
		FallbackSize = sz;
		// Only the bounds are rescaled here; the fade extents keep whatever
		// ConfigureBoundsAndExtents last set.
		TextMaterial.SetVector("_Bounds", new Vector4( b.x * rStartingScale, b.y * rStartingScale, 0, 0));
	}

	/// <summary>
	/// Goes through the entire startup sequence to scroll the text.
	/// </summary>
	public void BeginScrollingWithSetup()
	{
		StopRunning();

		// This could have changed since Awake (called when magnet spawned)
		InitStartingValues();

		CalculateScrollBounds();
		// Position reset comes after the bounds, because it moves the text to the newly computed
		// mScrollLeft.
		NeutralizeAlignment();

		Run = true;
	
		CheckShouldScroll();
		BeginScrolling();
	}
	
	/// <summary>
	/// Checks should scroll.
	/// </summary>
	public void CheckShouldScroll()
	{
		// Only unparented text decides here; with a parent, ShouldScroll keeps its current value.
		if (ParentMagnet == null)
		{
            float width = Width;
            // 4 px of extra leeway
            float extraSpace = PlayAreaConstants.PxWidthToWorld(4f);
            Vector3 size = Text.renderer.bounds.size;
            float length = size.magnitude;
            if (length + extraSpace < width)
            {
                ShouldScroll = false;
            }
            else
            {
                ShouldScroll = true;
            }
		}
	}
	
	// distance of scroll
	protected float ScrollDistance {
		get {
			float distance = Mathf.Abs(mScrollRight - mScrollLeft);
			// Never scroll less than a third of the width, even when the left and right bounds
			// nearly coincide for text that barely overflows.
			distance = Mathf.Max(distance, Width * 0.333f);
			return distance;
		}	
	}

	/// <summary>
	/// Begins the scrolling with a Pause then scrolling left one ScrollInterval, then
	/// begins out scroll to get the object outside the PlayBound.
	/// </summary>
	public void BeginScrolling()
	{
		if (Run && ShouldScroll)
		{
			mRunning = true;
			float pause = ScrollPause;
			// First leg: wait ScrollPause, then move left by ScrollDistance linearly over
			// ScrollInterval; completion chains to BeginScrollOut.
			iTween.MoveAdd(gameObject, iTween.Hash("amount", new Vector3( -ScrollDistance, 0, 0 ), "delay", pause, "time", mScrollInterval, "easetype", iTween.EaseType.linear, "oncomplete", "BeginScrollOut"));
		}
		else
		{
			mRunning = false;
		}
	}

	/// <summary>
	/// Begins the scroll out.
	/// </summary>
	void BeginScrollOut()
	{
		if (!Run)
		{
			mRunning = false;
			return;
		}
		// small amount of velocity is present at the end
		float flushLeft = Width * -0.5f;
		float scrollLeft = flushLeft - mStartingSize;
		// Distance to carry the text fully past the left edge, plus extra travel for
		// ScrollInOutTime at scroll speed so the ease-in does not appear to stall.
		float delOut = scrollLeft - mScrollRight + scrollSpeedWorld * ScrollInOutTime;
		
		// The onupdate nudge adds a constant leftward step each update on top of the eased move.
		iTween.MoveAdd(gameObject, iTween.Hash("amount", new Vector3( delOut, 0, 0 ), "time", ScrollInOutTime, "easetype", iTween.EaseType.easeInCubic, "oncomplete", "BeginScrollIn", "onupdate", "AddInitialVelocity"));
	}
	
	/// <summary>
	/// Adds the initial velocity.  this is to provide enough velocity during interpolation to have
	/// the initial movement still progress.
	/// </summary>
	void AddInitialVelocity()
	{
		// Uses the fixed timestep, not the frame time, so the nudge per update does not depend on
		// frame rate.
		float vel = -scrollSpeedWorld * Time.fixedDeltaTime;
		Tx.localPosition = new Vector3( Tx.localPosition.x + vel, Tx.localPosition.y, Tx.localPosition.z );
	}

	/// <summary>
	/// Begins the scroll in.
	/// </summary>
	void BeginScrollIn()
	{
		if (!Run)
		{
			mRunning = false;
			return;
		}
		float flushRight = Width * 0.5f;
		float halfLength = mStartingSize * 0.5f;
		float startPosition = flushRight + halfLength;
		// Start just past the right edge but never left of the tile centre.
		startPosition = Mathf.Max(startPosition, 0);
		Tx.localPosition = new Vector3(startPosition, Tx.localPosition.y, Tx.localPosition.z);
		// The loop closes by calling BeginScrolling again, which checks Run and ShouldScroll
		// before another pass.
		iTween.MoveTo(gameObject, iTween.Hash("x", mScrollLeft, "islocal", true, "time", ScrollInOutTime, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "BeginScrolling"));
	}
	
	/// <summary>
	/// Sets the text.  The Contents class is changed out during SetText if required.
	/// </summary>
	/// <param name="str">String.</param>
	public override void SetText(string str)
	{
		Text.text = str;

		// if parent magnet is null, we scroll only for maximum size magnet case
		if (ParentMagnet != null || FallbackSize.x != float.MaxValue)
		{
			bool changedOut = false;
			// every set text we check if we're too small.
			if ( !mInitialSetup && ParentMagnet != null)
			{
				float border;
				if (ParentMagnet != null)
				{
					border = MagnetTextContents.GetBorder(ParentMagnet.Behavior);
				}
				else
				{
					border = PlayAreaConstants.PxWidthToWorld(3f);
				}
				Vector3 size = Text.renderer.bounds.size;
				float length = size.magnitude;
				// Fits again with room to spare: swap to plain text; this component is destroyed,
				// so nothing below may scroll it.
				if (length + border < Width)
				{
					changedOut = true;
					Run = false;
					ReplaceWithStandardText();
				}
			}
			
			// configure
			if (gameObject.activeInHierarchy)
			{
				CheckShouldScroll();		  // do we need to scroll this?
				
				// if the text was written before we were activated, don't do anything (otherwise calls to CalculateScrollBounds() will fail).
				// not sure if this will ever be a problem
				
				if (!changedOut)
				{
					if (ParentMagnet)
					{
						ParentMagnet.OnContentsAssigned();
					}
					if (mAnchor != TextAnchor.MiddleCenter)
					{
						CalculateScrollBounds();
						NeutralizeAlignment();
						if (!mInitialSetup)
						{
							// Only text changes after the first one restart the animation; the
							// first SetText only positions.
							StartCoroutine(RestartScrolling());
						}
					}
				}
			}
		}

		mInitialSetup = false;
	}
	
	/// <summary>
	/// Replaces with standard text magnet contents so that the text no longer scrolls.
	/// </summary>
	protected void ReplaceWithStandardText()
	{
		Asserts.Assert(ParentMagnet != null);
		StopRunning();

		MagnetTextContents mtc = Text.gameObject.AddComponent<MagnetTextContents>();
		mtc.Text = Text;
		mtc.text = Text.text;

		// The shared renderer material is switched back to the plain text shader before this
		// component is destroyed.
		TextMaterial.shader = Shader.Find("GUI/3D Text Shader");
		
		ParentMagnet.contents = mtc;
		mtc.AlignContents(ParentMagnet.Behavior, TextAnchor.LowerRight, true);
		// Disabled until destroyed at frame end, so an activation before then does not move the
		// plain text to the scroll start.
		enabled = false;
		Destroy(this);
	}
	
	/// <summary>
	/// Restarts the scrolling.  We have to destroy and create a new animation
	/// because the start location was designed for a length text object.
	/// </summary>
	protected IEnumerator RestartScrolling()
	{
		if (mRunning)
		{
			StopRunning();
			// Two frame ends give iTween time to drop the stopped tween before a new one starts on
			// the same object.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			BeginScrolling();
		}
	}

	/// <summary>
	/// Aligns the contents.
	/// </summary>
	/// <param name="mag">Mag.</param>
	/// <param name="align">Align.</param>
	/// <param name="overrideAlignment">overrideAlignment.</param>
	public override void AlignContents(MagnetBehavior mag, TextAnchor align, bool overrideAlignment)
	{
		ColoredMagnet magnet = mag as ColoredMagnet;
		// Fade text always lays out left-anchored whatever align is asked for, so the scroll maths
		// can assume a left start.
		mAnchor = TextAnchor.LowerLeft;
		if (magnet != null)
		{
			AlignContentsMagnet(magnet, align, overrideAlignment);
		}
		else
		{
			AlignContentsBoxFallback(mag as ColoredBox, align, overrideAlignment);
		}
		
		if (ParentMagnet != null || FallbackSize.x != float.MaxValue)
		{
			// Determine new scroll bounds now that we're parented
			CalculateScrollBounds();
			
			NeutralizeAlignment();
		}
	}
		
	/// <summary>
	/// Aligns the contents magnet.
	/// </summary>
	/// <param name="mag">Mag.</param>
	/// <param name="align">Align.</param>
	/// <param name="overrideAlignment">overrideAlignment.</param>
	public override void AlignContentsMagnet(ColoredMagnet mag, TextAnchor align, bool overrideAlignment)
	{
		Text.anchor = TextAnchor.LowerLeft;
		Transform nm = Text.transform;
		
		float height = mag.magnetHeight;
		
		// how far the text is from the magnet bounds
		mBorderOffset = height * mag.magnetColorRatio * 0.4f;  
		float border = mBorderOffset;

		// Move the text by the lower of the two boxes
		float offset = height * -0.5f + height * mag.magnetColorRatio;

		FontHeights heights = PlayAreaConstants.GetFontHeights(Text);

		float descender = heights.SpaceBelowBaseline(nm.localScale.x);

		float drop = offset - descender;
		
		float lhs = mag.magnetWidth * -0.5f + border;
        nm.localPosition = new Vector3(lhs, PlayAreaConstants.MagnetTextDepth, drop);
	}
	
	/// <summary>
	/// Aligns the contents box fallback.  Sometimes we don't want to use a magnet as the parent.
	/// </summary>
	/// <param name="box">Box.</param>
	/// <param name="align">Align.</param>
	/// <param name="overrideAlignment">overrideAlignment.</param>
	public override void AlignContentsBoxFallback(ColoredBox box, TextAnchor align, bool overrideAlignment)
	{
		Text.anchor = TextAnchor.LowerLeft;
		Transform nm = Text.transform;
		
		float height = box == null ? FallbackSize.z : box.height;
		
		// how far the text is from the magnet bounds
		mBorderOffset = height * 0.333f * 0.4f;  
		float border = mBorderOffset;
		
		float localScaleX = nm.localScale.x;
		
		// Move the text by the lower of the two text offsets
		float offset = height * -0.5f;
		
		FontHeights heights = PlayAreaConstants.GetFontHeights(Text);
		float descender = heights.SpaceBelowBaseline(localScaleX);
		float xHeight = heights.XHeight(localScaleX);
		float vertShift = (height - xHeight) * 0.5f;
		float drop = offset + (vertShift - descender);
		
		float lhs = Width * -0.5f + border;
		nm.localPosition = new Vector3(lhs, PlayAreaConstants.MagnetTextDepth, drop);		
	}
	
	/// <summary>
	/// To be called instead of Awake so that the parameters can be copied, and also
	/// the shader's shared material can be set to this object's material.
	/// </summary>
	/// <remarks>
	/// it may be prefered to copy the material because of the alpha progress parameter
	/// per-instance.  Currently, we don't do this because the alpha is just adjusted per
	/// frame, rather than based on an init value + increment.
	/// </remarks>
	public void PostAwake(bool adoptCommonScrollParameters = true)
	{
		Rend = Text.renderer;
		// Reading material gives this renderer its own material instance, so shader values set
		// later do not leak to other texts.
		TextMaterial = Rend.material;
		Tx = Text.transform;
		if (adoptCommonScrollParameters)
		{
			TextMagnetParams tmp = MagnetMaker.TextMagParams;
			ScrollPause = tmp.ScrollPause;
			ScrollInOutTime = tmp.ScrollInOutTime;
			ScrollPixelsPerSecond = tmp.ScrollPixelsPerSecond;
		}
		// Shader swap must follow caching the material, since every later SetVector/SetFloat
		// targets it.
		TextMaterial.shader = Shader.Find("Custom/ScrollingTickerText");
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// it is pretty rare that an unpositioned text magnet will need to scroll, since they
		// all need to know their size, and thereby their Width in the Magnet system, but if we
		// are in fact placed in this scene rather than via prefab instance, we can possibly scroll
		// immediately when started only if we are actually positioned in the scene.
		if (mScrollInterval > 0)
		{
			BeginScrolling();
		}
		else
		{
			Debug.LogWarning(string.Format("{0} FadeText not initialized for scrolling", text));
		}
	}

	// set inverse offset based on text placement
	void OnWillRenderObject() {
		// Feeds the current x offset, in unscaled units, to the shader each render so the fades
		// follow the moving text.
		TextMaterial.SetFloat("_InverseOffset", Tx.localPosition.x * rStartingScale );
	}

		
}
