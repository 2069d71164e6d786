/*
 * Types a message into a TextMesh one character at a time, holds it, fades it out, and can destroy
 * itself afterwards. The phase comes only from mElapsed measured against Delay, the typing time,
 * DisplayTime and FadeTime in turn. For example, Delay 1, a 10-character message at 20 characters
 * per second, DisplayTime 2 and FadeTime 1 give typing from 1 to 1.5 s, display until 3.5 s and
 * fading until 4.5 s.
 */
using UnityEngine;

public class TemporaryText : MonoBehaviour {
	public TextMesh Text;
	private Material TextMat;
	public string	Message;
	public float Delay;
	public float CharactersPerSecond;
	public float DisplayTime;
	public float FadeTime;
	public bool DestroyOnCompletion;
	public enum TextState {
		DELAY, APPEAR, DISPLAY, DISAPPEAR, DONE
	};
	
	protected float mAppearTime;
	private float mElapsed;
	private Color mColor;

	public void Show(string message, float cps = -1) {
		Message = message;
		// With cps 0 or below the rate comes from the fridge hint's prompt setting.
		if (cps > 0) {
			CharactersPerSecond = cps;
		} else {
			CharactersPerSecond = MagnetMaker.FridgeHint.PromptLeadCharsPerSec;
		}
		mAppearTime = Message.Length / CharactersPerSecond;
		Text.text = string.Empty;
		mElapsed = 0;
		// TextMat is only set in Start, so before then the colour reset is skipped.
		if (TextMat != null) {
			TextMat.color = mColor;
		}
	}
	
	public TextState State {
		get {
			if (mElapsed < Delay) return TextState.DELAY;
			if (mElapsed < Delay + mAppearTime) return TextState.APPEAR;
			if (mElapsed < Delay + mAppearTime + DisplayTime) return TextState.DISPLAY;
			if (mElapsed < Delay + mAppearTime + DisplayTime + FadeTime) return TextState.DISAPPEAR;
			return TextState.DONE;
		}
	}

	private void Awake() {
		Text.text = string.Empty;
	}

	private void Start() {
		mElapsed = 0;
		TextMat = Text.renderer.material;
		mColor = TextMat.color;
	}

	private void Update() {
		mElapsed += Time.deltaTime;
		switch (State) {
		case TextState.APPEAR:
			UpdateText();
			break;
		case TextState.DISPLAY:
			if (Text.text.Length != Message.Length) {
				Text.text = Message;
			}
			break;
		case TextState.DISAPPEAR:
			if (Text.text.Length != Message.Length) {
				Text.text = Message;
			}
			FadeText();
			break;
		case TextState.DONE:
			if (DestroyOnCompletion) {
				Destroy(gameObject);
			}
			break;
		}
	}

	private void UpdateText() {
		float elapsed = mElapsed - Delay;
		// Whole characters typed so far; the typing sound plays only on frames where that count
		// grows.
		int nc = (int)(elapsed * CharactersPerSecond);
		int oc = Text.text.Length;
		Text.text = Message.Substring(0, nc);
		if (nc > oc) {
			AudioMixer.Play("Type");
		}
	}

	private void FadeText() {
		float elapsed = mElapsed - (Delay + mAppearTime + DisplayTime);
		Asserts.Assert(elapsed >= 0);
		// Alpha falls linearly from 1 to 0 over FadeTime while the original colour is kept.
		float alpha = Mathf.Max(1 - (elapsed / FadeTime), 0);
		TextMat.color = new Color(mColor.r, mColor.g, mColor.b, alpha);
	}
}
