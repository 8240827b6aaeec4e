// Stand-in for UnityEngine.Time: advanced by the stand-in's frame loop (Engine.RunFrame).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            // deltaTime equals the unscaled step here; Unity scales it by Time.timeScale.
            deltaTime = unscaled;
            time += deltaTime;
        }
    }
}
