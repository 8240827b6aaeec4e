// Stand-in for UnityEngine.Sprite: an area of a texture shown by the UI; nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
        internal Sprite(string name, Texture2D texture)
        {
            this.name = name;
            this.texture = texture;
            rect = new Rect(0f, 0f, texture.width, texture.height);
        }

        public Texture2D texture { get; }
        public Rect rect { get; }
    }
}
