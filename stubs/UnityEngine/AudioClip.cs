// Stand-in for UnityEngine.AudioClip: a sound asset, known by name only; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name)
        {
            this.name = name;
        }
    }
}
