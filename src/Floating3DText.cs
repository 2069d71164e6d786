using UnityEngine;
using System.Collections;

public class Floating3DText : MonoBehaviour {
	public TextMesh     TextModel;
	public float        TextFloatHeightSh = 20.83333f;
	public float        Duration = 1.0f;
	public float        ScaleFactor = 0.25f;
	public float        InitialDelay = 0.10f;
	public bool         InitDisabled = true;
	public Vector3      FloatDistanceSh = new Vector3(0f, 0f, 10f);
	public bool         EaseBackSpecial = true;
	public iTween.EaseType MoveEase = iTween.EaseType.easeOutQuad;
	public float        PunchScaleDelay = 0.1f;
	public float        PunchScaleTimeCoeff = 0.75f;

	public string text {
		get {
			return TextModel.text;
		}
		set {
			TextModel.text = value;
		}
	}

	void Awake() {
		if (InitDisabled) {
			// The renderer stays hidden through InitialDelay so the text does not appear before
			// its animation starts.
			renderer.enabled = false;
		}
	}

	IEnumerator Start () {
		if (TextModel == null) {
			TextModel = GetComponent<TextMesh>();
			if (!TextModel) {
				Debug.LogError("FloatingText script should be attached to a GuiText type object");
				yield break;
			}
		}

		if (InitialDelay > 0.0f) {
			yield return new WaitForSeconds(InitialDelay);
		}

		if (InitDisabled) {
			renderer.enabled = true;
		}
		/* Use an itween to move it up and fade away */
		Vector3 floatAmount = PlayAreaConstants.ShToWorld(FloatDistanceSh);
		// The alpha holds for the first 65% of Duration and fades over the remaining 35%; with
		// Duration 1.0 the fade starts at 0.65 s and lasts 0.35 s.
		float fadeOffset = 0.65f;
		iTween.ColorTo(gameObject,
			iTween.Hash("a", 0,
			            "time", Duration * (1.0f - fadeOffset),
						"easeType", iTween.EaseType.easeOutCubic,
			            "delay", Duration * fadeOffset
			));
		/* Punch in a nice way, keep in sync with floating */
		Vector3 curScale = transform.localScale;
		iTween.PunchScale(gameObject,
			iTween.Hash("amount", curScale * ScaleFactor,
			            "time", Duration * PunchScaleTimeCoeff,
			            "delay", PunchScaleDelay
			));

		/* We want to ease in and then out over time.  Easing the in just looks
		 * like whentalking raps, but we can do both.  I found the right amount
		 * to mimic accelleration would cause the in-phase to become too pronounced
		 * and look odd.
		 */
		if (EaseBackSpecial) {
			/* Do it most simply myself */
			float elapsed = 0.0f;
			Transform tx = transform;
			Vector3 start = tx.localPosition;
			Vector3 end = start + floatAmount;
			while (elapsed < Duration) {
				yield return new WaitForEndOfFrame();
				elapsed += Time.deltaTime;
				// The clamp keeps s at 1 on the final frame, so the text ends exactly at end
				// before being destroyed.
				float s = Mathf.Min(elapsed / Duration, 1.0f);
				s = EaseInBackSpecial(s);
				tx.localPosition = OutsideLerp(start, end, s);
			}
			Destroy(gameObject);
		} else {
			Destroy(gameObject, Duration + 0.1f);
			iTween.MoveAdd(gameObject,
				iTween.Hash("amount", floatAmount,
			            "easeType", MoveEase,
				        "time", Duration,
				        "space", Space.World
				));
		}
	}

	/* lerp that does not interpolate on [0,1] */
	Vector3 OutsideLerp(Vector3 start, Vector3 end, float s) {
		// Unlike Vector3.Lerp this does not clamp s, so the negative values from the ease push the
		// text below start.
		return start * (1.0f - s) + end * s;
	}

	/* special ease in so that pop animation looks more like pop out */
	float EaseInBackSpecial(float x) {
		// Dips below zero before rising: f(0)=0, its minimum is about -0.107 at x≈0.237, it
		// crosses zero at x≈0.474, and f(1)=1.
		return x * (1.9f * x - 0.9f);
	}
}
