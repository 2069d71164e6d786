using UnityEngine;


/// <summary>
/// Adding this script to an object causes it to present/withdraw on demand
/// Note that the script object must be at the *bottom* of its ancestor hierarchy,
/// so that it can capture all cheldren objects
/// </summary>
public class RetractableElement : MonoBehaviour
{
    public enum RetractAxis
    {
        XAXIS,
        YAXIS,
        ZAXIS
    }
    public enum RetractSign
    {
        POSITIVE,
        NEGATIVE
    }

    //annoying, but we can't serialize properties, so doing this
    public RetractAxis RAxis { get { return mRaxis; } set { mRaxis = value; CalculateWithdrawPos(); } }

    public Transform OwnerTx, ParentTx;
    public RetractSign RSign;

    
    protected RetractAxis mRaxis;
    protected iTween.EaseType MoveEase = iTween.EaseType.linear;

    private bool mInTransit = false;
    private bool mPresented = false;

    private Vector3 mShowPos;
    private Vector3 mWithdrawPos;

    public float RetractTime = FreezerBorderedItem.DEFAULT_INSTRUCTIONS_TIME;
    public float ShowTime = FreezerBorderedItem.DEFAULT_INSTRUCTIONS_TIME;

    public bool Showing
    {
        get
        {
            return mPresented;
        }
        set
        {
            // Assigning the current state does nothing, so no tween is restarted.
            if (value == mPresented)
                return;

            if (value == true)
                this.Present();
            else
                this.Withdraw();

        }
    }

    public bool InTransit  { get { return mInTransit; }}

    public Vector3 WithdrawPos
    {
        get
        {
            // The stored offset is always positive along the axis; the sign flips it so the part
            // slides out on the chosen side.
            return (RSign == RetractSign.POSITIVE) ? mWithdrawPos : -mWithdrawPos;
        }
    }

    // Use this for initialization
    void Start()
    {
       
    }

    //use this to employ this script on any object
    public static RetractableElement CreateRetractableElement(Transform[] children, Transform owner,
        RetractAxis axis, RetractSign sign, bool initRetracted = true)
    {
        Asserts.Assert(children != null);
        Asserts.Assert(owner != null);

        GameObject rego = new GameObject();
        rego.name = "RetractableElement";

        RetractableElement s = rego.AddComponent<RetractableElement>();

        s.OwnerTx = owner;
        s.ParentTx = rego.transform;
        s.ParentTx.parent = owner;
        s.mRaxis = axis;
        s.RSign = sign;

        //move all objects into the new child parent
        foreach (Transform child in children)
        {
            child.parent = s.ParentTx;
        }

        //set child parent to be zero'ed. Children keep their relative orientation and scale, no matter what.
        s.CalculateWithdrawPos();

        s.ParentTx.localRotation = Quaternion.identity;
        s.ParentTx.localScale = Vector3.one;

        if (initRetracted)
            s.ForceRetract();
        else
            s.ForceShow();

        return s;
    }

    /// <summary>
    /// The withdraw offset is the combined child bounds along the axis, so the part moves exactly
    /// its own size; children must already be under ParentTx when this runs.
    /// </summary>
    private void CalculateWithdrawPos()
    {
        Vector3 childSize = InterfaceUtils.CombinedBoundsSizeFromChildren(ParentTx);

        mShowPos = Vector3.zero; //already at zero -> should always be this

        switch (RAxis)
        {
            case RetractAxis.XAXIS:
                mWithdrawPos = Vector3.right * childSize.x;
                break;
            case RetractAxis.YAXIS:
                mWithdrawPos = Vector3.up * childSize.y;
                break;
            case RetractAxis.ZAXIS:
                mWithdrawPos = Vector3.forward * childSize.z;
                break;
            default:
                Asserts.Assert(false);
                break;
        }
    }

    //Destroy elements, with or without the children
    public void DestroyElements(bool destroyChildren)
    {
        if (destroyChildren == false)
        {
            UnparentAllChildren();
        }

        Destroy(gameObject);
    }


    private void UnparentAllChildren()
    {
        Transform[] retractableChildren = new Transform[transform.childCount];

        int i = 0;
        foreach (Transform child in transform)
        {
            // Children are collected into an array first because reparenting while enumerating the
            // transform would change the child list being walked.
            retractableChildren[i] = child;
            ++i;
        }

        //now unparent
        foreach (Transform child in retractableChildren)
        {
          // Setting parent to null moves each child to the scene root, so destroying this object
          // afterwards leaves the children alive.
          child.parent = null;
        }
    }


    // Force Instant Retract
    public void ForceRetract()
    {
        mInTransit = false;
        mPresented = false;

        if (ParentTx == null)
            return;

        ParentTx.localPosition = WithdrawPos;
    }

    // Force Instant Show
    public void ForceShow()
    {
        mInTransit = false;
        mPresented = true;

        if (ParentTx == null)
            return;

        ParentTx.localPosition = mShowPos;
    }

    protected void Present()
    {
        if (ParentTx == null)
            return;

        if (mInTransit && ParentTx != null)
        {
            iTween.Stop(ParentTx.gameObject);
        }

        // The flag is set before the tween starts so that a second call in the same frame stops
        // this tween instead of stacking another.
        mInTransit = true;

        //figure out % end-to-end progress and scale...
        float ShowTimePortion, binSize = (mShowPos - WithdrawPos).magnitude;
        // Progress is the remaining distance over the full travel; for a 2-unit travel with 0.5
        // left, the portion is 0.25.
        ShowTimePortion = (mShowPos - ParentTx.localPosition).magnitude / binSize;
        ShowTimePortion = Mathf.Min(ShowTimePortion, 1);
        // A nearly finished move still takes at least a tenth of the full time: with ShowTime 1
        // and portion 0.25 this gives 0.1 + 0.9 * 0.25 = 0.325 seconds.
        ShowTimePortion = Mathf.Lerp(0.1f * ShowTime, ShowTime, ShowTimePortion);  //just so we are not too fast going in

        mPresented = true;
        iTween.MoveTo(ParentTx.gameObject, iTween.Hash(
            "position", mShowPos, "time", ShowTimePortion,
            "easetype", MoveEase,
            "oncomplete", "OnWithdrawlComplete",
            "oncompletetarget", gameObject,
            "islocal", true));

    }

    protected void Withdraw()
    {
        if (ParentTx == null)
            return;

        if (mInTransit)
        {
            iTween.Stop(ParentTx.gameObject);
        }

        mInTransit = true;

        float RetractTimePortion, binSize = (mShowPos - WithdrawPos).magnitude;

        //figure out % end-to-end progress and scale...
        RetractTimePortion = (ParentTx.localPosition - WithdrawPos).magnitude / binSize;
        RetractTimePortion = Mathf.Min(RetractTimePortion, 1);
        RetractTimePortion = Mathf.Lerp(0.1f * RetractTime, RetractTime, RetractTimePortion); //just so we are not too fast going in

        mPresented = false;
        iTween.MoveTo(ParentTx.gameObject, iTween.Hash(
            "position", WithdrawPos, "time", RetractTimePortion,
            "easetype", MoveEase,
            "oncomplete", "OnPresentComplete",
            "oncompletetarget", gameObject,
            "islocal", true));

    }

    private void OnPresentComplete()
    {
        mInTransit = false;
    }

    private void OnWithdrawlComplete()
    {
        mInTransit = false;
    }
}
