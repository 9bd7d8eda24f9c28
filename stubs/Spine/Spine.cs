// Stand-in for the Spine runtime (Spine, Spine.Unity): records the animation set on each track; nothing is played.
using System;
using System.Collections.Generic;

namespace Spine
{
    public sealed class TrackEntry
    {
        public string Animation { get; internal set; }
        public bool Loop { get; internal set; }
    }

    public sealed class AnimationState
    {
        internal readonly SortedDictionary<int, TrackEntry> tracks = new SortedDictionary<int, TrackEntry>();
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            tracks[trackIndex] = new TrackEntry { Animation = animationName, Loop = loop };
        /// <summary>The animations now set, track by track.</summary>
        public IEnumerable<TrackEntry> Tracks => tracks.Values;
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        [NonSerialized] Spine.AnimationState state;
        public Spine.AnimationState AnimationState => state ??= new Spine.AnimationState();
    }
}
