// Stand-in for the Unity engine: UnityEngine.TextMesh, UnityEngine.Font, TextAnchor and TextAlignment.
//
// Text measuring (the one place the stand-in sizes text; Renderer.bounds uses it):
//   size    = characterSize * (fontSize == 0 ? 10 : fontSize) / 10
//   width   = (characters in the longest line, trailing spaces left out as they draw nothing) * 0.5 * size
//   height  = size * (1 + (lines - 1) * lineSpacing)      (lines are split at '\n')
// in local units. The anchor places this box around the transform's local origin (Upper: top
// edge at y = 0, Middle: centred on y = 0, Lower: bottom edge at y = 0; Left: left edge at
// x = 0, Center: centred, Right: right edge at x = 0), with no depth; Renderer.bounds then takes
// it to world space through the transform (position, rotation, lossyScale). Empty text has a
// zero-size box at the origin.
namespace UnityEngine
{
    /// <summary>
    /// 3D text. Keeps its text and settings; its GameObject's renderer bounds follow the text.
    /// Adding one adds the MeshRenderer it needs, as in Unity.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public Color color { get; set; } = Color.white;

        /// <summary>Width (x) and height (y) of text in local units; see the formula at the top of this file.</summary>
        internal static Vector2 Measure(string text, float characterSize, int fontSize, float lineSpacing)
        {
            if (string.IsNullOrEmpty(text)) return Vector2.zero;
            float size = characterSize * (fontSize == 0 ? 10 : fontSize) / 10f;
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = System.Math.Max(longest, line.TrimEnd(' ').Length);
            return new Vector2(longest * 0.5f * size, size * (1f + (lines.Length - 1) * lineSpacing));
        }

        /// <summary>The text's box in local space, placed by the anchor.</summary>
        internal Bounds LocalBounds()
        {
            Vector2 s = Measure(text, characterSize, fontSize, lineSpacing);
            int a = (int)anchor;
            float cx = (a % 3 == 0) ? s.x / 2f : (a % 3 == 1 ? 0f : -s.x / 2f);
            float cy = (a / 3 == 0) ? -s.y / 2f : (a / 3 == 1 ? 0f : s.y / 2f);
            return new Bounds(new Vector3(cx, cy, 0f), new Vector3(s.x, s.y, 0f));
        }
    }

    /// <summary>
    /// A font, known only by its name.
    /// </summary>
    public class Font : Object
    {
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
