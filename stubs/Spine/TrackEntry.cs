// Stand-in for Spine's Spine.TrackEntry: one animation played on a track of an AnimationState.
namespace Spine
{
    public class TrackEntry
    {
        internal bool loop;
        internal float delay;
        internal TrackEntry next;

        public Animation Animation { get; internal set; }
        public float TrackTime { get; set; }
    }
}
