using UnityEngine;

/// <summary>
/// A tappable box with a check in it, such as the story viewer's replay-puzzles box. A tap ticks
/// or unticks it and sends MessageCheckboxChanged with BoxType. It grows in to FinalScale when
/// enabled, and DoScaleOut shrinks it away and disables it.
/// </summary>
public class Checkbox : GestureReceiver
{
    public string BoxType = "ReplayPuzzles";
    public GameObject CheckGo;              // the check, shown while ticked
    public Vector3 Center;
    public Vector3 FinalScale = Vector3.one;
    public float ScaleTime = 0.25f;

    protected bool mTapped;
    protected bool mShowing;
    protected bool mScalingOut;
    protected float mElapsed;

    /// <summary>
    /// Whether the box is ticked. Setting it only changes the check; a tap also sends the message.
    /// </summary>
    public bool Tapped {
        get { return mTapped; }
        set {
            mTapped = value;
            if (CheckGo != null) {
                CheckGo.SetActive(value);
            }
        }
    }

    /// <summary>
    /// True from enabling until the box has scaled out.
    /// </summary>
    public bool Showing {
        get { return mShowing; }
    }

    void Start()
    {
        FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
    }

    void OnEnable()
    {
        mShowing = true;
        mScalingOut = false;
        mElapsed = 0f;
        transform.localScale = Vector3.zero;
        Tapped = mTapped;
    }

    public void DoScaleOut()
    {
        if (!mScalingOut) {
            mScalingOut = true;
            mElapsed = 0f;
        }
    }

    public override void ReceiveTap(int fingerIndex, Vector2 fingerPos)
    {
        if (!mShowing || mScalingOut) {
            return;
        }
        Tapped = !mTapped;
        new MessageCheckboxChanged(BoxType);
    }

    void Update()
    {
        transform.localPosition = Center;
        mElapsed += Time.deltaTime;
        float s = ScaleTime > 0f ? Mathf.Clamp01(mElapsed / ScaleTime) : 1f;
        if (mScalingOut) {
            transform.localScale = Vector3.Lerp(FinalScale, Vector3.zero, s);
            if (s >= 1f) {
                mScalingOut = false;
                mShowing = false;
                gameObject.SetActive(false);
            }
        } else {
            transform.localScale = Vector3.Lerp(Vector3.zero, FinalScale, s);
        }
    }
}
