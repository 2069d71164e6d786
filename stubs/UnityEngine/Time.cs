// Stand-in for the Unity engine: UnityEngine.Time, following Engine.Frame.
namespace UnityEngine
{
    /// <summary>
    /// Game clock: advanced by Engine.Frame (scaled by timeScale), with a fixed step of fixedDeltaTime.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; internal set; }
    }
}
