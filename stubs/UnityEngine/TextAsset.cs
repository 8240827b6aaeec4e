// Stand-in for UnityEngine.TextAsset: a text file loaded with Resources.Load.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(string name, string text)
        {
            this.name = name;
            this.text = text;
        }

        public string text { get; }
    }
}
