// Stand-in for UnityEngine.UI.VertexHelper and UIVertex: the vertex and triangle lists a graphic fills in
// OnPopulateMesh.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector2 uv0;

        public static readonly UIVertex simpleVert = new UIVertex();
    }

    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        /// <summary>Adds four vertices and the two triangles 0-1-2 and 2-3-0 over them.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = vertices.Count;
            for (int i = 0; i < 4; i++)
                vertices.Add(verts[i]);
            indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }
    }
}
