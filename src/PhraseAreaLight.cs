/*
 * Drives a spotlight that follows the selected phrase word and fades its intensity in and out.
 * Area-selection messages set the target and switch the light on, while clear-spotlight and
 * end-game messages drop the target and switch it off. Each frame, Update first aims or moves the
 * light for the current Look mode, then advances the fade timer and applies the intensity. In the
 * two spring modes only the spring body's rigidbody is moved, and the SpringJoint connected to it
 * in Start does the rest.
 */
using UnityEngine;


public class PhraseAreaLight : MonoBehaviour
{
	public Light SpotLight;
	public LookAtType Look = LookAtType.RETAIN_ANGLE_DISTANCE;

	public float RegularTargetDistance;
	public float LaunchTargetDistance;

	public float RegularArcAngle;
	public float LaunchArcAngle = 15.0f;
	public float ArcDistance = 0.2f;
	public float ArcTimeCoeff = 2.0f;

	public Transform SpringBody;
	public Rigidbody SpringRb;
	public SpringJoint Joint;

	public float TurnOnTime = 0.5f;
	public float TurnOffTime = 0.5f;

	private Transform mLightTx = null;
	private FridgePhraseWord mTarget = null;
	private Quaternion mStartingRot;
	public bool AutoComputeTargetDist;


	private float mLightElapsed = 0.0f;
	public float LightIntensity;
	private bool mLightActive = false;

	public bool LightActive
	{
		get { return mLightActive; }
		set 
		{ 
			// Rescales the elapsed time so the fade picks up from the current brightness. For
			// example, with the light on, TurnOnTime 0.5 and elapsed 0.25, the interpolant is 0.5;
			// switching off with TurnOffTime 1 sets elapsed to 0.5, which is still 0.5.
			if(mLightActive != value)
			{
				if(mLightActive)
					mLightElapsed = TurnOffTime * LightIntensityInterpolant;
				else
					mLightElapsed = TurnOnTime * LightIntensityInterpolant;
			}
			mLightActive = value; 
		}
	}
	
	public void ForceLightOff()
	{
		mLightActive = false;
		mLightElapsed = 0.0f;
		UpdateLightIntensity();
	}
	
	public void ForceLightMaxIntensity()
	{
		mLightActive = true;
		mLightElapsed = TurnOnTime;
		UpdateLightIntensity();
	}

	/// <summary>
	/// Stays within 0 to 1 because Update clamps the elapsed time to the active duration.
	/// TurnOnTime and TurnOffTime must be nonzero.
	/// </summary>
	public float LightIntensityInterpolant
	{
		get 
		{ 
			float interp;
			if(mLightActive)
				interp = mLightElapsed / TurnOnTime;
			else
				interp = mLightElapsed / TurnOffTime;
			return interp; 
		}
	}

	private void UpdateLightIntensity()
	{
		SpotLight.intensity = LightIntensityInterpolant * LightIntensity;
	}

	// ------------------- Unity overrides ------------------------

	void Start()
	{
		mLightTx = SpotLight.transform;
		mStartingRot = mLightTx.rotation;
		if(AutoComputeTargetDist) 
			ComputeTargetDistance();
		// Records the authored intensity before Update starts scaling it, so it serves as the peak
		// brightness.
		LightIntensity = SpotLight.intensity;


		// The light only starts on if a selection message has already set a target.
		LightActive = mTarget != null;
		Joint = GetComponent<SpringJoint>();
		SpringRb = SpringBody.rigidbody;
		SpringBody.position = mLightTx.position;
		SpringRb.position = mLightTx.position;
		Joint.connectedBody = SpringRb;
		
		Messenger.Register(typeof (MessagePhraseAreaSelection), gameObject);
		Messenger.Register(typeof (MessageClearPhraseSpotlight), gameObject);
		Messenger.Register(typeof (MessageEndCurrentGame), gameObject);
	}
	
	/// <summary>
	/// Measures the distance from the light to the point where its forward ray meets the y = 0
	/// plane.
	/// </summary>
	private void ComputeTargetDistance()
	{
		Vector3 forwardLightDir = mLightTx.rotation * Vector3.forward;
		Plane pln = new Plane(Vector3.up, 0.0f);
		float dist;
		Vector3 intersectPoint;
		int result = IntrxRayPlane.Intersect(new Ray(mLightTx.position, forwardLightDir), pln, 
		                      out dist, out intersectPoint);
		Asserts.Assert(result >= 0);
		Vector3 relVec = mLightTx.position - intersectPoint;
		RegularTargetDistance = relVec.magnitude;
	}
	
	void Update()
	{
		if(mTarget != null)
			PointAtTarget();

		// Clamping keeps the interpolant in range, even though the fade durations differ.
		if(mLightActive)
			mLightElapsed = Mathf.Clamp(mLightElapsed + Time.deltaTime, 0, TurnOnTime);
		else
			mLightElapsed = Mathf.Clamp(mLightElapsed - Time.deltaTime, 0, TurnOffTime);
		UpdateLightIntensity();
	}

	/// <summary>
	/// Re-enabling the light restarts the fade from darkness.
	/// </summary>
	void OnEnable()
	{
		mLightElapsed = 0.0f;
	}

	// ------------------------------- Messages --------------------------------

	void _PhraseAreaSelection(MessagePhraseAreaSelection msg)
	{
		mTarget = msg.Word;
		LightActive = true;
	}

	void _ClearPhraseSpotlight(MessageClearPhraseSpotlight msg)
	{
		ClearSpotlight();
	}
	void _EndCurrentGame(MessageEndCurrentGame msg)
	{
		ClearSpotlight();
	}

	private void ClearSpotlight()
	{
		mTarget = null;
		LightActive = false;
	}



	// ------------------------------- Targetting methods --------------------------------

	private void PointAtTarget()
	{
		Vector3 targetPos = mTarget.worldPos;

		if(Look == LookAtType.RETAIN_POSITION) // basic
		{
			mLightTx.LookAt(targetPos);
		}
		else if(Look == LookAtType.RETAIN_ANGLE_DISTANCE) // basic to intellitrack transition test
		{
			// Keeps the starting direction and slides the light to stay RegularTargetDistance
			// behind the target, so it moves with the word instead of swivelling.
			Vector3 currForward = mStartingRot * Vector3.forward;

			mLightTx.position = targetPos - (currForward * RegularTargetDistance);
			mLightTx.LookAt(targetPos);
		}
		else if(Look == LookAtType.INTELLITRACK) // basic to intellitrack transition test
		{
			Vector3 currForward = mStartingRot * Vector3.forward;

			mLightTx.position = targetPos - (currForward * RegularTargetDistance);

			// Shifts the aim point left as the word launches. With a magnet width of 3 and t = 1,
			// it moves about 1 unit left.
			Vector3 offs = mTarget.Magnet.magnetWidth * -0.33f * Vector3.right;
			float t = mTarget.LaunchInterpolant;
			Vector3 revisedTarget = targetPos + (offs * t);  
			mLightTx.LookAt(revisedTarget);
		}
		else if(Look == LookAtType.LAUNCH_BASED_DISTANCE)
		{
			Vector3 forward = -Vector3.up;

			float interp = mTarget.LaunchInterpolant;
			float dist = Mathf.Lerp(RegularTargetDistance, LaunchTargetDistance, interp);


			// The body sits straight above the target. With Regular 4, Launch 2 and an interpolant
			// of 0.5, it sits 3 units up.
			SpringRb.position = targetPos - (forward * dist);
		}
		else if(Look == LookAtType.ARCING_LIGHT)
		{
			Vector3 forward = -Vector3.up;
			
			float interp = mTarget.LaunchInterpolant;
			float dist = Mathf.Lerp(RegularTargetDistance, LaunchTargetDistance, interp);
			float arcDist = dist + ArcDistance;
			Vector3 basePos = targetPos - (forward * arcDist);

			float ang = Mathf.Lerp(RegularArcAngle, LaunchArcAngle, interp);
			// Swings the light about the z axis, with an amplitude that grows from RegularArcAngle
			// toward LaunchArcAngle as the word launches.
			ang *= Mathf.Sin(Time.time * ArcTimeCoeff);

			Vector3 toLightDir = Quaternion.AngleAxis(ang, Vector3.forward) * forward;
			Vector3 lightPos = basePos + (toLightDir * ArcDistance);

			SpringRb.position = lightPos;
		}

	}


	public enum LookAtType
	{
		RETAIN_POSITION,
		RETAIN_ANGLE_DISTANCE,
		INTELLITRACK,
		LAUNCH_BASED_DISTANCE,
		ARCING_LIGHT,
		NONE
	}


}
