// Stand-in for Unity's UnityEngine.Playables core: an in-memory graph of playables with inputs, weights, time and script behaviours.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public enum DirectorWrapMode
    {
        Hold,
        Loop,
        None
    }

    /// <summary>
    /// Empty here; Unity's FrameData reports values such as deltaTime and weight.
    /// </summary>
    public struct FrameData
    {
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct PlayableHandle
    {
        internal PlayableNode node;
    }

    sealed class PlayableNode
    {
        public PlayableGraphData graph;
        public PlayableBehaviour behaviour;
        public readonly List<PlayableNode> inputs = new List<PlayableNode>();
        public readonly List<float> weights = new List<float>();
        public PlayableNode output;
        public double time;
        public double duration = double.MaxValue;
        public Timeline.TrackAsset track;
        public Timeline.TimelineClip clip;

        public void Process(object playerData)
        {
            for (int i = 0; i < inputs.Count; i++)
            {
                if (inputs[i] != null && weights[i] > 0f)
                {
                    inputs[i].Process(playerData);
                }
            }
            // Only ProcessFrame runs; Unity also calls PrepareFrame on each behaviour before
            // processing.
            behaviour?.ProcessFrame(new Playable(this), new FrameData(), playerData);
        }
    }

    sealed class PlayableGraphData
    {
        public readonly List<PlayableNode> nodes = new List<PlayableNode>();
        public bool valid = true;

        public PlayableNode Add(PlayableBehaviour behaviour, int inputCount)
        {
            var node = new PlayableNode { graph = this, behaviour = behaviour };
            for (int i = 0; i < inputCount; i++)
            {
                node.inputs.Add(null);
                node.weights.Add(0f);
            }
            nodes.Add(node);
            return node;
        }
    }

    public struct Playable : IPlayable
    {
        internal PlayableNode node;

        internal Playable(PlayableNode node)
        {
            this.node = node;
        }

        public PlayableHandle GetHandle()
        {
            return new PlayableHandle { node = node };
        }
    }

    public struct ScriptPlayable<T> : IPlayable where T : PlayableBehaviour, new()
    {
        internal PlayableNode node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Create(graph, null, inputCount);
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            if (!graph.IsValid())
            {
                throw new InvalidOperationException("The PlayableGraph is invalid.");
            }
            T behaviour = new T();
            if (template != null)
            {
                behaviour = (T)Activator.CreateInstance(template.GetType());
                Cloner.CopyFields(template, behaviour, new Dictionary<object, object>());
            }
            return new ScriptPlayable<T> { node = graph.data.Add(behaviour, inputCount) };
        }

        public T GetBehaviour()
        {
            return (T)node?.behaviour;
        }

        public PlayableHandle GetHandle()
        {
            return new PlayableHandle { node = node };
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable.node);
        }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (!(playable.node?.behaviour is T))
            {
                throw new InvalidCastException("Incompatible playable cast: the playable is not a ScriptPlayable<" + typeof(T).Name + ">.");
            }
            return new ScriptPlayable<T> { node = playable.node };
        }
    }

    public struct PlayableGraph
    {
        internal PlayableGraphData data;

        public static PlayableGraph Create()
        {
            return new PlayableGraph { data = new PlayableGraphData() };
        }

        public bool IsValid()
        {
            return data != null && data.valid;
        }

        public void Destroy()
        {
            if (!IsValid())
            {
                return;
            }
            data.valid = false;
            foreach (PlayableNode node in data.nodes)
            {
                node.behaviour?.OnPlayableDestroy(new Playable(node));
            }
        }

        public Playable GetRootPlayable(int index)
        {
            return IsValid() ? new Playable(data.nodes.Where(n => n.output == null).ElementAtOrDefault(index)) : default;
        }

        /// <summary>
        /// Ignores sourceOutputPort and lets a source feed only one destination; Unity playables
        /// can have several output ports.
        /// </summary>
        public bool Connect<U, V>(U source, int sourceOutputPort, V destination, int destinationInputPort) where U : struct, IPlayable where V : struct, IPlayable
        {
            PlayableNode from = source.GetHandle().node;
            PlayableNode to = destination.GetHandle().node;
            if (from == null || to == null || from.output != null || destinationInputPort < 0 || destinationInputPort >= to.inputs.Count)
            {
                return false;
            }
            to.inputs[destinationInputPort] = from;
            from.output = to;
            return true;
        }
    }

    public static class PlayableExtensions
    {
        static PlayableNode Node<U>(U playable) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            if (node == null || !node.graph.valid)
            {
                throw new InvalidOperationException("This Playable is invalid.");
            }
            return node;
        }

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable
        {
            return Node(playable).inputs.Count;
        }

        public static Playable GetInput<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            return new Playable(Node(playable).inputs[inputIndex]);
        }

        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            return Node(playable).weights[inputIndex];
        }

        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
        {
            Node(playable).weights[inputIndex] = weight;
        }

        public static double GetDuration<U>(this U playable) where U : struct, IPlayable
        {
            return Node(playable).duration;
        }

        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            Node(playable).time = value;
        }
    }

    /// <summary>
    /// Lacks PrepareFrame, OnGraphStart, OnGraphStop, OnBehaviourPlay and OnBehaviourPause, which
    /// Unity's PlayableBehaviour has and calls.
    /// </summary>
    public abstract class PlayableBehaviour
    {
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => double.PositiveInfinity;

        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
