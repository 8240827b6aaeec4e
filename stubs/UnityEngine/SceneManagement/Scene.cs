// Stand-in for UnityEngine.SceneManagement.Scene: the one scene of this host, holding every live game object.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>The live game objects without a parent, inactive ones too.</summary>
        public GameObject[] GetRootGameObjects() => GameObject.Live.Where(g => g && g.transform.parent == null).ToArray();
    }
}
