// Stand-in for the Spine runtime (spine-csharp): only the members this game calls. Track times advance,
// completion events fire; no bones, attachments or mixing are computed.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[0];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Count * 2));
            Items[Count++] = item;
        }

        public T Find(Predicate<T> match)
        {
            for (int i = 0; i < Count; i++) if (match(Items[i])) return Items[i];
            return default(T);
        }
    }

    public abstract class Timeline { }

    public class Animation
    {
        public Animation(string name, ExposedList<Timeline> timelines, float duration)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        /// <summary>Seconds of one pass.</summary>
        public float Duration { get; set; }
    }

    /// <summary>Skeleton data as loaded from an asset; a blank one holds no animations until some are added.</summary>
    public class SkeletonData
    {
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
        public SkeletonData SkeletonData { get; }
        /// <summary>Mix duration when none is set for a pair of animations.</summary>
        public float DefaultMix { get; set; }
    }

    public class TrackEntry
    {
        internal bool completeFired;
        internal float mixDuration;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1;
        public float AttachmentThreshold { get; set; }

        /// <summary>Raised at the end of each pass (a looping entry: every loop; otherwise once).</summary>
        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete() { Complete?.Invoke(this); }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        static readonly Animation Empty = new Animation("<empty>", new ExposedList<Timeline>(), 0);
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data) { Data = data; }

        public AnimationStateData Data { get; }
        public float TimeScale { get; set; } = 1;

        /// <summary>Replaces what the track plays; the new entry starts at time 0.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return tracks[trackIndex] = new TrackEntry(trackIndex, animation, loop);
        }

        /// <summary>Plays an empty animation (no duration) that mixes out over mixDuration and then leaves the track empty.</summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            TrackEntry entry = SetAnimation(trackIndex, Empty, false);
            entry.mixDuration = mixDuration;
            return entry;
        }


        /// <summary>Advances every track and raises Complete for the passes that ended.</summary>
        public void Update(float delta)
        {
            var completed = new List<TrackEntry>();
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e == null) continue;
                float last = e.TrackTime, d = e.Animation.Duration;
                e.TrackTime += delta * TimeScale * e.TimeScale;
                bool first = !e.completeFired;
                if (e.Loop ? d <= 0 || Math.Floor(e.TrackTime / d) > Math.Floor(last / d) : first && e.TrackTime >= d)
                {
                    e.completeFired = true;
                    completed.Add(e);
                }
                if (e.Animation == Empty && e.completeFired && e.TrackTime >= e.mixDuration) tracks[i] = null;
            }
            foreach (TrackEntry e in completed) e.OnComplete();
        }
    }
}
