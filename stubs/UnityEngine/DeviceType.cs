// Stand-in for UnityEngine.DeviceType: the kind of device the game runs on.
namespace UnityEngine
{
    public enum DeviceType
    {
        Handheld = 1,
        Desktop = 3
    }
}
