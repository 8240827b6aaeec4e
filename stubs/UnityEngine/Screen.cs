// Stand-in for UnityEngine.Screen: the game's window. Nothing is shown here: the sizes are kept
// as set (the display is taken as 1920x1080, the window starts at that size).
namespace UnityEngine
{
    public static class Screen
    {
        public static Resolution currentResolution { get; } = new Resolution { width = 1920 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Unknown;
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
