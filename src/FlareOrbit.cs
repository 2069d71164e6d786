using UnityEngine;

/// <summary>
/// A lens flare that draws the eye to a magnet: it fades in, circles the magnet until EndOrbit,
/// then fades out and disables itself. The orbit is an ellipse just outside the magnet's size.
///
/// Flares are handed out by PlayAreaConstants.Flares.NextFlare; callers may speed the orbit up or
/// slow it down and brighten or dim it through the multipliers.
/// </summary>
public class FlareOrbit : MonoBehaviour
{
    protected FlareState mState = FlareState.INACTIVE;
    public LensFlare Flare;
    public float MaxBrightness = 1f;
    public float FlareInTime = 0.25f;
    public float FlareOutTime = 0.25f;
    public float OrbitTime = 2f;            // seconds for one turn around the magnet
    public float OrbitStartDegrees = 45f;
    public float HeightOffset = 0.1f;
    /// <summary>
    /// How far outside the magnet the orbit runs, as a multiple of its half size.
    /// </summary>
    public float OrbitScale = 1.1f;
    public float OrbitSpeedMultiplier = 1f;
    public float BrightnessMultiplier = 1f;
    public Transform Parent;

    protected Transform mHome;        // where the flare is kept while inactive
    protected Vector2 mRadii;
    protected float mAngle;
    protected float mFade;          // 0 when dark, 1 when fully shown

    public FlareState State { get { return mState; } }

    public void ResetMultipliers()
    {
        OrbitSpeedMultiplier = 1f;
        BrightnessMultiplier = 1f;
    }

    /// <summary>
    /// Circles the magnet of a controller.
    /// </summary>
    public void BeginOrbit(MagnetController mc)
    {
        BeginOrbit(mc.transform, mc.magnetSize);
    }

    /// <summary>
    /// Circles an object of the given size (x wide, z high, in its local space).
    /// </summary>
    public void BeginOrbit(Transform parent, Vector3 size)
    {
        if (parent == null)
        {
            Debug.LogWarning("No parent to orbit");
            EndOrbit();
            return;
        }
        Parent = parent;
        mRadii = new Vector2(size.x * 0.5f * OrbitScale, size.z * 0.5f * OrbitScale);
        mAngle = OrbitStartDegrees * Mathf.Deg2Rad;
        if (mState == FlareState.INACTIVE)
        {
            mHome = transform.parent;
            mFade = 0f;
        }
        mState = FlareState.FLARE_IN;
        transform.parent = Parent;
        transform.localRotation = Quaternion.identity;
        PlaceOnOrbit();
        UpdateBrightness();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Fades the flare out from its current brightness; it then disables itself.
    /// </summary>
    public void EndOrbit()
    {
        if (mState == FlareState.INACTIVE || mState == FlareState.FLARE_OUT)
        {
            return;
        }
        mState = FlareState.FLARE_OUT;
    }

    void Update()
    {
        // The magnet orbited may have been destroyed.
        if (Parent == null && mState != FlareState.INACTIVE)
        {
            ForceEndOrbit();
            return;
        }

        float dt = Time.deltaTime;
        if (mState == FlareState.FLARE_IN)
        {
            mFade = FlareInTime > 0f ? mFade + dt / FlareInTime : 1f;
            if (mFade >= 1f)
            {
                mFade = 1f;
                mState = FlareState.FULL;
            }
        }
        else if (mState == FlareState.FLARE_OUT)
        {
            mFade = FlareOutTime > 0f ? mFade - dt / FlareOutTime : 0f;
            if (mFade <= 0f)
            {
                ForceEndOrbit();
                return;
            }
        }

        mAngle += Mathf.PI * 2f / OrbitTime * OrbitSpeedMultiplier * dt;
        PlaceOnOrbit();
        UpdateBrightness();
    }

    void PlaceOnOrbit()
    {
        float x = mRadii.x * Mathf.Cos(mAngle);
        float z = -mRadii.y * Mathf.Sin(mAngle);
        transform.localPosition = new Vector3(x, HeightOffset, z);
    }

    void UpdateBrightness()
    {
        if (Flare != null)
        {
            Flare.brightness = MaxBrightness * BrightnessMultiplier * mFade;
        }
    }

    /// <summary>
    /// Stops at once: the flare goes dark, returns to where it was kept and disables itself.
    /// </summary>
    public void ForceEndOrbit()
    {
        mState = FlareState.INACTIVE;
        mFade = 0f;
        UpdateBrightness();
        Parent = null;
        transform.parent = mHome;
        gameObject.SetActive(false);
    }
}
