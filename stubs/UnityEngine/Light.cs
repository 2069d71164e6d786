// Stand-in for the Unity engine: UnityEngine.Light and UnityEngine.LensFlare.
namespace UnityEngine
{
    /// <summary>
    /// A light. Headless it keeps its settings and lights nothing.
    /// </summary>
    public class Light : Behaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    /// <summary>
    /// A lens flare. Headless it keeps its settings and draws nothing.
    /// </summary>
    public class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
    }
}
