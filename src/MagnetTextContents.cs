using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Magnet text contents:
/// 
/// Also see:
/// MagnetController for the magnet logic
/// </summary>
public class MagnetTextContents : MonoBehaviour, MagnetContents
{
	public TextMesh Text;
	public MagnetController ParentMagnet;
	public object UserData;
	protected float mBorderOffset = 0;
	/// <summary>
	/// Reference wrapper so FlipText can take an optional colour, since Color is a struct with no
	/// null.
	/// </summary>
	public class FlipColorSetter {
		public Color FlipColor = Color.black;
		public FlipColorSetter(Color c) {
			FlipColor = c;
		}
	}
	
	protected TextAnchor mAnchor = TextAnchor.MiddleCenter; // default
	/// <summary>
	/// True until the first SetText, which skips the size check so initial setup never swaps
	/// component types.
	/// </summary>
	protected bool mInitialSetup = true;                     // default
	
	/// <summary>
	/// Returns the bounds of the box plus the text.
	/// </summary>
	/// <returns>The bounds.</returns>
	public virtual Bounds GetBounds()
	{
		return Text.renderer.bounds;
	}

	/// <summary>
	/// Initializes the position.
	/// </summary>
	/// <param name="localPos">Local position.</param>
	public virtual void InitializePosition(Vector3 localPos)
	{
		Text.transform.localPosition = localPos;
	}

	/// <summary>
	/// Gets or sets the text.
	/// </summary>
	/// <value>The text.</value>
	public virtual string text
	{
		get
		{
			return Text.text;
		}
		set 
		{
			SetText(value);
		}
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether the magnet's contents are grayed out - i.e.
	/// there was an error or similar.
	/// </summary>
	/// <value><c>true</c> if grayed out; otherwise, <c>false</c>.</value>
	public virtual bool GrayedOut {
		get {
			return false;
		}
		set {			
		}
	}
		
	/// <summary>
	/// Sets the parent.
	/// </summary>
	/// <param name="mag">Mag.</param>
	public virtual void SetParent(MagnetController mag)
	{
		ParentMagnet = mag;
		if (mag)
		{
			mag.OnContentsAssigned();
		}
	}
	
	/// <summary>
	/// Aligns the contents.
	/// </summary>
	/// <param name="mag">Mag.</param>
	public virtual void AlignContents(MagnetBehavior mag, TextAnchor align, bool overrideAlignment)
	{
		ColoredMagnet magnet = mag as ColoredMagnet;
		mAnchor = overrideAlignment ? align : Text.anchor;
		if (magnet != null)
		{
			AlignContentsMagnet(magnet, align, overrideAlignment);
		}
		else
		{
            AlignContentsBoxFallback(mag as ColoredBox, align, overrideAlignment);
        }
	}

	/// <summary>
	/// Gets the border offset, given a MagnetController
	/// </summary>
	/// <value>The border offset.</value>
	public float BorderOffset {
		get {
			return mBorderOffset;
		}
	}
		
	/// <summary>
	/// Gets the border, given a MagnetController.
	/// </summary>
	/// <returns>The border.</returns>
	/// <param name="mb">Mb.</param>
	public static float GetBorder(MagnetBehavior mb)
	{
        ColoredMagnet magnet = mb as ColoredMagnet;
        if (magnet == null)
        {
            return GetBorder(mb as ColoredBox);
        }
        else
        {
            return GetBorder(magnet);
        }
	}
	
	/// <summary>
	/// Gets the border given a ColoredMagnet instance.
	/// </summary>
	/// <returns>The border.</returns>
	/// <param name="mag">Mag.</param>
	public static float GetBorder(ColoredMagnet mag)
	{
	    // Border is 40% of the coloured band's height; e.g. height 1 with ratio 0.25 gives 0.1.
	    return mag.magnetHeight * mag.magnetColorRatio * 0.4f;		
	}

	/// <summary>
	/// Gets the border given a ColoredBox instance.
	/// </summary>
	/// <returns>The border.</returns>
	/// <param name="mag">Mag.</param>
	public static float GetBorder(ColoredBox box)
	{
	    // Boxes have no colour ratio, so a fixed third of the height stands in for it: height 1
	    // gives about 0.133.
	    return box.height * 0.333f * 0.4f;		
	}

	/// <summary>
	/// Aligns the contents magnet by parenting ourselves relative to a ColoredMagnet instance.
	/// </summary>
	/// <param name="mag">Mag.</param>
    /// <param name='align'>Align.</param>
    public virtual void AlignContentsMagnet(ColoredMagnet mag, TextAnchor align, bool overrideAlignment)
	{
        if (overrideAlignment)
        {
            Text.anchor = align;
        }
        else
        {
            // Without override, the anchor already on the TextMesh decides the placement and align
            // is ignored.
            align = Text.anchor;
        }
		Transform nm = Text.transform;
		
		float height = mag.magnetHeight;
		
		// how far the text is from the magnet bounds
		mBorderOffset = GetBorder(mag);
		float border = mBorderOffset;

		// Move the text by the lower of the two boxes
		float offset = height * -0.5f + height * mag.magnetColorRatio;

		FontHeights heights = PlayAreaConstants.GetFontHeights(Text);

		float descender = heights.SpaceBelowBaseline(nm.localScale.x);

		// Lowers by the descender so the baseline, not the glyph bottom, sits on the band edge.
		float drop = offset - descender;
		
        switch (align)
        {
        case TextAnchor.LowerLeft:
		    float lhs = mag.magnetWidth * -0.5f + border;
		    nm.localPosition = new Vector3(lhs, PlayAreaConstants.MagnetTextDepth, drop); 
		    break;
        case TextAnchor.LowerCenter:
		    // width is irrelevant
		    nm.localPosition = new Vector3(0, PlayAreaConstants.MagnetTextDepth, drop);
		    break;
        case TextAnchor.LowerRight:
		    float rhs = mag.magnetWidth * 0.5f - border;
		    nm.localPosition = new Vector3(rhs, PlayAreaConstants.MagnetTextDepth, drop); 
		    break;
        default:
		    throw new NotSupportedException("Only lower anchor types are supported.  No support for " + align);
		}
	}

	/// <summary>
	/// Aligns the contents box fallback by parenting ourselves relative to a ColoredBox instance.
	/// </summary>
	/// <param name="box">Box.</param>
	/// <param name="align">Align.</param>
    public virtual void AlignContentsBoxFallback(ColoredBox box, TextAnchor align, bool overrideAlignment)
	{
        if (overrideAlignment)
        {
            Text.anchor = align;
        }
        else
        {
            align = Text.anchor;
        }
        Transform nm = Text.transform;
		
		float height = box.height;
		
		// how far the text is from the magnet bounds
        mBorderOffset = GetBorder(box);
		float border = mBorderOffset;

        float localScaleX = nm.localScale.x;

        // Move the text by the lower of the two text offsets
		float offset = height * -0.5f;
		
		FontHeights heights = PlayAreaConstants.GetFontHeights(Text);
		float descender = heights.SpaceBelowBaseline(localScaleX);
		float xHeight = heights.XHeight(localScaleX);
		float vertShift = (height - xHeight) * 0.5f;
		// Centres the x-height vertically in the box, then corrects for the descender.
		float drop = offset + (vertShift - descender);
		
        switch (align)
        {
        case TextAnchor.LowerLeft:
		    float lhs = box.width * -0.5f + border;
		    nm.localPosition = new Vector3(lhs, PlayAreaConstants.MagnetTextDepth, drop); 
		    break;
        case TextAnchor.LowerCenter:
		    // width is irrelevant
		    nm.localPosition = new Vector3(0, PlayAreaConstants.MagnetTextDepth, drop);
		    break;
        case TextAnchor.LowerRight:
            float rhs = box.width * 0.5f - border;
		    nm.localPosition = new Vector3(rhs, PlayAreaConstants.MagnetTextDepth, drop); 
		    break;
        default:
		    Debug.LogError("Only lower anchor types are supported.  No support for " + align);
		    throw new NotSupportedException("Only lower anchor types are supported.  No support for " + align);
		}
	}
	
	/// <summary>
	/// Gets the parent magnet.
	/// </summary>
	/// <value>The parent magnet.</value>
	public MagnetController magnet {
		get {
			return ParentMagnet;
		}
	}
	
	
	/// <summary>
	/// Flips the text, which automatically changes the text after half of timeToFlip.
	/// Simply sets the magnet rotation to zero after the timer is complete.
	/// </summary>
	/// <param name='replacementText'>Replacement text.</param>
	/// <param name='timeToFlip'>Time to flip.</param>
    public bool FlipText(string replacementText, float timeToFlip, FlipColorSetter colorSetter = null)
	{
		if (ParentMagnet != null)
		{
			// No flip while the magnet is leaving; returns false and the text stays unchanged.
			if (ParentMagnet.transitState != TransitionState.TRANSIT_OUT)
			{
				float delayHalf = timeToFlip * 0.5f;
				// Text swaps halfway, when the magnet is edge-on, so the change is hidden.
				StartCoroutine(UpdateText(delayHalf, replacementText, colorSetter));
		
				HintTextMagnet htm = ParentMagnet.GetComponent<HintTextMagnet>();
				// Only hint magnets reset rotation when the flip completes; others rely on the
				// full 360 turn ending at rest.
				if (htm != null)
				{
					iTween.RotateAdd(ParentMagnet.gameObject, iTween.Hash(
						"x" , 360,
						"time", timeToFlip,
						"space", Space.Self,
						"easeType", iTween.EaseType.easeInOutQuad,
						"oncomplete", "OnFlipTextComplete",
						"oncompletetarget",this.gameObject
						));
				}
				else
				{
					iTween.RotateAdd(ParentMagnet.gameObject, iTween.Hash(
						"x" , 360,
						"time", timeToFlip,
						"space", Space.Self,
						"easeType", iTween.EaseType.easeInOutQuad
						));
				}
	            return true;
			}
		}
		else
		{
			Debug.LogWarning(string.Format("{0} => {1} NO PARENT MAGNET", text, replacementText));
			float delayHalf = timeToFlip * 0.5f;
			// Without a parent the text still changes after the delay but nothing rotates, and
			// false is returned.
			StartCoroutine(UpdateText(delayHalf, replacementText, colorSetter));
		}
        return false;
	}
	
	/// <summary>
	/// called after FlipText to reset the magnet
	/// </summary>
	void OnFlipTextComplete()
	{
		// Rotation is not reset while another transition is still moving the magnet.
		if (ParentMagnet != null && ParentMagnet.inTransition == false)
		{
			ParentMagnet.transform.localRotation = Quaternion.identity;
		}
	}

    /// <summary>
    /// Updates the text and color after delay.
    /// </summary>
    /// <returns>The text.</returns>
    /// <param name="delay">Delay.</param>
    /// <param name="replacementText">Text to set after delay.</param>
    /// <param name="colorSetter">Optional color to set after delay.</param>
    IEnumerator UpdateText( float delay, string replacementText, FlipColorSetter colorSetter )
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        // Goes through the text property, so a subclass SetText, including its size checks, runs
        // here.
        text = replacementText;
        if (colorSetter != null)
        {
            Text.renderer.material.color = colorSetter.FlipColor;
        }
    }

	/// <summary>
	/// Sets the text.
	/// </summary>
	/// <param name="text">Text.</param>
	public virtual void SetText(string text)
	{
		Text.text = text;
		if (ParentMagnet != null)
		{
			bool changedOut = false;
			// every set text we check if we're too small.
			if ( !mInitialSetup )
			{
				float border = MagnetTextContents.GetBorder(ParentMagnet.Behavior);
				Vector3 size = Text.renderer.bounds.size;
				float length = size.magnitude;
				// Too long for the tile: swap to scrolling text. Note the strict > here against <
				// in the fade class, so an exact fit stays put.
				if (length + border > ParentMagnet.magnetWidth)
				{
					changedOut = true;
					ReplaceWithFadeText();
				}
			}
			if (!changedOut)
			{
				ParentMagnet.OnContentsAssigned();
			}
		}
		
		mInitialSetup = false;
	}
	
	/// <summary>
	/// Replaces with fade text - in the case that the text is larger than the width allocated for it.
	/// </summary>
	protected void ReplaceWithFadeText()
	{
		MagnetFadeTextContents mtc = Text.gameObject.AddComponent<MagnetFadeTextContents>();
		mtc.Text = Text;
		// Set before PostAwake, so the fade component's SetText runs with mInitialSetup still true
		// and skips its own swap check.
		mtc.text = Text.text;
		mtc.PostAwake();

		ParentMagnet.contents = mtc;
		// Realigns with the old anchor after the parent's contents point at the new component;
		// this one is destroyed at frame end.
		mtc.AlignContents(ParentMagnet.Behavior, mAnchor, true);
		Destroy(this);
	}
		
}
