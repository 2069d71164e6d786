// Stand-in for the Unity engine: UnityEngine.ParticleSystem.
namespace UnityEngine
{
    /// <summary>
    /// A particle effect. Headless it keeps its settings and emits nothing.
    /// </summary>
    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public float startSpeed { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;

        public void Play() { }
        public void Emit(int count) { }
        public void Clear() { }
    }
}
