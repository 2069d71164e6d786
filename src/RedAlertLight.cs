/*
 * Animates a light into a pulsing red alert while RedAlert is true, then restores its original
 * color and intensity. One coroutine drives the whole effect: a fade up to red over StartupTime,
 * then repeating cycles of steady red, darkening toward DarkColor and reddening back. The time
 * that overshoots each phase is carried into the next one. mRunning stops a second coroutine from
 * starting, and the enable and disable hooks pause the loop and resume it.
 */
using UnityEngine;
using System.Collections;

public class RedAlertLight : MonoBehaviour 
{
    public Light    AlertLight;
    public float    FullIntensity = 1.2f;

    protected Color NormalColor;
    protected float StartingIntensity;
    
    public Color    RedColor;
    public Color    DarkColor;

    private bool    mAlerting;
    private bool    mRunning;
    public float    StartupTime = 0.1f;
    public float    SteadyTime = 0.5f;
    public float    DarkeningTime = 0.85f;
	public float	ReddeningTime = 0.15f;
    private float   mElapsed;
    
	// Use this for initialization
	void Awake () 
    {
        // Falls back to the Light on this game object; the color and intensity read here are the
        // values the alert returns to.
        if (AlertLight == null)
        {
            AlertLight = light;
        }

        NormalColor = AlertLight.color;
        StartingIntensity = AlertLight.intensity;
	}

    // The loop stops while disabled and starts again on enable if the alert is still on.
    void OnDisable()
    {
        StopAllCoroutines();
        mRunning = false;
    }

    void OnEnable()
    {
        if (mAlerting) { StartCoroutine(PerformRedAlert()); }
    }

    public bool RedAlert
    {
        get
        {
            return mAlerting;
        }
        // Turning the alert off only clears the flag; the running loop notices after its next
        // darkening phase and then restores the normal light.
        set
        {
            if (mAlerting == value)
            {
                return;
            }
            
            mAlerting = value;
            
            if (mRunning == true && mAlerting == true)
            {
                // Do nothing
            }
            else if (mRunning == false && mAlerting == true)
            {
                StartCoroutine(PerformRedAlert());
            }            
        }
    }

    public bool AlertRunning
    {
        get
        {
            return mRunning;
        }
    }
    
    IEnumerator PerformRedAlert()
    {
        mRunning = true;
        
        mElapsed = 0f;
        
        while (mElapsed < StartupTime)
        {
            float   perc = mElapsed / StartupTime;
            Color   c = Color.Lerp(NormalColor, RedColor, perc);
            
            AlertLight.color = c;
            AlertLight.intensity = Mathf.Lerp(StartingIntensity, FullIntensity, perc);
            
            yield return new WaitForEndOfFrame();
            
            mElapsed += Time.deltaTime;
        }
        
        mElapsed = mElapsed % StartupTime;
        
        while (mAlerting == true)
        {
            while (mElapsed < SteadyTime)
            {
                AlertLight.color = RedColor;
                AlertLight.intensity = FullIntensity;
                
                yield return new WaitForEndOfFrame();
                
                mElapsed += Time.deltaTime;
            }
            
            // Keeps the time that ran past the phase end, so the next phase starts that far in:
            // with SteadyTime 0.5 and an elapsed 0.52, darkening begins at 0.02.
            mElapsed = mElapsed % SteadyTime;
            
            while (mElapsed < DarkeningTime)
            {
                float   perc = mElapsed / DarkeningTime;
                // The fourth root front-loads the fade: perc 0.0625 already gives 0.5, so the
                // light is half dark after one sixteenth of DarkeningTime.
                perc = Mathf.Sqrt(Mathf.Sqrt(perc));
                Color   c = Color.Lerp(RedColor, DarkColor, perc);
            
                AlertLight.color = c;
                AlertLight.intensity = Mathf.Lerp(FullIntensity, StartingIntensity, perc);
            
                yield return new WaitForEndOfFrame();
                
                mElapsed += Time.deltaTime;
            }
            
            mElapsed = mElapsed % DarkeningTime;
            
            // The flag is checked only here, so an alert switched off mid-cycle finishes on the
            // dark side of the pulse before the normal values come back.
            if (mAlerting == false)
            {
                break;
            }
            
			while (mElapsed < ReddeningTime)
			{
				float   perc = mElapsed / ReddeningTime;
				Color   c = Color.Lerp(DarkColor, RedColor, perc);
            
				AlertLight.color = c;
				AlertLight.intensity = Mathf.Lerp(StartingIntensity, FullIntensity, perc);
            
				yield return new WaitForEndOfFrame();
                
				mElapsed += Time.deltaTime;
			}
			
			mElapsed = mElapsed % ReddeningTime;
            
        }
        
        AlertLight.color = NormalColor;
        AlertLight.intensity = StartingIntensity;
        
        mRunning = false;
    }
}
