// Stand-in for UnityEngine.LayerMask: the layer names; only the engine's built-in layers exist here.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>The layer index of a name, -1 when there is no such layer.</summary>
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(builtInLayers, layerName);
    }
}
