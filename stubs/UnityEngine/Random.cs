// Stand-in for the Unity engine: UnityEngine.Random.
namespace UnityEngine
{
    /// <summary>
    /// Random numbers: Range(int, int) excludes max, Range(float, float) includes it.
    /// </summary>
    public static class Random
    {
        /// <summary>
        /// There is no way to reseed here; Unity's InitState repeats a sequence.
        /// </summary>
        static readonly System.Random sRandom = new System.Random();

        public static int Range(int min, int max)
        {
            return min < max ? sRandom.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value { get { return (float)(sRandom.Next(0, 16777217) / 16777216.0); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = sRandom.NextDouble() * 2.0 * System.Math.PI;
                double r = System.Math.Sqrt(sRandom.NextDouble());
                return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = sRandom.NextDouble() * 2.0 - 1.0;
                double a = sRandom.NextDouble() * 2.0 * System.Math.PI;
                double r = System.Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)), (float)z);
            }
        }
    }
}
