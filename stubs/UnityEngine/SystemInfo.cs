// Stand-in for UnityEngine.SystemInfo: facts about the device; this host is a desktop.
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>Desktop here.</summary>
        public static DeviceType deviceType { get; } = DeviceType.Desktop;

        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}
