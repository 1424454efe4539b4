// Stand-in for Unity's PlayableDirector: plays its asset's graph in frame time, evaluates the timeline tracks on their bindings and raises stopped at the end.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public class PlayableDirector : MonoBehaviour
    {
        [SerializeField] PlayableAsset m_PlayableAsset;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;

        readonly Dictionary<Object, Object> _bindings = new Dictionary<Object, Object>();
        PlayableGraph _graph;
        PlayableNode _root;
        double _time;

        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set => m_PlayableAsset = value;
        }

        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public DirectorWrapMode extrapolationMode
        {
            get => m_WrapMode;
            set => m_WrapMode = value;
        }

        public PlayState state { get; private set; }

        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0d;

        public double time
        {
            get => _root != null ? _root.time : _time;
            set
            {
                _time = value;
                if (_root != null)
                {
                    _root.time = value;
                }
            }
        }

        public PlayableGraph playableGraph => _graph;

        public void SetGenericBinding(Object key, Object value)
        {
            _bindings[key] = value;
        }

        public void Play()
        {
            if (m_PlayableAsset == null)
            {
                return;
            }
            if (!_graph.IsValid())
            {
                _graph = PlayableGraph.Create();
                _root = m_PlayableAsset.CreatePlayable(_graph, gameObject).node ?? _graph.data.Add(null, 0);
                _root.duration = m_PlayableAsset.duration;
                _root.time = _time;
            }
            state = PlayState.Playing;
        }

        public void Pause()
        {
            state = PlayState.Paused;
        }

        public void Resume()
        {
            if (_graph.IsValid())
            {
                state = PlayState.Playing;
            }
        }

        public void Stop()
        {
            bool wasBuilt = _graph.IsValid();
            _graph.Destroy();
            _graph = default;
            _root = null;
            _time = 0d;
            state = PlayState.Paused;
            if (wasBuilt)
            {
                stopped?.Invoke(this);
            }
        }

        /// <summary>
        /// Visits only the root's inputs as track mixers and their inputs as clips; Unity evaluates
        /// a graph through its playable outputs.
        /// </summary>
        void Evaluate()
        {
            if (_root == null)
            {
                return;
            }
            double t = _root.time;
            foreach (PlayableNode mixer in _root.inputs)
            {
                if (mixer == null)
                {
                    continue;
                }
                mixer.time = t;
                for (int i = 0; i < mixer.inputs.Count; i++)
                {
                    Timeline.TimelineClip clip = mixer.inputs[i]?.clip;
                    if (clip != null)
                    {
                        mixer.weights[i] = clip.Weight(t);
                        mixer.inputs[i].time = t - clip.start;
                    }
                }
                Object binding = null;
                if (mixer.track != null)
                {
                    _bindings.TryGetValue(mixer.track, out binding);
                }
                mixer.Process(binding);
            }
        }

        void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }

        void Update()
        {
            if (state != PlayState.Playing || _root == null)
            {
                return;
            }
            double end = _root.duration;
            // Always uses scaled Time.deltaTime here; Unity's director also offers unscaled,
            // DSP-clock and manual timeUpdateMode settings.
            double t = _root.time + Time.deltaTime;
            if (t >= end)
            {
                if (m_WrapMode == DirectorWrapMode.None)
                {
                    _root.time = end;
                    Evaluate();
                    Stop();
                    return;
                }
                t = m_WrapMode == DirectorWrapMode.Loop && end > 0d ? t % end : end;
            }
            _root.time = t;
            Evaluate();
        }
    }
}
