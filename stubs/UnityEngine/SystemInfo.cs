// Stand-in for UnityEngine.SystemInfo: facts about the device; this host is a desktop.
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>Desktop here; the setter is not a Unity API (tests may pretend a handheld).</summary>
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;

        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}
