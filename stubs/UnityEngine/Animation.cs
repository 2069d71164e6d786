// Stand-in for the Unity engine: UnityEngine.Animation.
namespace UnityEngine
{
    /// <summary>
    /// Plays animation clips. Headless it only remembers the clip it was last asked to play.
    /// </summary>
    public class Animation : Behaviour
    {
        string mClip;

        public void CrossFade(string animation) { mClip = animation; }
    }
}
