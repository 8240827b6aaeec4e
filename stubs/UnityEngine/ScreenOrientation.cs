// Stand-in for UnityEngine.ScreenOrientation: how the screen is held; Unknown on a desktop.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight
    }
}
