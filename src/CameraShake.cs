/*
 * Shakes the camera on this object with iTween, taking the distance and time from one of four
 * violence presets. mShaking makes it ignore new requests until OnShakeComplete clears the flag.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour 
{
	public float MildShakeDistance = 0.25f;
	public float NormalShakeDistance = 0.6f;
	public float StrongShakeDistance = 1.0f;
	public float ViolentShakeDistance = 2.0f;

	public float MildTime = 0.25f;
	public float NormalTime = 0.4f;
	public float StrongTime = 0.6f;
	public float ViolentTime = 0.7f;

	public enum ShakeViolence{MILD, NORMAL, STRONG, VIOLENT}

	private bool mShaking = false;

	Camera mTarget;

	public bool isShaking{get{return mShaking;}}

	void Awake()
	{
		mTarget = camera;
        Asserts.Assert(mTarget);
    }

	void StopShaking()
	{
		mShaking = true; //Shake will call OnShakeComplete ;
		iTween.Stop(mTarget.gameObject, "ShakePosition");
	}

	public void StartShaking(ShakeViolence violence, float delay)
	{
		// Overlapping requests are dropped, not queued.
		if (mShaking)
			return;

		float distance, time;

		switch (violence)
		{
			case ShakeViolence.MILD: distance = MildShakeDistance; time = MildTime; break;
			case ShakeViolence.NORMAL: distance = NormalShakeDistance; time = NormalTime; break;
			case ShakeViolence.STRONG: distance = StrongShakeDistance; time = StrongTime; break;
			case ShakeViolence.VIOLENT: distance = ViolentShakeDistance; time = ViolentTime; break;
			default:
                Debug.LogError("Unknown violence " + violence);
                return;
		}

		mShaking = true;

		// The shake direction is a random unit vector scaled by the preset distance; NORMAL gives
		// a 0.6 amount over 0.4 seconds after the delay.
		iTween.ShakePosition(mTarget.gameObject, iTween.Hash(
			"amount", Random.onUnitSphere * distance,
			"delay", delay,
			"time", time,
			"oncompletetarget", gameObject,
			"oncomplete", "OnShakeComplete"
			));
	}

	void OnShakeComplete()
	{
		mShaking = false;
	}
}
