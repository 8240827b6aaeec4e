// Stand-in for UnityEngine.AudioSource: holds its clip and settings; nothing is heard, so a source plays from
// Play on while it has a clip.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying => playing && clip != null;

        public void Play() => playing = true;
    }
}
