/*
 * Runs a short laugh effect. BlackHatLaugh fires a sequence of BlackHatHeh pops at set times,
 * rocks an optional hat icon on each pop, and deactivates itself after the last. Each BlackHatHeh
 * grows from zero with iTween, shrinks back through its oncomplete callback, then hides itself.
 * ActivateLaugh starts a run: it resets the counters and records the icon's rest rotation before
 * enabling the object.
 */
using UnityEngine;

public class BlackHatHeh : MonoBehaviour
{

    protected float mHehTime = 0;

    Transform Tx;
    bool mHehRunning = false;
    void OnDisable()
    {
        if (mHehRunning)
        {
            // Halts the in-flight scale tweens when the object is disabled mid-pop.
            iTween.Stop(gameObject);
        }
    }

    public void ActivateHeh(float hehTime)
    {
        mHehTime = hehTime;
        mHehRunning = true;

        gameObject.SetActive(true);

        Tx = transform;

        Tx.localScale = Vector3.zero;

        // Grows over hehTime, then OnHehIn shrinks over the same time, so one pop lasts twice
        // hehTime.
        iTween.ScaleTo(gameObject,
            iTween.Hash(
            "scale", new Vector3(.15f, .15f, .15f),
            "time", mHehTime,
            "easetype", iTween.EaseType.easeOutQuad,
            "oncomplete", "OnHehIn"
            ));
    }

    public void OnHehIn()
    {
        iTween.ScaleTo(gameObject,
            iTween.Hash(
            "scale", Vector3.zero,
            "time", mHehTime,
            "easetype", iTween.EaseType.easeInQuad,
            "oncomplete", "OnHehOut"
            ));
    }

    public void OnHehOut()
    {
        mHehRunning = false;
        gameObject.SetActive(false);
    }
}

public class BlackHatLaugh : MonoBehaviour
{
    public float HehTime = 0.333f;

    public float[] HehTimings = new float[] { 0.25f, 0.375f, 0.55f, };
    public float[] HehRotations = new float[] { -12.3f, 5.5f, -15.2f, 8.5f, 23f, -10.5f };

    public Transform HatIcon;
    Vector3 originalRot;

    Transform[] HehTx;
    public BlackHatHeh[] Hehs;

    int mCurHeh = 0;
    float mCurTime = 0;
    public float WaitDelay;

    public GameObject Go;

    void SetHatIcon(Transform icon)
    {
        HatIcon = icon;
        if (HatIcon)
        {
            originalRot = HatIcon.localRotation.eulerAngles;
        }
    }

    void Awake()
    {
        HehTx = new Transform[Hehs.Length];

        Go = gameObject;

		for(int iLoop=0;iLoop<Hehs.Length;++iLoop){
			HehTx[iLoop] = Hehs[iLoop].transform;	
		}

        NoHatIconReset();
    }

    #region Update
    void Update()
    {//when we call Reset() we want to reset our mCurHeh and mCurTime because we start from the top
        // Timings count from launch because mCurTime isn't reset between hehs. With the defaults
        // and a zero WaitDelay, pops fire at 0.25, 0.375 and 0.55 seconds.
        float t = HehTimings[mCurHeh] + WaitDelay;
        mCurTime += Time.deltaTime;
        if (mCurTime >= t)
        {
            if (HatIcon)
            {
                // Rotations are yaw offsets from the rest rotation and don't add up; only the
                // first HehTimings.Length entries are used.
                Vector3 v = originalRot + new Vector3(0, HehRotations[mCurHeh], 0);
                HatIcon.localRotation = Quaternion.Euler(v);
            }

            if (mCurHeh == 0)
            {
                AudioMixer.Play("BlackHatLaugh");
            }

            // Hehs needs at least as many entries as HehTimings, and at most one heh fires per
            // frame.
            Hehs[mCurHeh].ActivateHeh(HehTime);
            ++mCurHeh;
        }

        // Restores the icon and drops the reference before disabling, so the icon is left in its
        // rest pose.
        if (mCurHeh >= HehTimings.Length)
        {
            if (HatIcon)
            {
                HatIcon.localRotation = Quaternion.Euler(originalRot);
                HatIcon = null;
            }
            gameObject.SetActive(false);
        }
    }
    #endregion
    #region Reset Functions

    public void NoHatIconReset()
    {
        mCurHeh = 0;
        mCurTime = 0;

        // Guards calls made before Awake has built the transform cache.
        if (HehTx != null)
        {
            foreach (Transform heh in HehTx)
            {
                heh.gameObject.SetActive(false);
            }
        }
    }

    public void Reset()
    {
        NoHatIconReset();

        StopLaughing();
    }

    public void StopLaughing()
    {
        mCurHeh = 0;
        mCurTime = 0;

        if (HatIcon)
        {
            HatIcon.localRotation = Quaternion.Euler(originalRot);
            HatIcon = null;
        }
    }
    #endregion
    #region Launch

    public void ActivateLaugh(Vector3 pos, Transform hatIcon = null)
    {
        transform.position = pos;

        // Clearing first means Reset leaves an earlier icon's rotation as it is instead of
        // restoring it.
        HatIcon = null;

        Reset();

        SetHatIcon(hatIcon);

        gameObject.SetActive(true);

    }
    #endregion
}
