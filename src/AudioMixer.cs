using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton that plays the game's sounds: sound effects by the name of their SoundLibrary group,
/// and background tracks that fade in and out. Sounds with AutoDuck lower the background tracks
/// while they play. Sound effects and music are muted separately; the mute settings are kept in
/// the player prefs.
/// </summary>
public class AudioMixer : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static AudioMixer instance;

    /// <summary>
    /// Where the clips come from; the scene's SoundLibrary when not set.
    /// </summary>
    public SoundLibrary Library;

    /// <summary>
    /// Follows the tile sound group, whose clip lengths time the tile transitions; one is added to
    /// this object when not set.
    /// </summary>
    public SoundGroupWatcher TileSoundWatcher;
    public string TileSoundGroupName = "PlainTiles";

    public float BackgroundFadeInTime = 1f;
    public float BackgroundFadeOutTime = 1f;
    /// <summary>
    /// Priority of background tracks; sound effects keep the default 128.
    /// </summary>
    public int BackgroundPriority = 0;

    private bool mMuteSfx;
    private bool mMuteMusic;

    private ObjectPool<PoolableAudioSource> mSourcePool = new ObjectPool<PoolableAudioSource>();
    private List<PoolableAudioSource> mPlaying = new List<PoolableAudioSource>();
    private List<BackgroundTrack> mTracks = new List<BackgroundTrack>();

    private float mDuckRemaining;
    private float mDuckFadeInTime;
    private float mDuckFadeElapsed = -1f;
    private float mDuckVolume = 1f;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this);

        if (TileSoundWatcher == null)
        {
            TileSoundWatcher = gameObject.AddComponent<SoundGroupWatcher>();
        }
        PlayerData.LoadSoundPrefSettings(out mMuteSfx, out mMuteMusic);
    }

    IEnumerator Start()
    {
        if (Library == null)
        {
            Library = FindObjectOfType(typeof(SoundLibrary)) as SoundLibrary;
        }
        // The library builds its group table in its own Start, so its clips are loaded a frame
        // later; on a device all in one go.
        yield return null;
        if (Library != null)
        {
            Library.LoadAllClips(Application.isEditor);
        }
    }

    void Update()
    {
        // Sound effect sources go back to the pool when their sound has ended.
        for (int i = mPlaying.Count - 1; i >= 0; i--)
        {
            PoolableAudioSource pas = mPlaying[i];
            if (!pas.Source.isPlaying)
            {
                mPlaying.RemoveAt(i);
                mSourcePool.Release(pas);
            }
        }

        float duck = UpdateDuck();
        for (int i = mTracks.Count - 1; i >= 0; i--)
        {
            BackgroundTrack track = mTracks[i];
            if (duck < 1f)
            {
                track.DuckVolume = duck;
            }
            track.Update();
            if (!track.Done && !track.Loop)
            {
                track.CheckComplete();
            }
            if (track.Done)
            {
                mTracks.RemoveAt(i);
                mSourcePool.Release(track.PoolableSource);
            }
        }
    }

    // ------------------------------------------------------------------------------------------
    // Settings

    public static float FadeInTime { get { return instance.BackgroundFadeInTime; } }
    public static float FadeOutTime { get { return instance.BackgroundFadeOutTime; } }

    /// <summary>
    /// While set, sound effects are not played. Changing it saves the sound prefs.
    /// </summary>
    public static bool MuteSfx
    {
        get { return instance.mMuteSfx; }
        set
        {
            instance.mMuteSfx = value;
            PlayerData.SaveSoundSettingsToPrefs();
        }
    }

    /// <summary>
    /// While set, background tracks play silently. Changing it saves the sound prefs.
    /// </summary>
    public static bool MuteMusic
    {
        get { return instance.mMuteMusic; }
        set
        {
            instance.mMuteMusic = value;
            foreach (BackgroundTrack track in instance.mTracks)
            {
                track.AdjustVolume();
            }
            PlayerData.SaveSoundSettingsToPrefs();
        }
    }

    /// <summary>
    /// Factor on every background track's volume: 0 while music is muted, otherwise 1.
    /// </summary>
    public static float MuteMusicVolume
    {
        get { return MuteMusic ? 0f : 1f; }
    }

    /// <summary>
    /// The tile sound group's watcher, following the library's group of TileSoundGroupName.
    /// </summary>
    public static SoundGroupWatcher TileSounds
    {
        get
        {
            SoundGroupWatcher watcher = instance.TileSoundWatcher;
            if (watcher.Sounds == null && instance.Library != null)
            {
                watcher.Sounds = instance.Library.GetGroup(instance.TileSoundGroupName);
            }
            return watcher;
        }
    }

    // ------------------------------------------------------------------------------------------
    // Sound effects

    public static void Play(string soundName)
    {
        Play(soundName, new PlayOptions(true));
    }

    public static void Play(string soundName, float delay)
    {
        Play(soundName, new PlayOptions(delay));
    }

    /// <summary>
    /// Plays the next clip of the named group. Nothing plays while sound effects are muted, when
    /// there is no mixer, or while the group's repeat delay is running.
    /// </summary>
    public static void Play(string soundName, PlayOptions options)
    {
        if (instance == null || instance.mMuteSfx || instance.Library == null)
        {
            return;
        }
        AudioClip clip = instance.Library.GrabClip(soundName);
        if (clip == null)
        {
            return;
        }
        if (options.Delay > 0f)
        {
            instance.StartCoroutine(instance.DelayedPlay(soundName, clip, options));
        }
        else
        {
            instance.PlayClip(soundName, clip, options);
        }
    }

    IEnumerator DelayedPlay(string soundName, AudioClip clip, PlayOptions options)
    {
        yield return new WaitForSeconds(options.Delay);
        PlayClip(soundName, clip, options);
    }

    void PlayClip(string soundName, AudioClip clip, PlayOptions options)
    {
        PoolableAudioSource pas = RequestSource();
        pas.SType = PoolableAudioSource.SourceType.SOUND_FX;
        AudioSource source = pas.Source;
        source.clip = clip;
        source.volume = options.Volume;
        source.pitch = options.Pitch;
        source.Play();
        if (options.AutoRelease)
        {
            mPlaying.Add(pas);
        }

        float duckTime, duckFadeInTime, duckVolume;
        if (Library.AutoDuck(soundName, out duckTime, out duckFadeInTime, out duckVolume))
        {
            BeginDuck(duckTime < 0f ? clip.length : duckTime, duckFadeInTime, duckVolume);
        }
    }

    PoolableAudioSource RequestSource()
    {
        PoolableAudioSource pas = mSourcePool.Request();
        if (pas == null)
        {
            GameObject go = new GameObject("AudioSource");
            go.transform.parent = transform;
            mSourcePool.AddResource(new PoolableAudioSource(go.AddComponent<AudioSource>()));
            pas = mSourcePool.Request();
        }
        pas.ResetSource();
        return pas;
    }

    // ------------------------------------------------------------------------------------------
    // Ducking

    /// <summary>
    /// Lowers the background tracks to the duck volume for duckTime seconds, then brings them back
    /// over fadeInTime seconds. A deeper duck replaces a shallower one.
    /// </summary>
    void BeginDuck(float duckTime, float fadeInTime, float duckVolume)
    {
        if (duckVolume < 0f)
        {
            return;
        }
        if (mDuckRemaining > 0f && duckVolume > mDuckVolume)
        {
            mDuckRemaining = Mathf.Max(mDuckRemaining, duckTime);
            return;
        }
        mDuckVolume = duckVolume;
        mDuckRemaining = duckTime;
        mDuckFadeInTime = Mathf.Max(fadeInTime, 0f);
        mDuckFadeElapsed = -1f;
    }

    /// <summary>
    /// The duck level for this frame: 1 when not ducking.
    /// </summary>
    float UpdateDuck()
    {
        if (mDuckRemaining > 0f)
        {
            mDuckRemaining -= Time.deltaTime;
            if (mDuckRemaining <= 0f)
            {
                mDuckFadeElapsed = 0f;
            }
            return mDuckVolume;
        }
        if (mDuckFadeElapsed >= 0f && mDuckFadeElapsed < mDuckFadeInTime)
        {
            mDuckFadeElapsed += Time.deltaTime;
            return Mathf.Lerp(mDuckVolume, 1f, mDuckFadeElapsed / mDuckFadeInTime);
        }
        mDuckFadeElapsed = -1f;
        return 1f;
    }

    // ------------------------------------------------------------------------------------------
    // Background tracks

    /// <summary>
    /// Starts a background track from the named group, fading in over FadeInTime or starting at
    /// once at the options' volume (full volume without options).
    /// </summary>
    public void PlayBackgroundTrack(string trackName, bool fadeIn, PlayOptions options = null, bool loop = true)
    {
        if (Library == null)
        {
            return;
        }
        AudioClip clip = Library.GrabClipNoTiming(trackName);
        if (clip == null)
        {
            Debug.LogWarning("No clip for background track " + trackName);
            return;
        }

        PoolableAudioSource pas = RequestSource();
        pas.SType = PoolableAudioSource.SourceType.BACKGROUND;
        pas.Source.clip = clip;

        BackgroundTrack track = new BackgroundTrack(pas, trackName);
        track.Loop = loop;
        track.Priority = BackgroundPriority;
        if (options != null)
        {
            track.Pitch = options.Pitch;
        }
        if (fadeIn)
        {
            track.OverallVolume = 0f;
            track.FadeIn();
        }
        else
        {
            track.TargetVolume = options != null ? options.Volume : 1f;
            track.AdjustVolume();
        }
        pas.Source.Play();
        mTracks.Add(track);
    }

    public void DelayedPlayBackgroundTrack(float delay, string trackName, bool fadeIn = false, PlayOptions options = null, bool loop = true)
    {
        StartCoroutine(PlayBackgroundTrackAfter(delay, trackName, fadeIn, options, loop));
    }

    IEnumerator PlayBackgroundTrackAfter(float delay, string trackName, bool fadeIn, PlayOptions options, bool loop)
    {
        yield return new WaitForSeconds(delay);
        PlayBackgroundTrack(trackName, fadeIn, options, loop);
    }

    /// <summary>
    /// Stops every background track: at once, or with fade, fading out over fadeTime seconds
    /// (FadeOutTime when negative).
    /// </summary>
    public void StopAllBackgroundTracks(bool fade = false, float fadeTime = -1f)
    {
        foreach (BackgroundTrack track in mTracks)
        {
            if (fade)
            {
                track.FadeKill(fadeTime);
            }
            else
            {
                track.Kill();
            }
        }
    }
}
