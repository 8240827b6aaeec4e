// Stand-in for Spine's Spine.AnimationState: plays named animations on tracks, without skeleton data.
// Every animation lasts a nominal second. SetAnimation raises Start at once (and End for the entry it
// replaces); Update advances the tracks, raises Complete when a track passes the end of its animation
// (each loop, or once) and starts a queued AddAnimation entry when its delay has passed (End for the
// entry before it). ClearTracks raises End for each current entry.
using System.Collections.Generic;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class AnimationState
    {
        const float NominalDuration = 1f;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public event TrackEntryDelegate Start, Complete, End;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { Animation = new Animation(animationName), loop = loop };
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues after the track's last entry, starting delay seconds after it (delay &lt;= 0: at its end plus delay).</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
                return SetAnimation(trackIndex, animationName, loop);
            while (last.next != null)
                last = last.next;
            last.next = new TrackEntry { Animation = new Animation(animationName), loop = loop, delay = delay <= 0 ? NominalDuration + delay : delay };
            return last.next;
        }

        public void ClearTracks()
        {
            foreach (TrackEntry entry in tracks)
                if (entry != null)
                    End?.Invoke(entry);
            tracks.Clear();
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null)
                    continue;
                float before = entry.TrackTime;
                entry.TrackTime += delta;
                if (entry.loop ? (int)(entry.TrackTime / NominalDuration) > (int)(before / NominalDuration)
                    : before < NominalDuration && entry.TrackTime >= NominalDuration)
                    Complete?.Invoke(entry);
                if (entry.next != null && entry.TrackTime >= entry.next.delay && GetCurrent(i) == entry)
                {
                    entry.next.TrackTime = entry.TrackTime - entry.next.delay;
                    SetCurrent(i, entry.next);
                }
            }
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex)
                tracks.Add(null);
            TrackEntry old = tracks[trackIndex];
            tracks[trackIndex] = entry;
            if (old != null)
                End?.Invoke(old);
            Start?.Invoke(entry);
        }
    }
}
