/*
 * Runs one heart through an entrance animation, then removes it either by hooking it out or by
 * breaking it into pieces that fall away. Breakup swaps the whole model under HeartTx for a prefab
 * of pieces, whose HeartBreakupOrder gives the release sequence. Update then releases a few pieces
 * one at a time (the stagger), and releases the rest spread over BreakupDuration. Each released
 * piece becomes a FallingHeartPiece and reports back through OnPieceDestroyed. OnFallApart fires
 * when every piece has reported or when a hook-out tween ends, and the entrance callbacks clear
 * isIntroducing. Reset restores a whole heart so the cycle can repeat, which AutoBreakup does by
 * itself.
 */
using UnityEngine;

public class FallApartHeart : MonoBehaviour
{
    public delegate void OnActionComplete(FallApartHeart heart);
    public event OnActionComplete OnFallApart;
    public event OnActionComplete OnHookIn;
    /// <summary>
    /// Counts pieces reported gone by OnPieceDestroyed; reaching totalPieces marks the breakup
    /// done.
    /// </summary>
    private int mDestroyCount;
    /// <summary>
    /// Holds the whole heart until Breakup, then the container whose children are the pieces.
    /// </summary>
    public Transform HeartTx;
    public Transform WholeHeartPrefab;
    public Transform BreakupHeartPrefab;
    public float BreakupDuration = 0.6f;
    public float StaggerDuration = 0.2f;
    public int FromCenterRotations = 0;
    public bool AutoBreakup = false;
    public int HeartIndex;    
    
    private bool mIsBroken = false;
    private bool mIsBreakupComplete = false;
    private bool mIsDone = false;
    private bool mIsHooked = false;
    private int mPieceCount = 0;
    private HeartBreakupOrder mOrder = null;
    /// <summary>
    /// Counts pieces released so far, staggered or not, and is also the index of the next entry in
    /// mOrder.Order.
    /// </summary>
    private int mFallenPieces = 0;
    private float mFallElapsed = 0f;
    private int mStaggeredPieces = 0;
    /// <summary>
    /// Counts down to the next staggered piece; Breakup sets it to 0, so the first piece goes on
    /// the first Update after it.
    /// </summary>
    private float mStaggerRemainder = 0f;
    /// <summary>
    /// Holds the wait before each staggered piece; entry i is read only after i pieces have been
    /// staggered, so entry 0 is never read as a wait.
    /// </summary>
    private float[] mStaggerIntervals = null;
    private int mNumToStagger = 0;

    public bool isBroken { get { return mIsBroken; } }
    public bool isBreakupComplete { get { return mIsBreakupComplete; } }
    public bool isDone { get { return mIsDone; } }
    public bool isHooked { get { return mIsHooked; } set { mIsHooked = value; } }
    public bool isRemoved { get { return isBroken || isHooked; } }
    public bool isBusy { get { return isRemoved || isIntroducing; } }
    /// <summary>
    /// Is zero while unbroken, so the fall loop and the done check compare against zero before any
    /// breakup.
    /// </summary>
    public int totalPieces { get { return isBroken ? mPieceCount : 0; } }
    public bool AllowStagger = false;
    /// <summary>
    /// Is true at once when AllowStagger is false, so every piece then follows the BreakupDuration
    /// schedule. Otherwise staggering ends when both the drawn count and MinStaggerPieces are
    /// reached, or as soon as MaxStaggerPieces is hit.
    /// </summary>
    public bool isStaggerDone
    {
        get
        {
            return !AllowStagger
                || (mStaggeredPieces >= MinStaggerPieces && mStaggeredPieces >= mNumToStagger)
                || mStaggeredPieces >= MaxStaggerPieces;
        }
    }
    /// <summary>
    /// Varies by up to 10 percent, so 0.2 gives a value between 0.18 and 0.22.
    /// </summary>
    private float generateStaggerTime { get { return StaggerDuration * (1f + Random.Range(-0.1f, 0.1f)); } }
    private float nextStaggerTime { get { return mStaggerIntervals == null ? 0f : mStaggerIntervals[mStaggeredPieces]; } }
    public float staggerTime
    {
        get
        {
            if (mStaggerIntervals == null) return 0f;
            float time = 0f;
            foreach (float interval in mStaggerIntervals) time += interval;
            return time;
        }
    }
    public float totalBreakupTime { get { return staggerTime + BreakupDuration; } }

    // Set in Inspector
    public HeartManager.HeartEntrance EnterScheme;
    public Vector3 EntranceTarget = new Vector3();
    private bool mAutoBroken;
    public int DepositValue = 0;
    // for HookOut
    public float HookDuration = 0.5f;
    public float HookInDuration = 1f;
    public iTween.EaseType HookOutEase = iTween.EaseType.easeInBack;
    public iTween.EaseType HookInEase = iTween.EaseType.easeOutBack;
    private bool mIsIntroducing;
    
    // For FromCenter
    public float FromCenterDuration = 0.75f;
    public float FromCenterMaxHeight = 5f;
    public iTween.EaseType FromCenterEase = iTween.EaseType.easeOutBack;

    // For Breakup
    public float ImpulseForceStrength = 3f;
    public float ImpulseTorqueStrength = 1f;
    /// <summary>
    /// Takes the x scale of the whole heart, which is then applied to all three axes of the pieces
    /// and of rebuilt hearts.
    /// </summary>
    private float mScaleFactor = 1f;
    public float StaggerContinuePct = 0.75f;
    public int MinStaggerPieces = 1;
    public int MaxStaggerPieces = 3;

    // For spinning
    public float SpinTime = 2f;
    public int SpinRotations = 3;
    public iTween.EaseType SpinEase = iTween.EaseType.easeOutQuart;
    public bool SpinOnIntroduce = true;
    public bool isIntroducing { get { return mIsIntroducing; } }
    
    private void Awake()
    {
        mScaleFactor = HeartTx.localScale.x;
    }

    // Use this for initialization
    private void Start()
    {        
        ResetValues();
        if (SpinOnIntroduce) DoSpin();        
        // The coroutine sets mAutoBroken before its first wait, so Update does not start a second
        // one.
        if (AutoBreakup)    StartCoroutine(DelayedBreakup());
    }

	// Update is called once per frame
	void Update ()
	{
        if (mIsBroken && !mIsBreakupComplete)
        {
            if (isStaggerDone)
            {
                mFallElapsed += Time.deltaTime;
                // Staggered pieces count toward numToFall. With 10 pieces, 2 staggered and
                // BreakupDuration 0.6, the next piece falls when u reaches 0.3, which is 0.18 s
                // into this phase.
                float u = mFallElapsed / BreakupDuration;
                int numToFall = Mathf.Min((int)(u * totalPieces), totalPieces);
                
                // Can release several pieces in one long frame, to catch up with the schedule.
                while (mFallenPieces < numToFall)
                {
                    Defenestrate(mOrder.Order[mFallenPieces]);
                    mFallenPieces++;
                }
            }
            else
            {
                StaggerBreakup();
            }
            if (mFallenPieces >= totalPieces) mIsBreakupComplete = true;
        }
        if (AutoBreakup)
        {
            // A finished breakup is rebuilt, and the cleared mAutoBroken then lets the next line
            // schedule another breakup 0.75 s later.
            if (isDone) Reset();
            if (!mAutoBroken) StartCoroutine(DelayedBreakup());
        }
	}

    public bool HookOut()
    {
        if (isRemoved) return false;
        // Targets ShToWorld(5) past the fridge top in world z, whatever the heart's current z.
        float distance = PlayAreaConstants.FridgeSize.Top + PlayAreaConstants.ShToWorld(5f) - transform.position.z;
        iTween.MoveAdd(gameObject, iTween.Hash(
            "z", distance,
            "time", HookDuration, "easetype", HookOutEase,
            "oncomplete", "OnHookOutComplete"
            ));
        // Is set before the tween ends, so isRemoved blocks a second HookOut or a Breakup while
        // the heart moves out.
        mIsHooked = true;
        return true;
    }

    public bool HookIn()
    {
        // Jumps the heart up by this distance and tweens it back by the same amount, so it ends
        // where it started.
        float distance = PlayAreaConstants.FridgeSize.Top + PlayAreaConstants.ShToWorld(6f) - transform.position.z;
        Vector3 target = transform.localPosition;
        target.z += distance;
        transform.localPosition = target;
        iTween.MoveAdd(gameObject, iTween.Hash(
            "z", -distance,
            "time", HookInDuration, "easetype", HookInEase,
            "oncomplete", "OnHookInComplete"
            ));
        mIsIntroducing = true;
        return true;
    }

    public bool AppearFromCenter()
    {
        // Places the origin midway between the fridge's left edge and the freezer's right edge;
        // the middle path points have x = 0 and are raised by FromCenterMaxHeight.
        float xDist = (PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FreezerSize.Right) * 0.5f;
        Vector3 origin = new Vector3(xDist, 0f, 0f);
        Vector3 target = transform.localPosition;
        // Starts the root at zero scale so it grows to full size over the first half of the move.
        transform.localScale = Vector3.zero;
        Vector3[] path = {
            origin, origin + new Vector3(-xDist, FromCenterMaxHeight, 0f), // mid
            origin + new Vector3(-xDist, FromCenterMaxHeight, 0f), target};
        iTween.MoveFrom(gameObject, iTween.Hash(
            "position", origin, "time", FromCenterDuration,
            "easetype", FromCenterEase, "oncomplete", "OnFromCenterComplete", "path", path));
        iTween.ScaleTo(gameObject, iTween.Hash(
                "scale", Vector3.one, "easetype", iTween.EaseType.easeInQuad, "time", FromCenterDuration * 0.5f));
        // Spins the model FromCenterRotations turns, starting a third of the way through the move.
        iTween.RotateAdd(HeartTx.gameObject, iTween.Hash("y", FromCenterRotations * 360,
                "time", FromCenterDuration * 0.5f, "easetype", SpinEase, "delay", FromCenterDuration * 0.333f));
        // Sends the message at 95 percent and plays the sound at 90 percent, both just before the
        // tween ends.
        StartCoroutine(SendFromCenterComplete(FromCenterDuration * 0.95f));
        AudioMixer.Play("HeartAddEnd", FromCenterDuration * 0.9f);
        mIsIntroducing = true;
        return true;
    }

    System.Collections.IEnumerator SendFromCenterComplete(float delay)
    {
        yield return new WaitForSeconds(delay);
        new MessageHeartFromCenterAdded(this);
    }

    public bool Breakup()
    {
        if (isRemoved) return false;

        // Keeps the spun pose of the whole heart so that the pieces appear in the same
        // orientation.
        Quaternion rotation = HeartTx.localRotation;
        Destroy(HeartTx.gameObject);
        HeartTx = Instantiate(BreakupHeartPrefab) as Transform;
        HeartTx.parent = transform;
        HeartTx.localPosition = Vector3.zero;
        HeartTx.localRotation = rotation;

        mOrder = HeartTx.GetComponent<HeartBreakupOrder>();
        // Takes the piece count from the order list, which sets totalPieces for the rest of the
        // breakup.
        mPieceCount = mOrder.Order.Length;
        mStaggerRemainder = 0f;
        mIsBroken = true;
        ScaleHeartPieces();
        PrecomputeStaggerIntervals();
        return mIsBroken;
    }

    private void ScaleHeartPieces()
    {
        if (mScaleFactor != 1f)
        {
            // Scales the offsets too, so the pieces keep their spacing; a factor of 0.5 halves
            // both their size and their distance from the center.
            foreach (Transform pieceTx in HeartTx)
            {
                pieceTx.localScale = new Vector3(mScaleFactor, mScaleFactor, mScaleFactor);
                pieceTx.localPosition *= mScaleFactor;
            }
        }
    }

    public void Reset()
    {
        // Destroying the container also destroys any pieces still parented under it.
        if (HeartTx != null && isBroken) Destroy(HeartTx.gameObject);
        if (isBroken)
        {
            HeartTx = Instantiate(WholeHeartPrefab) as Transform;
            HeartTx.parent = transform;
            HeartTx.localPosition = Vector3.zero;
            HeartTx.localScale = new Vector3(mScaleFactor, mScaleFactor, mScaleFactor);
            if (SpinOnIntroduce) DoSpin();
        }
        // Leaves mIsHooked and mIsIntroducing as they are.
        ResetValues();
    }

    private void DoSpin()
    {
        if (HeartTx == null) return;
        mIsIntroducing = true;
        // Needs oncompletetarget because the tween runs on HeartTx, not on this object, which
        // receives OnSpinComplete.
        iTween.RotateAdd(HeartTx.gameObject, iTween.Hash("y", SpinRotations * 360,
                "time", SpinTime, "easetype", SpinEase, "oncomplete", "OnSpinComplete", "oncompletetarget", gameObject));
    }

    private void OnSpinComplete()
    {
        mIsIntroducing = false;
    }    

    private System.Collections.IEnumerator DelayedBreakup()
    {
        mAutoBroken = true;
        yield return new WaitForSeconds(0.75f);
        // Does nothing if the heart was hooked during the wait.
        Breakup();
    }

    private void StaggerBreakup()
    {
        mStaggerRemainder -= Time.deltaTime;
        if (mStaggerRemainder <= 0f)
        {
            // Uses the same release index as the scheduled fall, so staggered pieces are simply
            // the first entries of the order.
            Defenestrate(mOrder.Order[mFallenPieces]);
            mFallenPieces++;
            mStaggeredPieces++;
            // Stops setting a wait once staggering is done, so the array is never read past its
            // last entry.
            if (!isStaggerDone) mStaggerRemainder = nextStaggerTime;
        }
    }

    private void PrecomputeStaggerIntervals()
    {
        // At least one piece, and at least MinStaggerPieces within MaxStaggerPieces, always
        // staggers; each extra one is added only when a random draw exceeds StaggerContinuePct,
        // so 0.75 gives a 25 percent chance per extra piece, up to MaxStaggerPieces.
        mNumToStagger = Mathf.Max(1, Mathf.Min(MinStaggerPieces, MaxStaggerPieces));
        while (mNumToStagger < MaxStaggerPieces && Random.value > StaggerContinuePct) mNumToStagger++;
        // Sums to staggerTime: with 3 staggered pieces and StaggerDuration 0.2, the pieces go at
        // roughly 0, 0.2 and 0.4 s.
        mStaggerIntervals = new float[mNumToStagger];
        mStaggerIntervals[0] = 0f;
        for (int i = 1; i < mNumToStagger; i++) mStaggerIntervals[i] = generateStaggerTime;
    }

    private void ResetValues()
    {
        mIsBroken = false;
        mIsBreakupComplete = false;
        mIsDone = false;
        mOrder = null;
        mFallElapsed = 0f;
        mFallenPieces = 0;
        mDestroyCount = 0;
        mStaggeredPieces = 0;
        mNumToStagger = 0;
        mAutoBroken = false;
    }

    public void OnPieceDestroyed(FallingHeartPiece piece)
    {
        mDestroyCount++;
        Asserts.Assert(isBroken);
        Asserts.Assert(!mIsDone);
        // Because totalPieces is zero while unbroken, this check relies on isBroken, which the
        // assert above checks.
        if (mDestroyCount >= totalPieces)
        {
            mIsDone = true;
            if (OnFallApart != null) OnFallApart(this);
        }
    }

    public void OnHookOutComplete()
    {
        // Uses the same event as a finished breakup, so listeners see either path as the heart
        // being removed.
        if (OnFallApart != null) OnFallApart(this);
    }

    // Normally these are called by corresponding animations. This handles a special case
    // when we're in the process of getting hooked in when the heart manager changes state
    public void EarlyCompleteIntro()
    {
        if (EnterScheme == HeartManager.HeartEntrance.HOOK_IN) OnHookInComplete();
        else if (EnterScheme == HeartManager.HeartEntrance.SPIN_IN) OnSpinComplete();
        else if (EnterScheme == HeartManager.HeartEntrance.FROM_CENTER) OnFromCenterComplete();
    }

    public void OnHookInComplete()
    {
        // Fires OnHookIn here and in OnFromCenterComplete; the spin entrance only clears the flag.
        mIsIntroducing = false;
        if (OnHookIn != null)
        {
            OnHookIn(this);
        }
    }

    public void OnFromCenterComplete()
    {
        mIsIntroducing = false;
        if (OnHookIn != null)
        {
            OnHookIn(this);
        }
    }

    public void OnDepositComplete()
    {
        new MessageHeartDeposited(this, DepositValue);
        // Saves player prefs only for a heart whose index is zero or below, then removes the whole
        // heart object.
        if (HeartIndex <= 0) GameStateManager.SavePlayerPrefs();
        Destroy(gameObject);
    }

    private void Defenestrate(Transform target)
    {
        // Because FallingHeartPiece requires a Rigidbody, Unity adds one here if the piece lacks
        // it.
        FallingHeartPiece physics = target.gameObject.AddComponent<FallingHeartPiece>();
        physics.ImpulseForceStrength = ImpulseForceStrength;
        physics.ImpulseTorqueStrength = ImpulseTorqueStrength;
        physics.HeartParent = this;
        // Is called at once, after the strengths are set, so the impulse uses them; the piece's
        // mInit then stops Start from applying a second kick.
        physics.InitializeRigidBody();
    }
}
