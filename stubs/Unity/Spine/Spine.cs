// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton data with named animations and
// their durations, and an AnimationState with tracks: SetAnimation, AddAnimation after a delay,
// GetCurrent, advanced with the frames and the graphic's timeScale. Nothing is drawn. The
// animation type is named AnimationInfo so that it does not clash with UnityEngine.Animation.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    [Serializable]
    public class AnimationInfo
    {
        [SerializeField] private string name;
        [SerializeField] private float duration;

        public AnimationInfo() { }

        public AnimationInfo(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name => name;
        public float Duration => duration;
    }

    public class SkeletonData
    {
        private readonly List<AnimationInfo> _animations;
        internal SkeletonData(List<AnimationInfo> animations) => _animations = animations;
        public AnimationInfo FindAnimation(string animationName) => _animations.Find(a => a.Name == animationName);
    }

    public class TrackEntry
    {
        internal float delay;
        internal TrackEntry next;

        public AnimationInfo Animation { get; internal set; }
        public float TrackTime { get; internal set; }
    }

    public class AnimationState
    {
        private readonly SkeletonData _data;
        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(SkeletonData data) => _data = data;

        private AnimationInfo Find(string animationName) =>
            _data.FindAnimation(animationName) ?? throw new ArgumentException($"Animation not found: {animationName}");

        // Nothing is drawn, so whether an entry loops changes nothing here.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            _tracks[trackIndex] = new TrackEntry { Animation = Find(animationName) };

        // A delay of zero or less starts the entry when the one before it ends (plus the delay).
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { Animation = Find(animationName) };
            // On an empty track the entry becomes current at once and the delay is dropped, while
            // Spine keeps the delay on such an entry and holds back its track time until the delay
            // has passed.
            if (!_tracks.TryGetValue(trackIndex, out var last)) return _tracks[trackIndex] = entry;
            while (last.next != null) last = last.next;
            entry.delay = delay <= 0 ? last.Animation.Duration + delay : delay;
            last.next = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) => _tracks.TryGetValue(trackIndex, out var entry) ? entry : null;

        public void Update(float delta)
        {
            foreach (var track in new List<int>(_tracks.Keys))
            {
                var entry = _tracks[track];
                entry.TrackTime += delta;
                while (entry.next != null && entry.TrackTime >= entry.next.delay)
                {
                    var left = entry.TrackTime - entry.next.delay;
                    entry = _tracks[track] = entry.next;
                    entry.TrackTime = left;
                }
            }
        }
    }
}

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpineAnimationAttribute : Attribute
    {
        public SpineAnimationAttribute(string startsWith = "", string dataField = "") { }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        [SerializeField] private List<AnimationInfo> animations = new List<AnimationInfo>();
        private SkeletonData _data;

        /// <summary>
        /// The quiet argument is ignored and no skeleton file is read: the data is built once from
        /// the serialized animation list and keeps a reference to that same list.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) => _data ??= new SkeletonData(animations);
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation = "";
        public bool startingLoop;
        public float timeScale = 1;
        private Spine.AnimationState _state;

        private void Awake()
        {
            if (startingAnimation != "") AnimationState.SetAnimation(0, startingAnimation, startingLoop);
        }

        public SkeletonData SkeletonData => skeletonDataAsset.GetSkeletonData(false);
        public Spine.AnimationState AnimationState => _state ??= new Spine.AnimationState(SkeletonData);

        private void Update() => _state?.Update(Time.deltaTime * timeScale);
    }
}
