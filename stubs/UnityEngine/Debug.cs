// Stand-in for UnityEngine.Debug: the engine's log, written to the console and raised on Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// isDebugBuild follows Application.isEditor alone, while Unity also gives true in development
    /// builds.
    /// </summary>
    public static class Debug
    {
        /// <summary>True in the editor, which this host acts as.</summary>
        public static bool isDebugBuild => Application.isEditor;

        public static void Log(object message)
        {
            Write(message, LogType.Log, "");
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning, "Warning: ");
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error, "Error: ");
        }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine("Exception: " + exception);
            Application.RaiseLogMessage(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void Write(object message, LogType type, string prefix)
        {
            string condition = message == null ? "Null" : message.ToString();
            Console.WriteLine(prefix + condition);
            Application.RaiseLogMessage(condition, new StackTrace(2, false).ToString(), type);
        }
    }
}
