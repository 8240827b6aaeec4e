// Stand-in for UnityEngine.Texture2D: an image. Pixels are not decoded here: every texture is
// blank (transparent).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        internal Texture2D(string name, int width, int height)
        {
            this.name = name;
            this.width = width;
            this.height = height;
        }

        public Color GetPixel(int x, int y) => Color.clear;
    }
}
