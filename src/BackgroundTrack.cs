/*
 * Wraps a pooled AudioSource that plays background music and sets its volume each frame from three
 * factors: a per-track fade level, a duck multiplier and AudioMixer.MuteMusicVolume. A fade call
 * (FadeIn, FadeOut, FadeTo, FadeKill) records a start volume, a target and a duration. Update then
 * advances the elapsed time and interpolates. When the fade ends, its state is cleared, and a KILL
 * fade also stops the source and marks the track done. Callers must set DuckVolume again before
 * every Update, because Update resets it to 1.
 */
using UnityEngine;

public class BackgroundTrack
{
  public enum Fade { NONE, IN, OUT, TO, KILL }
  public string ClipName;
  public PoolableAudioSource PoolableSource;
  public AudioSource Source;

  protected bool   mDone = false;
  protected float  mFadeElapsed = 0.0f;
  protected Fade   mFade = Fade.NONE;
  protected float  mPrevDuckVolume = 1.0f;
  public float DuckVolume = 1.0f;


  // This volume is designated per track	
  protected float     mPlayVolume = 1.0f;
  protected float     mTargetVolume = 1.0f;
  protected float     mFadeStartVolume = 1.0f;
  protected float     mFadeTime = -1f; 
	
  public BackgroundTrack(PoolableAudioSource source)
  {
    PoolableSource = source;
    Source = source.Source;
    ClipName = Source.name;
  }
  public BackgroundTrack(PoolableAudioSource source, string name)
  {
    PoolableSource = source;
    Source = source.Source;
    ClipName = name;
  }
	
  public float OverallVolume
  {
    get
    {
      return Source.volume;
    }
    set
    {
      Source.volume = value;
    }
  }
  public float Pitch
  {
    get
    {
      return Source.pitch;
    }
    set
    {
      Source.pitch = value;
    }
  }
  public int Priority
  {
    get
    {
      return Source.priority;
    }
    set
    {
      Source.priority = value;
    }
  }
  public bool Loop
  {
    get
    {
      return Source.loop;
    }
    set
    {
      Source.loop = value;
    }
  }
  public bool Done
  {
    get { return mDone; }
  }
  public float TargetVolume 
  {
    get { return mTargetVolume; }
    set { mTargetVolume = value; }
  }
  public float FadeTime 
  {
    get { return mFadeTime; }
  }
  public bool Fading
  {
    get { return (mFade != Fade.NONE); }
  }
	
  public void Update()
  {
    // The duck value set during this frame becomes mPrevDuckVolume, which AdjustVolume uses. The
    // older value is kept so the check below can restore full volume once ducking stops. For
    // example, with a duck of 0.5 last frame and none now, prev is 0.5 and DuckVolume is 1, so the
    // volume is recomputed at a factor of 1.
    var prevDuckVolume = mPrevDuckVolume;
    mPrevDuckVolume = DuckVolume;
    if (Fading)
    {
      mFadeElapsed += Time.deltaTime;
      AdjustVolume();
      if (mFadeElapsed >= mFadeTime)
      {
        CompleteFade();
      }
    }
    
    // Ducking
    if (DuckVolume < 1f || (prevDuckVolume < 1f && DuckVolume >= 1f))
    {
      AdjustVolume();
    }
    // Ducking lasts only as long as some caller keeps setting DuckVolume each frame.
    DuckVolume = 1f;
  }
	
  private float PlayVolume // the current 'play' volume, taking into account fading
  {
    get
    {
      // CompleteFade sets mFadeTime to -1, so a value of zero or less means no fade is running and
      // the target applies directly.
      if (mFadeTime <= 0f)
      {
        return mTargetVolume;
      }
			
      // Example: start 0.2, target 1, time 2 s and elapsed 0.5 s give normT 0.25 and a play volume
      // of 0.4.
      float normT = Mathf.Clamp01(mFadeElapsed / mFadeTime);
      return Mathf.Lerp(mFadeStartVolume, mTargetVolume, normT);
    }
  }

  public void AdjustVolume()
  {
    OverallVolume = PlayVolume * mPrevDuckVolume * AudioMixer.MuteMusicVolume;
  }
  private void AdjustVolume(float playV, float duckV)
  {
    OverallVolume = playV * duckV * AudioMixer.MuteMusicVolume;
  }
  private void CompleteFade()
  {
    mFadeElapsed = 0f;
    mFadeTime = -1f;
    if (mFade == Fade.KILL)
    {
      Kill();
    }
    mFade = Fade.NONE;
  }
	
  public void Kill()
  {
    mDone = true;
    Source.Stop();
  }
  public void CheckComplete()
  {
    // Done follows the source's playing state, so it is cleared again if the source is playing.
    mDone = !Source.isPlaying;
  }
	
  public void FadeOut(float time = -1)
  {
    mFade = Fade.OUT;
    mTargetVolume = 0f;
    // The fade starts from the source's actual volume, which already includes the duck and mute
    // factors, not from the plain play volume.
    mFadeStartVolume = OverallVolume;
    // A negative time uses the AudioMixer default. A zero time applies the target at once with the
    // current duck factor and clears the fade state.
    if (time < 0)
    {
      time = AudioMixer.FadeOutTime;
    }
    else if (time == 0f)
    {
      AdjustVolume(mTargetVolume, mPrevDuckVolume);
      CompleteFade();
      return;
    }
    mFadeElapsed = 0;
    mFadeTime = time;
  }
  public void FadeIn(float time = -1)
  {
    mFade = Fade.IN;
    mTargetVolume = 1f;
    mFadeStartVolume = OverallVolume;
    if (time < 0f)
    {
      time = AudioMixer.FadeInTime;
    }
    else if (time == 0f)
    {
      AdjustVolume(mTargetVolume, mPrevDuckVolume);
      CompleteFade();
      return;
    }
    mFadeElapsed = 0f;
    mFadeTime = time;
  }
  public void FadeKill(float time = -1)
  {
    mFade = Fade.KILL;
    mTargetVolume = 0f;
    mFadeStartVolume = OverallVolume;
    if (time < 0)
    {
      time = AudioMixer.FadeOutTime;
    }
    else if (time == 0f)
    {
      // With zero time no volume change is made: CompleteFade's KILL branch stops the source at
      // once.
      CompleteFade();
      return;
    }
    mFadeElapsed = 0f;
    mFadeTime = time;
  }
  public void FadeTo(float targetVolume, float time)
  {
    mFade = Fade.TO;
    mTargetVolume = targetVolume;
    mFadeStartVolume = OverallVolume;
    // There is no default-time branch here. A negative time is stored as is, so PlayVolume returns
    // the target at once and the next Update completes the fade.
    if (time == 0f)
    {
      AdjustVolume(mTargetVolume, mPrevDuckVolume);
      CompleteFade();
      return;
    }
    mFadeElapsed = 0f;
    mFadeTime = time;
  }
}
