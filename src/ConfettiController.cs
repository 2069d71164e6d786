/*
 * Runs several particle systems as staggered confetti bursts, each with a small state machine that
 * ramps emission rate and playback speed. Start builds one ActiveConfetti per system, places them
 * together and hides the controller. ActivateConfetti shows the controller and picks how many
 * systems to use from PowerManager.Confetti.ConfettiTypeCount. Update then drives those systems
 * with a rate coefficient chosen by that count. DeactivateConfetti fades them out. Each entry
 * reports back through CheckAllInactive when it turns off, and once none remain active the
 * controller hides itself and clears its active set.
 */
using UnityEngine;

[System.Serializable]
public class ConfettiProperties
{
	/// <summary>
	/// FullRate is the emission at the peak, and RestingRate is the trickle held in the REST state.
	/// </summary>
	public int FullRate = 30;
	public int RestingRate = 1;
	
	/// <summary>
	/// TimeToFull times both the startup ramp and the fade in deactivation.
	/// </summary>
	public float TimeToFull = 0.4f;
	public float TimeToRest = 4.0f;
	public float TimeToDeactivate = 3.0f;
	
	public float StartupSpeed = 4.0f;
	public float FullSpeed = 2.0f;
	public float DeactivateSpeed = 4.0f;
	
	public float ExtraConfettiCoefficient = 0.9f;
	public float NextConfettiDelay = 0.25f;
}

public class ConfettiController : MonoBehaviour
{
    /// <summary>
    /// PENDING waits out Delay, and STARTUP ramps up to full. FULL holds and then eases down to
    /// rest. REST stays until Deactivate, and DEACTIVATING fades to zero and then becomes INACTIVE.
    /// </summary>
    public enum ConfettiState
    {
        INACTIVE,
        PENDING,
        STARTUP,
        FULL,
        REST,
        DEACTIVATING
    }

    public class ActiveConfetti
    {
        /// <summary>
        /// These hold the rate and speed captured by Deactivate, so the fade starts from the values
        /// the system had at that moment.
        /// </summary>
        protected float mStateStartRate = 0.0f;
        protected float mStateStartSpeed = 0.0f;
        /// <summary>
        /// Seconds spent in PENDING before the particle system is switched on.
        /// </summary>
        public float Delay = 0.0f;
        public float Elapsed = 0.0f;
        public ParticleSystem Confetti;
        public ConfettiController Parent;
        public ConfettiState State;

        public ActiveConfetti()
        {
            State = ConfettiState.INACTIVE;
        }

        public bool IsActive { get { return State != ConfettiState.INACTIVE; } }

        public void Update(ConfettiProperties props, float rateCoeff)
        {
            switch (State)
            {
                case ConfettiState.PENDING:
                    Elapsed += Time.deltaTime;
                    if (Elapsed >= Delay)
                    {
                        Confetti.gameObject.SetActive(true);
                        State = ConfettiState.STARTUP;
                        Elapsed = 0.0f;
                    }
                    break;
                case ConfettiState.STARTUP:
                    UpdateStartup(props, rateCoeff);
                    break;
                case ConfettiState.FULL:
                    UpdateFull(props, rateCoeff);
                    break;
                case ConfettiState.REST:
                    break;
                case ConfettiState.DEACTIVATING:
                    UpdateDeactivate(props, rateCoeff);
                    break;
                // An entry that has already finished still gets Update calls while others run.
                // Each call hides it again and makes the group re-check whether all entries are
                // inactive.
                default:
                    ForceInactive();
                    break;
            }
        }

        private void UpdateStartup(ConfettiProperties props, float rateCoeff)
        {
            Elapsed += Time.deltaTime;
            // With TimeToFull 0.4 and 0.2 seconds elapsed, pct is 0.5. Speed is then the lerp of 4
            // to 2, which is 3, and rate is the lerp of 1 to 30, which is 15.5, times rateCoeff.
            float pct = Mathf.Clamp01(Elapsed / props.TimeToFull);
            Confetti.playbackSpeed = Mathf.Lerp(props.StartupSpeed, props.FullSpeed, pct);
            Confetti.emissionRate = Mathf.Lerp(props.RestingRate, props.FullRate, pct) * rateCoeff;
            if (Elapsed >= props.TimeToFull)
            {
                Elapsed = 0.0f;
                State = ConfettiState.FULL;
            }
            
        }

        private void UpdateFull(ConfettiProperties props, float rateCoeff)
        {
            Elapsed += Time.deltaTime;
            float pct = Mathf.Clamp01(Elapsed / props.TimeToRest);
            // The first half of TimeToRest holds FullRate, and the second half blends down. With
            // TimeToRest 4, at 3 seconds pct becomes 0.5 and the rate is 15.5.
            if (pct < 0.5f)
            {
                Confetti.emissionRate = props.FullRate * rateCoeff;
            }
            else
            {
                pct = Mathf.Clamp01((pct - 0.5f) * 2.0f);
                Confetti.emissionRate = Mathf.Lerp(props.FullRate, props.RestingRate, pct) * rateCoeff;
            }
            
            if (Elapsed >= props.TimeToRest)
            {
                Elapsed = 0.0f;
                // Sets the exact resting rate, because the last frame's blend may stop just short
                // of it.
                Confetti.emissionRate = props.RestingRate * rateCoeff;
                State = ConfettiState.REST;
            }
        }
        
        private void UpdateDeactivate(ConfettiProperties props, float rateCoeff)
        {
            Elapsed += Time.deltaTime;
            float pct = Mathf.Clamp01(Elapsed / props.TimeToFull);
            // The fade finishes at a quarter of TimeToFull, which is 0.1 seconds with the
            // defaults. The system then stays enabled with no emission until TimeToDeactivate
            // passes.
            float pct2 = Mathf.Clamp01(pct * 4.0f);
            Confetti.playbackSpeed = Mathf.Lerp(mStateStartSpeed, props.DeactivateSpeed, pct2);
            Confetti.emissionRate = Mathf.Lerp(mStateStartRate, 0, pct2) * rateCoeff;
            if (Elapsed >= props.TimeToDeactivate)
            {
                Debug.Log("ForceInactive " + Confetti.name);
                Elapsed = 0.0f;
                ForceInactive();
            }
        }

        public void Activate()
        {
            // Zeroes emission and sets normal speed, so the system starts quiet before STARTUP
            // ramps it up.
            Confetti.emissionRate = 0;
            Confetti.playbackSpeed = 1;
            
            if (Delay > 0)
            {
                State = ConfettiState.PENDING;
            }
            else
            {
                State = ConfettiState.STARTUP;
                Confetti.gameObject.SetActive(true);
            }
            // Clears Elapsed and the captured values, so PENDING and STARTUP both count from zero.
            Reset();
        }

        public void Deactivate()
        {
            State = ConfettiState.DEACTIVATING;
            Elapsed = 0.0f;
            mStateStartSpeed = Confetti.playbackSpeed;
            mStateStartRate = Confetti.emissionRate;
        }

        public void OnDeactivate()
        {
            Reset();
            ForceInactive();
        }

        public void ForceInactive()
        {
            State = ConfettiState.INACTIVE;
            Confetti.gameObject.SetActive(false);
            Confetti.playbackSpeed = 1.0f;
            Confetti.emissionRate = 0;
            // This callback can make the controller disable itself and drop its active set.
            Parent.CheckAllInactive();
        }

        public void Reset()
        {
            Elapsed = 0.0f;
            mStateStartSpeed = 0.0f;
            mStateStartRate = 0.0f;
        }
    }

    public ConfettiProperties Props;
    public ParticleSystem[] ConfettiSystems;
    /// <summary>
    /// Indexed by the active count minus one, so with 3 systems active each emits at 0.8 of its
    /// rate. It needs an entry for every count ActivateConfetti can produce.
    /// </summary>
    public float[] ConfettiCoefficients = new float[]
        {
            1, 0.9f, 0.8f, 0.7f
        };
    /// <summary>
    /// SetupConfetti reads one delay per particle system, so this needs at least
    /// ConfettiSystems.Length entries.
    /// </summary>
    public float[] ConfettiDelays = new float[]
        {
            0, 0.2f, 0.4f, 0.6f
        };
    protected ActiveConfetti[] mConfetti;
    /// <summary>
    /// mConfetti holds an entry for every system, while this array holds the first mActiveCount of
    /// them for the current burst. It is null while idle.
    /// </summary>
    protected ActiveConfetti[] mActiveConfetti;
    private int mActiveCount = 0;

    public int ConfettiCount { get { return ConfettiSystems.Length; } }

    void Start()
    {
        SetupConfetti();
        PositionConfetti();
        // The controller stays hidden until ActivateConfetti.
        gameObject.SetActive(false);
    }
    
    void Update()
    {
        for (int i = 0; i < mActiveCount; ++i)
        {
            // When mActiveCount is 0 the loop never runs, so the coefficient index never becomes
            // -1.
            mConfetti[i].Update(Props, ConfettiCoefficients[mActiveCount - 1]);
        }
    }

    void SetupConfetti()
    {
        mConfetti = new ActiveConfetti[ConfettiSystems.Length];
        for (int i = 0; i < ConfettiCount; ++i)
        {
            mConfetti[i] = new ActiveConfetti();
            mConfetti[i].Confetti = ConfettiSystems[i];
            mConfetti[i].Delay = ConfettiDelays[i];
            mConfetti[i].Parent = this;
            mConfetti[i].Reset();
        }
    }
    
    void PositionConfetti()
    {
        // Every system is placed at the same local point, 2 units up and at 60% of the play area
        // height along z.
        float z = PlayAreaConstants.playAreaHeight * 0.6f;
        float y = 2.0f;
        Vector3 generalLocation = new Vector3(0, y, z);
        for (int i = 0; i < ConfettiCount; ++i)
        {
            ConfettiSystems[i].transform.localPosition = generalLocation;
        }
    }

    public void ActivateConfetti()
    {
        gameObject.SetActive(true);
        mActiveCount = Mathf.Min(PowerManager.Confetti.ConfettiTypeCount, ConfettiCount);
        mActiveConfetti = new ActiveConfetti[mActiveCount];
        for (int i = 0; i < mActiveCount; ++i)
        {
            mActiveConfetti[i] = mConfetti[i];
        }
        foreach (ActiveConfetti c in mActiveConfetti)
        {
            c.Activate();
        }
    } 

    public void DeactivateConfetti()
    {
        // Returns when the array is null, which happens before the first activation and after all
        // entries have finished.
        if (mActiveConfetti == null)
            return;
        
        foreach (ActiveConfetti c in mActiveConfetti)
        {
            c.Deactivate();
        }
    }

    public void CheckAllInactive()
    {
        if (mActiveConfetti == null)
            return;
        
        bool active = false;
        foreach (ActiveConfetti c in mActiveConfetti)
        {
            if (c.IsActive)
            {
                active = true;
                break;
            }
        }
        if (!active)
        {
            gameObject.SetActive(false);
            // Zeroing the count stops Update from driving any entries until the next activation.
            mActiveCount = 0;
            mActiveConfetti = null;
        }
    }
}
