// Stand-in for Unity's UnityEngine.Timeline: a timeline asset of tracks holding clips (weighted by their blend in and out), built into a playable graph of track mixers and clip playables.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>
    /// Only Blending is defined here; the real ClipCaps also has Looping, Extrapolation, ClipIn,
    /// SpeedMultiplier and All, with Blending at the same value.
    /// </summary>
    [Flags]
    public enum ClipCaps
    {
        None = 0,
        Blending = 1 << 4
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;

        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;

        public TrackBindingTypeAttribute(Type type)
        {
            this.type = type;
        }
    }

    public class TimelineClip
    {
        public double start;
        public double duration;
        public PlayableAsset asset;

        public double blendInDuration;
        public double blendOutDuration;

        public double end => start + duration;

        /// <summary>
        /// Weights ramp linearly across the blend-in and blend-out here; the real clip shapes them
        /// with its mix-in and mix-out curves, which are ease-in-out by default.
        /// </summary>
        internal float Weight(double time)
        {
            if (time < start || time > end)
            {
                return 0f;
            }
            double weight = 1d;
            if (blendInDuration > 0d && time < start + blendInDuration)
            {
                weight = (time - start) / blendInDuration;
            }
            if (blendOutDuration > 0d && time > end - blendOutDuration)
            {
                weight = Math.Min(weight, (end - time) / blendOutDuration);
            }
            return (float)weight;
        }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        readonly List<TimelineClip> _clips = new List<TimelineClip>();

        public override double duration
        {
            get
            {
                double end = 0d;
                foreach (TimelineClip clip in _clips)
                {
                    end = Math.Max(end, clip.end);
                }
                return end;
            }
        }

        public IEnumerable<TimelineClip> GetClips()
        {
            return _clips;
        }

        public TimelineClip CreateClip<T>() where T : PlayableAsset
        {
            T asset = ScriptableObject.CreateInstance<T>();
            double length = asset.duration;
            var clip = new TimelineClip
            {
                start = duration,
                duration = double.IsInfinity(length) || length <= 0d ? 5d : length,
                asset = asset
            };
            _clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return new Playable(graph.data.Add(null, inputCount));
        }

        public sealed override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return default;
        }
    }

    public class TimelineAsset : PlayableAsset
    {
        readonly List<TrackAsset> _tracks = new List<TrackAsset>();

        public override double duration
        {
            get
            {
                double end = 0d;
                foreach (TrackAsset track in _tracks)
                {
                    end = Math.Max(end, track.duration);
                }
                return end;
            }
        }

        public T CreateTrack<T>(string trackName) where T : TrackAsset, new()
        {
            T track = ScriptableObject.CreateInstance<T>();
            track.name = trackName;
            _tracks.Add(track);
            return track;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var root = new Playable(graph.data.Add(null, _tracks.Count));
            for (int i = 0; i < _tracks.Count; i++)
            {
                var clips = new List<TimelineClip>(_tracks[i].GetClips());
                Playable mixer = _tracks[i].CreateTrackMixer(graph, owner, clips.Count);
                if (mixer.node == null)
                {
                    continue;
                }
                mixer.node.track = _tracks[i];
                graph.Connect(mixer, 0, root, i);
                root.SetInputWeight(i, 1f);
                for (int j = 0; j < clips.Count; j++)
                {
                    Playable clipPlayable = clips[j].asset.CreatePlayable(graph, owner);
                    if (clipPlayable.node != null)
                    {
                        clipPlayable.node.clip = clips[j];
                        graph.Connect(clipPlayable, 0, mixer, j);
                    }
                }
            }
            return root;
        }
    }
}
