// Stand-in for UnityEngine.Material: shader settings; nothing is drawn, so they are not kept.
namespace UnityEngine
{
    public class Material : Object
    {
        internal Material(string name)
        {
            this.name = name;
        }

        public void SetVector(string name, Vector4 value)
        {
        }
    }
}
