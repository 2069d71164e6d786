using UnityEngine;

/////This script allows an object to smoothly appear/disappear by changing its scale
/// note this script is designed to work on objects without a Rigidbody but maybe
/// make it work for when one is added later as well
/// 
public class ScaleAppearDisappear : MonoBehaviour
{
    public float AppearTime; //time it takes to dis/appear

    public Transform Tx;

    public bool DeactivateOnDisappearance; //activate to deactivate the object once it disappears

    public Vector3 DisappearScale = Vector3.zero;
    public Vector3 AppearScale = Vector3.one;


    private float mElapsed;
    private bool mShowing;

    public bool Showing
    {
        get
        {
            return mShowing;
        }
        set
        {
            mShowing = value;
        }
    }

    /// <summary>
    /// True whenever any part of the appear animation has run, including while it is shrinking
    /// away.
    /// </summary>
    public bool PartialShowing
    {
        get
        {
            return mElapsed > 0;
        }
    }


    //when forcing, we just make it not animate
    public void ForceAppear()
    {
        mShowing = true;
        // Elapsed is set to the end of the range, so Update sees nothing left to animate.
        mElapsed = AppearTime;
        Tx.localScale = AppearScale;
    }
    public void ForceDisappear()
    {
        mShowing = false;
        mElapsed = 0;
        Tx.localScale = DisappearScale;

        if (DeactivateOnDisappearance)
            gameObject.SetActive(false);
    }



    // Use this for initialization
    void Awake()
    {
        if (Tx == null)
            Tx = transform;
    }


    // Update is called once per frame
    void Update()
    {
        //animate while the target scale has not been reached
        if ((Showing && mElapsed < AppearTime) || (!Showing && mElapsed > 0))
        {
            mElapsed += Showing ? Time.deltaTime : -Time.deltaTime; //get elapsed time in a required direction
            // Clamping stops overshoot on the last frame; with AppearTime 0.5 and elapsed 0.52,
            // the scale lands exactly on AppearScale.
            mElapsed = Mathf.Clamp(mElapsed, 0, AppearTime); //keep within range

            // With AppearTime zero, the first condition never holds when showing, so this division
            // is only reached while hiding with positive elapsed time.
            float coeff = mElapsed / AppearTime; //progress

            Tx.localScale = Vector3.Lerp(DisappearScale, AppearScale, coeff); //altered scale
        }

        // Checked every frame, so an object that starts hidden with this flag set turns itself off
        // on its first Update.
        if (DeactivateOnDisappearance && !Showing && mElapsed <= 0)
            gameObject.SetActive(false);
    }
}
