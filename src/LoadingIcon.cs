/*
 * Animates a loading icon. It grows in, then loops a fading cooldown and a scale puff while its
 * Smoke child pulses through SubPuffs smaller puffs, and on hide it shrinks and deactivates. Every
 * loop checks the shared mViewState, so writing that field is how Show, Hide and OnDisable end or
 * redirect the running coroutines. Activation runs OnEnable, which resets the scale and starts the
 * two loops by name so they can later be stopped by name. An optional Text unit types in during
 * the growth and deletes during the shrink. CreateIcon instantiates, positions, configures and
 * registers a new icon.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class LoadingIcon : TransitionInterfaceElement {
	
	public Transform MagnetBase;
	public Transform Pipe;
	
	public Transform Smoke;
	/// <summary>
	/// Shared by every icon; CreateIcon fills it from an icon's Magnet.magnetSize while it is still
	/// zero.
	/// </summary>
	static Vector3 sIconSize;
	public static Vector3 IconSize { get { return sIconSize; } }
	
	public bool ShowBackground = false;
	
	public float PuffInterval;
	public float NormalScale;
	public float PuffScale;
	
	public float CooldownInterval;
	
	public int SubPuffs;
	public float SubPuffScale;
	public float SmokeScale;
	
	Material SmokeMaterial;
	
	public float ShowDelay;
	public float ShowTime;
	public float HideTime;
	
	public HintTextUnit Text;
	
	GameObject mGo;
	
	protected MenuComponent.ViewState mViewState;
	

	protected override void Awake() {
		base.Awake();
		mGo = gameObject;
		
		// Reading renderer.material gives this renderer its own material instance, so the alpha
		// writes below change only this icon's smoke.
		SmokeMaterial = Smoke.renderer.material;
	}
	
	protected override void Start() {
		base.Start();
	}
	
	void OnEnable() {
		transform.localScale = Vector3.zero;
		// Base smoke scale is chosen so that a sub-puff peak returns the smoke to its size on
		// enable: localScale.x 2 with SubPuffScale 1.25 gives 1.6, and 1.6 × 1.25 = 2.
		SmokeScale = Smoke.localScale.x/SubPuffScale;
		
		mViewState = MenuComponent.ViewState.ARRIVING;
		renderer.enabled = ShowBackground;
		if (Text != null) {
			Text.Text.gameObject.SetActive(true);
		}
		
		// start visibility animation
		StartCoroutine( "DoPuffUpdate" );
		StartCoroutine( "DoSmokeUpdate" );
	}
	
	void OnDisable() {
		// stop animation
		StopCoroutine( "DoPuffUpdate" );
		StopCoroutine( "DoSmokeUpdate" );
		
		// NOT_VIEWING lets the next Show pass its HiddenOrDepart check.
		mViewState = MenuComponent.ViewState.NOT_VIEWING;
		if (Text != null) {
			Text.Text.gameObject.SetActive(false);
		}
	}
		
		// ** DATA INTERCHANGE **
	
	public void SetInterfacePos(Vector3 p) {
		mInterfacePos = p;
	}
	public override string InSoundName { get { return string.Empty; } }
	public override string OutSoundName { get { return string.Empty; } }
	public override float InSoundLeadTime { get { return 0f; } }
	public override float OutSoundLeadTime { get { return 0f; } }

	public MenuComponent.ViewState ViewState { 
		get { return mViewState; }
		set { mViewState = value; }
	}
	public bool IsShowing { get { return mGo.activeInHierarchy; } }
	
	
		// ** METHODS **
	public void Show() {
		// Calls made while arriving or already visible do nothing.
		if (HiddenOrDepart) {
			if (mGo.activeInHierarchy) {
				StartCoroutine( DoShow() );
			} else {
				// An inactive object cannot run the show coroutine, so it is activated directly.
				mViewState = MenuComponent.ViewState.ARRIVING;
				// Activation runs OnEnable, which starts the animation at once without waiting
				// ShowDelay.
				GameObjectUtils.SetActiveRecursively( mGo, true );
			}
		}
	}
	public bool ShowOrArrive { get { return
			mViewState == MenuComponent.ViewState.VIEWING || 
			mViewState == MenuComponent.ViewState.ARRIVING; } }
	public void Hide() {
		if (ShowOrArrive) {
			if (gameObject.activeInHierarchy) {
				StartCoroutine( DoHide() );
			}
			else {
				mViewState = MenuComponent.ViewState.NOT_VIEWING;
			}
		}
	}
	public bool HiddenOrDepart { get { return 
			mViewState == MenuComponent.ViewState.NOT_VIEWING ||
			mViewState == MenuComponent.ViewState.DEPARTING; }}
	
	protected IEnumerator DoShow() {
		mViewState = MenuComponent.ViewState.ARRIVING;
		
		// A Hide during this delay sets DEPARTING, so neither branch below runs and the show is
		// dropped.
		yield return new WaitForSeconds(ShowDelay);
		
		if (!IsShowing && mViewState == MenuComponent.ViewState.ARRIVING ) {
			// show the object
			GameObjectUtils.SetActiveRecursively( mGo, true );
		}
		else if (IsShowing && mViewState == MenuComponent.ViewState.ARRIVING ) {
			// still active from an interrupted hide, so restart the animation
			StopCoroutine( "DoPuffUpdate" );
			StopCoroutine( "DoSmokeUpdate" );
			StartCoroutine( "DoPuffUpdate" );
			StartCoroutine( "DoSmokeUpdate" );
		}
		
	}
	
	protected IEnumerator DoHide() {
		mViewState = MenuComponent.ViewState.DEPARTING;
		float t = 0;
		// Shrinking starts from the current scale, so a hide in mid-puff starts from the puffed
		// size.
		float startScale = Tx.localScale.x;
		
		bool updateTyping = (Text != null);
		if (updateTyping) {
			Text.BeginDeleting( MagnetMaker.FridgeHint.PromptLeadCharsPerSec );
		}
		
		while (mViewState == MenuComponent.ViewState.DEPARTING && t < HideTime) {
			t+= Time.deltaTime;
			// s falls from 1 to 0: with HideTime 0.5 and t 0.2, alpha is 0.6 and scale is 0.6 ×
			// startScale.
			float s = 1f-Mathf.Min( t / HideTime ,1f);
			
			// change transparency 
			SmokeMaterial.color = new Color(1,1,1,s);
		
			
			// change size
			float scale = s*startScale;
			Tx.localScale = new Vector3(scale, scale, scale );
		
			if (updateTyping) {
				Text.UpdateDeleting( Time.deltaTime );
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		// A Show during the shrink moves the state off DEPARTING, which ends the loop early and
		// keeps the object active.
		if (mViewState == MenuComponent.ViewState.DEPARTING) {
			mGo.SetActive(false);
		}
	}
	
	
	IEnumerator DoPuffUpdate() {
		
		float t=0;
		mViewState = MenuComponent.ViewState.VIEWING;
		
		bool updateTyping = (Text != null);
		if (updateTyping) {
			Text.BeginTyping( MagnetMaker.FridgeHint.PromptLeadCharsPerSec );
		}
		
		// In the growth phase, alpha and scale rise together: at t = ShowTime/2 both are at half,
		// so the scale is NormalScale/2.
		while (t<ShowTime && mViewState == MenuComponent.ViewState.VIEWING) {
			t+=Time.deltaTime;
			float s = Mathf.Min(t/ShowTime, 1f);
			
			// change transparency 
			SmokeMaterial.color = new Color(1,1,1,s);
		
			
			// change size
			float scale = s*NormalScale;
			Tx.localScale = new Vector3(scale, scale, scale );
			
			
			if (updateTyping) {
				Text.UpdateTyping( Time.deltaTime );
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		if (Text != null) {
			// Typing updates continue only while Text still reports typing, and once they stop
			// they stay off for this coroutine.
			updateTyping &= Text.isTyping;
		}
		
		while (mViewState == MenuComponent.ViewState.VIEWING) {
			
			// set to normal scale
			Tx.localScale = new Vector3(NormalScale, NormalScale, NormalScale );
			
			// cool down
			t=0;
			while (t<CooldownInterval && mViewState == MenuComponent.ViewState.VIEWING) {
				yield return new WaitForEndOfFrame();
				t+=Time.deltaTime;
				
				// Dividing by 0.95 × CooldownInterval lets s reach 1 early, and 1 − √s drops alpha
				// fast: with CooldownInterval 1, t 0.2375 gives s 0.25 and alpha 0.5, and alpha is
				// 0 from t 0.95.
				float s = Mathf.Min(t/(CooldownInterval*0.95f), 1f);
				
				// set instructions text and final cloud transparency almost immediately
				SmokeMaterial.color = new Color(1,1,1,1-Mathf.Sqrt(s));
				if (updateTyping) {
					Text.UpdateTyping( Time.deltaTime);
					updateTyping &= Text.isTyping;
				}
				
			}
		
			// puff
			t=0;
			while (t<PuffInterval && mViewState == MenuComponent.ViewState.VIEWING) {
				yield return new WaitForEndOfFrame();
				t+=Time.deltaTime;
				
				float s = Mathf.Min(t/PuffInterval, 1f);
				
				// change transparency 
				SmokeMaterial.color = new Color(1,1,1,s);
				
				// flash puff
				s *= 2f;
				if (s<1) {
					float scale = Mathf.Lerp( NormalScale, PuffScale, s);
					Tx.localScale = new Vector3(scale, scale, scale );
				}
				else {
					s-=1f;
					float scale = Mathf.Lerp( PuffScale, NormalScale, s);
					Tx.localScale = new Vector3(scale, scale, scale );
				}
				
				if (updateTyping) {
					Text.UpdateTyping( Time.deltaTime );
					updateTyping &= Text.isTyping;
				}
			}
		}
		
	}
	
	IEnumerator DoSmokeUpdate() {
		float t=0;
		// The state is checked only between cycles, so a cycle that has begun always runs its full
		// CooldownInterval.
		while (mViewState == MenuComponent.ViewState.ARRIVING || mViewState == MenuComponent.ViewState.VIEWING ) {
			t=0;
			while (t<CooldownInterval) {
				yield return new WaitForEndOfFrame();
				t+=Time.deltaTime;
				
				float s = Mathf.Min(t/CooldownInterval, 1f);
				// Each of SubPuffs sub-cycles grows the smoke to SmokeScale × SubPuffScale and
				// back: with SubPuffs 3 and CooldownInterval 1.5, t 0.25 gives s 0.5 and s1 1.0,
				// the first sub-puff's peak.
				s *= SubPuffs;
				float s1 = s-Mathf.Floor(s);
				s1 *= 2f;
				
				if (s1<1f) {
					float scale = Mathf.Lerp( 1, SubPuffScale, s1);
					Smoke.localScale = new Vector3(SmokeScale*scale, SmokeScale*scale, SmokeScale*scale);
				}
				else {
					float scale = Mathf.Lerp( SubPuffScale, 1f, s1-1f);
					Smoke.localScale = new Vector3(SmokeScale*scale, SmokeScale*scale, SmokeScale*scale);
				}
				
			}
		}
		
	}
	
	
		// ** INPUT HANDLING (unused) **
	public override bool BeginHold(FingerHoldNotifier notifier) { return true; }
	public override void EndHold(FingerHoldNotifier notifier, bool fingerDown) { return; }
	public override bool Tap(FingerHoldNotifier notifier) { return false; /* no currently implemented tap action */}
	public override bool IsTapped(){ return false; }	
	
	public override Collider _Collider {
		get {
			return Go.collider;
		}
	}
	protected override void SetupSink() {
		// Configures the inherited sink with the fridge geometry and half the magnet size as
		// extents, with this icon in both target slots; with no sink it asserts.
		if (mSink != null) {
			mSink.Setup(PlayAreaConstants.instance.FridgeGeometry,
				this,
				Magnet.magnetSize * 0.5f, 
				FridgeFreezerInput.instance.FridgeSinkParams,
				0f, this);
		}
		else Asserts.Assert(false);
	}
	
	public static LoadingIcon CreateIcon() {
		Transform newTransform = Instantiate( MagnetMaker.FridgeHint.InstructionPromptPrefab ) as Transform;
		GameObject go = newTransform.gameObject;
		LoadingIcon icon = go.GetComponent<LoadingIcon>();
		
		// Without FridgeHintInput.Icons, the prefab's position is kept and the interface position
		// is left as it was.
		if (FridgeHintInput.Icons != null) {
			newTransform.localPosition = FridgeHintInput.Icons.InstructionPromptPosition;
			icon.mInterfacePos = FridgeHintInput.Icons.InstructionPromptPosition;
		}
		
		if (IconSize.sqrMagnitude == 0) {
			sIconSize = icon.Magnet.magnetSize;
		}

		icon.SetupSink();
		// Marked complete only after the sink is configured.
		icon.mSetupComplete = true;
		
		// Registered on the tap layer, even though Tap here always returns false.
		FridgeFreezerInput.MakeInteractive(icon, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
		
		return icon;
	}
	
}
