/*
 * Drives a lens flare that circles a parent transform while it fades in, holds and fades out over
 * ShowTime seconds. BeginOrbit parents and activates it in state FLARE_IN. Each frame, Update
 * advances mOrbitElapsed, sets brightness from the state, applies random flicker and places the
 * flare on its circle. It also steps FLARE_IN to FULL to FLARE_OUT and finally deactivates the
 * object. EndOrbit moves the timeline so the fade-out starts from the current brightness, and
 * disabling the object resets it to INACTIVE.
 */
using UnityEngine;

public class CoinFlare : MonoBehaviour
{
    protected FlareState mState = FlareState.INACTIVE;
    public FlareState DisplayState;
    public Transform Tx;
    public float HeightOffset = 0.1f;
	public float OrbitStartDegrees = 45.0f;
	public float OrbitRadius;
	public float NumOrbits;
	public float ShowTime;
	public float MaxBrightness;
	public bool DoOrbit = true;
    protected float mOrbitElapsed = 0.0f;
	public float FlareInTime;
    public float FlareOutTime;
	public LensFlare Flare;
	public float FlickerPct = 5.0f;
	public Vector2 FlickerRange = new Vector2(0.75f, 0.9f);
    protected float mRadius;
    public Transform Parent;

    public FlareState State { get { return mState; } }

    protected void Start()
    {
        Tx = transform;
    }

    /// <summary>
    /// Runs both when this object is switched off and when a parent goes inactive. In the second
    /// case activeSelf is still true, so the object also switches itself off.
    /// </summary>
    void OnDisable()
    {
        mOrbitElapsed = 0.0f;
        mState = FlareState.INACTIVE;
        if (gameObject.activeSelf)
        {
            ForceEndOrbit();
        }
    }

    /// <summary>
    /// BeginOrbit sets FLARE_IN before SetActive(true), so only an enable that arrives while idle,
    /// such as a parent reactivating, turns the flare straight back off.
    /// </summary>
    void OnEnable()
    {
        if (mState == FlareState.INACTIVE)
        {
            ForceEndOrbit();
        }
    }

    public float TimeInterpolant
    {
        get
        {
            switch (mState)
            {
                case FlareState.INACTIVE:
		            {
			            return 0.0f;
		            }
	            case FlareState.FLARE_IN:
		            {
			            return mOrbitElapsed / FlareInTime;
		            }
	            case FlareState.FLARE_OUT:
		            {
			            return mOrbitElapsed / FlareOutTime;
		            }
	            case FlareState.FULL:
		            {
			            return 1.0f;
		            }
            }

            Asserts.Assert(false);
            return 1.0f;
        }
    }
	
	private void UpdateBrightness(float s)
    {
        Flare.brightness = Mathf.Lerp(0.0f, MaxBrightness, s);
    }
	
	private void Update()
	{
		float pct = 1.0f;
		mOrbitElapsed += Time.deltaTime;
		
		if (mState == FlareState.FLARE_IN || mState == FlareState.FULL)
		{
			// FULL uses the same formula, and the clamp holds it at 1 once elapsed passes
			// FlareInTime.
			pct = Mathf.Clamp(mOrbitElapsed / FlareInTime, 0.0f, 1.0f); 
		}
		else if (mState == FlareState.FLARE_OUT)
		{
			// Fade-out counts down toward ShowTime. With ShowTime 3 and FlareOutTime 1, elapsed
			// 2.5 gives pct 0.5.
			float t = ShowTime - mOrbitElapsed;
			pct = Mathf.Clamp(t / FlareOutTime, 0.0f, 1.0f);
		}
		
		if (FlickerPct > 0.0f)
		{
			// FlickerPct is a per-frame percent chance. A value of 5 gives a 0.05 chance that this
			// frame's brightness is scaled by a random factor in FlickerRange.
			if (UnityEngine.Random.value < FlickerPct * 0.01f)
			{
				pct *= UnityEngine.Random.Range(FlickerRange.x, FlickerRange.y);
		}
		}

		UpdateBrightness(pct);
		if (DoOrbit)
		{
			// The angle sweeps NumOrbits full turns over ShowTime. With a 45 degree start, time
			// zero gives theta = -45 degrees, so x = 0.707r and z = 0.707r, the same point the
			// fixed branch below uses.
			float theta = mOrbitElapsed / ShowTime * Mathf.PI * 2 * NumOrbits;
			theta += Mathf.Deg2Rad * -OrbitStartDegrees;
			float newX = mRadius * Mathf.Cos(theta);
			float newZ = -mRadius * Mathf.Sin(theta);
			Vector3 pos = new Vector3(newX, HeightOffset, newZ);
			Tx.localPosition = pos;
		}
		else
		{
			float theta = OrbitStartDegrees * Mathf.Deg2Rad;

			float newX = mRadius * Mathf.Cos(theta);
			float newZ = mRadius * Mathf.Sin(theta);
			Vector3 pos = new Vector3(newX, HeightOffset, newZ);
			Tx.localPosition = pos;
		}
			
		if (mState == FlareState.FLARE_IN)
		{
			if (mOrbitElapsed >= FlareInTime)
			{
				mState = FlareState.FULL;
			}
		}
		else if (mState == FlareState.FULL)
		{
			// FULL ends FlareOutTime before ShowTime so the fade-out reaches zero exactly at
			// ShowTime.
			if (mOrbitElapsed >= ShowTime - FlareOutTime)
			{
				mState = FlareState.FLARE_OUT;
			}
		}
		else if (mState == FlareState.FLARE_OUT)
		{
			if (mOrbitElapsed >= ShowTime)
			{
				ForceEndOrbit();
			}
		}
        DisplayState = mState;
    }
	
	public void BeginOrbit(Transform parent, float radius)
	{
		if (parent == null)
		{
			Debug.LogWarning("No parent to orbit");
			EndOrbit();
			return;
		}

		Parent = parent;
        mState = FlareState.FLARE_IN;
        mOrbitElapsed = 0.0f;
        // The caller's radius is scaled by OrbitRadius, and the flare positions in Update are
        // local to Parent.
        mRadius = radius * OrbitRadius;
        // At elapsed 0 in FLARE_IN this gives brightness 0, so the flare appears dark and then
        // brightens.
        UpdateBrightness(TimeInterpolant);
        transform.parent = Parent;
        gameObject.SetActive(true);
        mOrbitElapsed = 0;
	}
	
	public void EndOrbit()
	{
		if (mState == FlareState.INACTIVE || mState == FlareState.FLARE_OUT)
		{
			return;
		}
		
		float t = TimeInterpolant;
		// Starts fade-out from current brightness: half-bright at FlareOutTime 1 leaves 0.5s
		// before ShowTime, since the fade measures from ShowTime.
		mOrbitElapsed = ShowTime - FlareOutTime * t;
		mState = FlareState.FLARE_OUT;
	}
	
	public void ForceEndOrbit()
	{
        // Deactivation triggers OnDisable, which resets the elapsed time and state.
        gameObject.SetActive(false);
    }
}
