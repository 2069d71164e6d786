// Stand-in for the Unity engine: UnityEngine.AudioSource.
namespace UnityEngine
{
    /// <summary>
    /// Plays an AudioClip. Headless it only keeps its settings and whether it is playing: from Play
    /// until Stop, or for a clip that does not loop, until clip.length of game time has passed.
    /// </summary>
    public class AudioSource : Behaviour
    {
        bool mPlaying;
        float mStartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;

        public bool isPlaying
        {
            get { return mPlaying && (loop || clip == null || Time.time - mStartTime < clip.length); }
        }

        public void Play()
        {
            mPlaying = true;
            mStartTime = Time.time;
        }

        public void Stop() { mPlaying = false; }
    }
}
