using UnityEngine;

// Assumes that the text itself is a TextMesh...
public class ColoredBoxText : MonoBehaviour {
	// Text we use to label the bin.
	public TextMesh Text;
    public object UserData; // assign or access this on demand, for different systems.

    /// <summary>
    /// These are the renderer's world-space bounds, not local ones.
    /// </summary>
    public virtual Bounds GetBounds() {
        return Text.renderer.bounds;
    }

	// Text must assign this (only way to know the heights are right)
	public virtual void InitializePosition(Vector3 localPos) {
		Text.transform.localPosition = localPos;
	}

	public virtual string text { get { return Text.text; } set { SetText(value); } }

	// Call this AFTER X position and SCALE are set.
	public virtual void AlignContents(ColoredBox box, TextAnchor align, bool overrideAlignment) {
		// When the alignment is not overridden, the anchor already set on the TextMesh decides the
		// placement.
		if (overrideAlignment) {
			Text.anchor = align;			
		}
		else {
			align = Text.anchor;
		}

		Transform tx = Text.transform;
		float magnetHeight = box.height;
		// The side margin is 40% of a third of the box height. For example, height 3 gives a
		// margin of 0.4.
		float betweenMargin = (magnetHeight * .333f) * .4f;
		
		// Note: This only works if the mesh bounds are the SAME height for ALL values, which must be done to resize the font.
		float xScale = tx.localScale.x;  // to convert the mesh heights to local ones...

		// The text is positioned in the box's local space, with the box centred on zero, so its
		// bottom edge is at -height/2.
		float boxBBoxBottom = magnetHeight * -.5f;
		FontHeights textHeights = PlayAreaConstants.GetFontHeights(Text);
		float bboxCharBottomAboveBaseline = textHeights.SpaceBelowBaseline(xScale);
		float charHeight = textHeights.XHeight(xScale);
		
		// The x-height is centred vertically in the box. For example, with height 3 and x-height
		// 1, this gives 1 above the bottom edge.
		float centerBBoxAroundX = (magnetHeight - charHeight) * .5f;
		
		// Subtracting the space below the baseline moves the text's bounding box so that its
		// baseline, not its lowest pixel, sits under the centred x-height.
		float localYPos = boxBBoxBottom + (centerBBoxAroundX - bboxCharBottomAboveBaseline);
		
		if (align == TextAnchor.LowerLeft) {
			float localX = (box.width * -.5f) + betweenMargin;
			// The vertical offset goes into local z and the fixed text depth into local y,
			// matching the box mesh's axes.
			tx.localPosition = new Vector3 (localX, PlayAreaConstants.MagnetTextDepth, localYPos);
		}
		else if (align == TextAnchor.LowerCenter) {
			tx.localPosition = new Vector3 (0, PlayAreaConstants.MagnetTextDepth, localYPos);
		}
		else if (align == TextAnchor.LowerRight) {
			float localX = (box.width * .5f) - betweenMargin;
			tx.localPosition = new Vector3 (localX, PlayAreaConstants.MagnetTextDepth, localYPos);
		}
		else {
			// Only the three lower anchors are handled. Any other anchor logs an error and throws.
			Debug.LogError("Only middle anchor types are supported.  No support for " + align);
			throw new System.NotImplementedException();
		}
	}

	public virtual void SetText(string text) {
		Text.text = text;
	}
}
