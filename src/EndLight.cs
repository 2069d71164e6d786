using UnityEngine;

/// <summary>
/// A light that flashes at an edge of the freezer when a list bounces against its end. It lights
/// up at once and fades out over FadeTime.
/// </summary>
public class EndLight : MonoBehaviour
{
    /// <summary>
    /// Where the light flashes, against the freezer's left edge.
    /// </summary>
    public enum Place {
        INSIDE_LEFT,
        OUTSIDE_LEFT
    }

    public Light FlashLight;
    public Color FlashColor = Color.white;
    public float FullIntensity = 1.5f;
    public float FadeTime = 0.5f;
    public float Range = 4f;
    public float HeightSh = 5f;      // height above the freezer surface
    public float EdgeOffsetSh = 2f;  // distance from the edge, inside or outside

    protected float mElapsed;

    /// <summary>
    /// A dark end light under parent.
    /// </summary>
    public static EndLight CreateInstance(Transform parent)
    {
        GameObject go = new GameObject("EndLight");
        go.transform.parent = parent;
        EndLight endLight = go.AddComponent<EndLight>();
        endLight.FlashLight = go.AddComponent<Light>();
        endLight.FlashLight.color = endLight.FlashColor;
        endLight.FlashLight.range = endLight.Range;
        endLight.FlashLight.intensity = 0f;
        endLight.mElapsed = endLight.FadeTime;
        return endLight;
    }

    /// <summary>
    /// Moves the light to place, vertically centred on the freezer, and flashes it.
    /// </summary>
    public void Show(Place place)
    {
        float offset = PlayAreaConstants.ShToWorld(EdgeOffsetSh);
        float x = PlayAreaConstants.FreezerSize.Left;
        x += place == Place.INSIDE_LEFT ? offset : -offset;
        float z = (PlayAreaConstants.FreezerSize.Top + PlayAreaConstants.FreezerSize.Bottom) * 0.5f;
        transform.position = new Vector3(x, PlayAreaConstants.ShToWorld(HeightSh), z);
        mElapsed = 0f;
        FlashLight.intensity = FullIntensity;
    }

    void Update()
    {
        if (mElapsed < FadeTime)
        {
            mElapsed += Time.deltaTime;
            float s = Mathf.Clamp01(mElapsed / FadeTime);
            FlashLight.intensity = Mathf.Lerp(FullIntensity, 0f, s);
        }
    }
}
