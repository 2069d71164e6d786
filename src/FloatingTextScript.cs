using UnityEngine;

/// <summary>
/// A 2D floating text script, after the "coins collected" style.
/// </summary>
public class FloatingTextScript : MonoBehaviour
{
	GUIText gt;       /* Text renderer  */
	/* Exposed parameters for tuning */
	public float TextFloatHeight = 100.0f;
	public float Duration = 1.5f;
	

	// Use this for initialization
	void Start ()
	{
		// Requires a GUIText on the same object; without one no animation starts and the object is
		// never destroyed.
		gt = guiText;
		if (gt == null) {
			Debug.LogError("FloatingText script should be attached to a GuiText type object");
			return;
		}
		/* Use an itween to move it up and fade away */
		iTween.ValueTo(gameObject,
			iTween.Hash("from", Vector2.zero,
			            "to", new Vector2(0, TextFloatHeight),
			            "onUpdate", "AnimateGUITextPixelOffset",
			            "easeType", iTween.EaseType.easeOutCubic,
			            "time", Duration
			));
		// The fade runs alongside the rise over the same Duration.
		iTween.ColorTo(gameObject,
			iTween.Hash("a", 0,
			            "time", Duration
			));
		// The extra 0.1 s lets both tweens finish before the object is removed.
		Destroy(gameObject, Duration + 0.1f);
	}

	void AnimateGUITextPixelOffset (Vector2 pixelOffset)
	{
		gt.pixelOffset = pixelOffset;
	}
}
