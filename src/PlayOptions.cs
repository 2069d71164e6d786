/// <summary>
/// How AudioMixer plays one sound: after Delay seconds, at Volume and Pitch. With AutoRelease the
/// audio source goes back to the mixer's pool once the sound ends.
/// </summary>
public class PlayOptions
{
    public float Delay = 0f;
    public float Volume = 1f;
    public float Pitch = 1f;
    public bool AutoRelease = true;

    public PlayOptions(bool autoRelease)
    {
        AutoRelease = autoRelease;
    }

    /// <summary>
    /// Plays after the delay and releases the source when done.
    /// </summary>
    public PlayOptions(float delay)
    {
        Delay = delay;
    }
}
