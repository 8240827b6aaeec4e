// Stand-in for UnityEngine.Random: the engine's shared random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>An int from min to max, max excluded; min when max is not above min.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        /// <summary>A float from min to max.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)random.NextDouble();
    }
}
