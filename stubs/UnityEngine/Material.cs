// Stand-in for UnityEngine.Material: shader settings; the vectors set are kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        internal Material(string name)
        {
            this.name = name;
        }

        public void SetVector(string name, Vector4 value) => vectors[name] = value;

        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 value) ? value : default(Vector4);
    }
}
