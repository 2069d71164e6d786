// Stand-in for the Unity engine: UnityEngine.Gizmos and UnityEngine.Graphics.
namespace UnityEngine
{
    /// <summary>
    /// Editor debug drawing; nothing is drawn headless.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>
    /// Immediate drawing; nothing is drawn headless.
    /// </summary>
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
    }
}
