/*
 * Animates a stamp model: Stamp swings it in along a quarter circle onto a target point, iTween
 * shakes it once it lands, then it swings back out and is hidden. The state runs APPEARING,
 * SHAKING, DISAPPEARING, INACTIVE; Update drives only the two swing phases, and the end of shaking
 * arrives through iTween's OnShakeComplete callback. A MessageStampHit is created on landing and a
 * MessageStampRelease when shaking ends.
 */
using UnityEngine;

public class StampAction : MonoBehaviour {
	public enum StampState {
		APPEARING,
		SHAKING,
		DISAPPEARING,
		INACTIVE
	};

	public Transform StampModel;
	public Vector3 ShakeAmountDegrees = new Vector3(2.5f, 2f, 1f);
	public float StampVolume = 0.75f;

	public Vector3 TargetPosition;
	public Vector3 StampSize;
	public float ReleaseSoundDelay = .1f;
	public float StampRotation = -45f;

	public float CircleRadius;
	public float StampShowTime;
	public float StampShakeDelay;
	public float StampUnshowTime;
	public float StampShakeTime;

	private Vector3 mSize;
	private Vector3 mCircleCenter;
	private float mElapsed;
	private StampState mState = StampState.INACTIVE;

	public Vector3 StampScaleSize {
		get { return Vector3.Scale(StampModel.localScale, StampSize); }
	}

	public StampState CurState { 
		get { return mState; }
	}

	public bool isActive {
		get { return mState != StampState.INACTIVE; }
	}

	private void Update() {
		switch (mState) {
		case StampState.APPEARING:
			mElapsed += Time.deltaTime;
			// Progress goes from 0 to 1 over StampShowTime; at 1 the model sits on the target.
			float d = Mathf.Clamp01(mElapsed / StampShowTime);
			PositionStamp(d);
			if (d >= 1) {
				BeginShaking();
			}
			break;

		case StampState.DISAPPEARING:
			mElapsed += Time.deltaTime;
			// Runs the swing backwards, from 1 down to 0, over StampUnshowTime.
			float pot = 1 - (mElapsed / StampUnshowTime);
			pot = Mathf.Clamp01(pot);
			PositionStamp(pot);
			if (pot <= 0) {
				StopStamping();
			}
			break;
		}
	}

	public void Stamp(Vector3 stampTarget) {
		if (isActive) StopStamping();
		CalculateSize();
		// Raised by half the model's scaled height so it sits on the target instead of sinking
		// into it.
		TargetPosition = stampTarget + Vector3.up * mSize.y * .5f;
		GameObjectUtils.SetActiveRecursively(StampModel.gameObject, true);
		BeginStamping();
	}

	public void StopStamping() {
		if (mState == StampState.SHAKING) {
			iTween.Stop(StampModel.gameObject);
		}
		mState = StampState.INACTIVE;
		StampModel.gameObject.SetActive(false);
	}

	private void CalculateSize() {
		mSize = Vector3.Scale(StampSize, StampModel.localScale);
		// A negative radius is replaced, once, by the mean of the play area's width and height.
		if (CircleRadius < 0) {
			CircleRadius = (PlayAreaConstants.playAreaWidth + PlayAreaConstants.playAreaHeight) * .5f;
		}
	}

	private void PositionStamp(float s) {
		// The circle centre lies CircleRadius to the left of the target, so s = 0 puts the model
		// straight above the centre and s = 1 turns it a quarter circle onto the target, while its
		// tilt about Z eases from 90 degrees to 0.
		Quaternion q = Quaternion.Euler(new Vector3(0, 0, s * -90));
		Vector3 rp = q * Vector3.up * CircleRadius;
		StampModel.position = mCircleCenter + rp;
		StampModel.rotation = Quaternion.Euler(new Vector3(0, StampRotation, (1-s) * 90));
	}

	private void BeginStamping() {
		mElapsed = 0;
		mCircleCenter = TargetPosition - Vector3.right * CircleRadius;
		PositionStamp(0);
		mState = StampState.APPEARING;
		// The stamp sound is scheduled with ReleaseSoundDelay as the swing starts.
		PlayOptions opts = new PlayOptions(ReleaseSoundDelay);
		opts.Volume = StampVolume;
		AudioMixer.Play("Stamp", opts);
	}

	private void BeginShaking() {
		new MessageStampHit(this);
		StampModel.position = TargetPosition;
		StampModel.rotation = StampHitRotation;
		mState = StampState.SHAKING;
		iTween.ShakeRotation(StampModel.gameObject, iTween.Hash("amount", ShakeAmountDegrees, "time", StampShakeTime,
			"delay", StampShakeDelay, "oncompletetarget", gameObject, "oncomplete", "OnShakeComplete"));
	}

	public Quaternion StampHitRotation {
		get { return Quaternion.Euler(new Vector3(0, StampRotation, 0)); }
	}

	private void OnShakeComplete() {
		mElapsed = 0;
		mState = StampState.DISAPPEARING;
		new MessageStampRelease(this);
	}
}
