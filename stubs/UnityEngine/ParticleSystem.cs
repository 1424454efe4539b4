// Stand-in for Unity's ParticleSystem: plays and emits over frame time (a non-looping system stops after its duration), particles live for their start lifetime; its module structs write through to the system.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : MonoBehaviour
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                constantMin = 0f;
                constantMax = constant;
            }

            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public float constant
            {
                get => constantMax;
                set => constantMax = value;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get => _system.m_Duration;
                set => _system.m_Duration = value;
            }

            public bool loop
            {
                get => _system.m_Looping;
                set => _system.m_Looping = value;
            }

            public bool playOnAwake
            {
                get => _system.m_PlayOnAwake;
                set => _system.m_PlayOnAwake = value;
            }

            public MinMaxCurve startLifetime
            {
                get => _system.m_StartLifetime;
                set => _system.m_StartLifetime = value;
            }

            public float simulationSpeed
            {
                get => _system.m_SimulationSpeed;
                set => _system.m_SimulationSpeed = value;
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get => _system.m_EmissionEnabled;
                set => _system.m_EmissionEnabled = value;
            }

            public MinMaxCurve rateOverTime
            {
                get => _system.m_RateOverTime;
                set => _system.m_RateOverTime = value;
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public Vector3 scale
            {
                get => _system.m_ShapeScale;
                // The scale is only stored here, because particles in this stub have no positions.
                // In Unity it reshapes the emission volume.
                set => _system.m_ShapeScale = value;
            }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] Vector3 m_ShapeScale = Vector3.one;
        readonly List<float> _ages = new List<float>();
        bool _playing;
        float _time;
        float _toEmit;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public bool isPlaying => _playing;

        public bool isEmitting => _playing;

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps._playing)
                {
                    ps._playing = true;
                    ps._time = 0f;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps._playing = false;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps._ages.Clear();
                ps._toEmit = 0f;
            }
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            if (!gameObject.activeInHierarchy)
            {
                return new ParticleSystem[0];
            }
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                Play(false);
            }
        }

        void OnDisable()
        {
            _playing = false;
            _ages.Clear();
            _toEmit = 0f;
        }

        void Update()
        {
            float dt = Time.deltaTime * m_SimulationSpeed;
            for (int i = _ages.Count - 1; i >= 0; i--)
            {
                _ages[i] += dt;
                // Every particle lives exactly constantMax seconds, and constantMin is never read.
                // Unity, in its two-constants mode, picks each particle's lifetime at random
                // between the two values.
                if (_ages[i] >= m_StartLifetime.constantMax)
                {
                    _ages.RemoveAt(i);
                }
            }
            if (!_playing)
            {
                return;
            }
            _time += dt;
            if (m_EmissionEnabled)
            {
                _toEmit += m_RateOverTime.constantMax * dt;
                for (; _toEmit >= 1f; _toEmit -= 1f)
                {
                    // No particle limit applies here. Unity's main module caps live particles at
                    // maxParticles, which defaults to 1000.
                    _ages.Add(0f);
                }
            }
            if (!m_Looping && _time >= m_Duration)
            {
                _playing = false;
            }
        }
    }
}
