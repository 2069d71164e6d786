using UnityEngine;

/// <summary>
/// The X drawn on a freezer magnet after a wrong guess. It sits at Center and grows from
/// nothing to FinalScale over DrawTime.
/// </summary>
public class DrawnX : MonoBehaviour
{
    public Vector3 Center;
    public Vector3 FinalScale = Vector3.one;
    public float DrawTime = 0.25f;

    protected float mElapsed;

    void OnEnable()
    {
        mElapsed = 0f;
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        transform.localPosition = Center;
        if (mElapsed < DrawTime)
        {
            mElapsed += Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.zero, FinalScale, Mathf.Clamp01(mElapsed / DrawTime));
        }
        else
        {
            transform.localScale = FinalScale;
        }
    }
}
