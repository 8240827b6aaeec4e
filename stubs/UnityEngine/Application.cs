// Stand-in for UnityEngine.Application: the running program. This host acts like the editor on
// a desktop (the game then takes its mouse path). The language setter, not a Unity API, lets a test
// pretend another language.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every Debug message.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>The editor of this machine's system.</summary>
        public static RuntimePlatform platform { get; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsEditor :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXEditor : RuntimePlatform.LinuxEditor;

        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.WP8Player;
        public static bool isWebPlayer => false;

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>The language of the current UI culture; the setter is not a Unity API.</summary>
        public static SystemLanguage systemLanguage { get; set; } = LanguageOf(CultureInfo.CurrentUICulture);

        /// <summary>The host decides when the program ends: nothing happens here.</summary>
        public static void Quit()
        {
        }

        /// <summary>There is no browser here: the URL is only logged.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        // As in the engine, a listener that throws does not reach the code that logged.
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            foreach (LogCallback listener in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    listener(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception in a log listener: " + e);
                }
            }
        }

        private static SystemLanguage LanguageOf(CultureInfo culture)
        {
            // The English name of the neutral culture, e.g. "German" or "Norwegian Bokmål" -> Norwegian.
            string name = culture.IsNeutralCulture || culture.Parent.Equals(CultureInfo.InvariantCulture) ? culture.EnglishName : culture.Parent.EnglishName;
            string word = name.Split(' ', '(')[0];
            return !char.IsLetter(word, 0) || !Enum.TryParse(word, out SystemLanguage language) ? SystemLanguage.Unknown : language;
        }
    }
}
