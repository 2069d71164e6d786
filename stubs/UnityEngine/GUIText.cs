// Stand-in for the Unity engine: UnityEngine.GUIText and UnityEngine.GUISkin.
namespace UnityEngine
{
    /// <summary>
    /// Screen-space text. Headless it keeps its settings and draws nothing.
    /// </summary>
    public class GUIText : Component
    {
        public string text { get; set; } = "";
        public Vector2 pixelOffset { get; set; }
    }

    /// <summary>
    /// A set of GUI styles; a plain placeholder.
    /// </summary>
    public class GUISkin : Object
    {
    }
}
