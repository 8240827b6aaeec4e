namespace Alvario.Modules
{
    /// <summary>
    /// Forwards the modules' log calls to the engine's log: inside Alvario.*, Debug names the namespace Alvario.Debug.
    /// </summary>
    internal static class Debug
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }
        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }
}

namespace Alvario.Debug
{
}
