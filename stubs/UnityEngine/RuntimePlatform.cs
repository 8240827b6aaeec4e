// Stand-in for UnityEngine.RuntimePlatform: the platform the game runs on.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxEditor,
        WP8Player,
        WSAPlayerX86,
        WSAPlayerX64,
        WSAPlayerARM,
        tvOS
    }
}
