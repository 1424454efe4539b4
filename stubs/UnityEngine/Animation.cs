// Stand-in for Unity's Animator and its types: parameters, layer weights and the state last played, whose time runs with the frames and whose StateMachineBehaviours are called.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Settable and 1 by default here; Unity's AnimationClip.length is read-only and comes from
        /// the clip's keys.
        /// </summary>
        public float length { get; set; } = 1f;
    }

    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length)
        {
            this.fullPathHash = fullPathHash;
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public int fullPathHash { get; }
        public int shortNameHash { get; }
        public float normalizedTime { get; }
        public float length { get; }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == fullPathHash || hash == shortNameHash;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            public string name;
            public AnimationClip motion;
            public StateMachineBehaviour[] behaviours;
        }

        internal readonly List<State> states = new List<State>();
        readonly List<AnimationClip> _clips = new List<AnimationClip>();

        /// <summary>
        /// Settable here; Unity's animationClips is read-only, and parameters and layerCount belong
        /// to the Animator, not the RuntimeAnimatorController.
        /// </summary>
        public AnimationClip[] animationClips
        {
            get => _clips.ToArray();
            set
            {
                _clips.Clear();
                _clips.AddRange(value);
            }
        }

        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];

        public int layerCount { get; set; } = 1;

        internal float LengthOf(string state)
        {
            AnimationClip clip = states.FirstOrDefault(s => s.name == state)?.motion ?? _clips.FirstOrDefault(c => c != null && c.name == state);
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }
    }

    public class Animator : MonoBehaviour
    {
        class Parameter
        {
            public string name;
            public AnimatorControllerParameterType type;
            public float value;
        }

        class State
        {
            public string name;
            public float time;
            public float length;
            public StateMachineBehaviour[] behaviours;
        }

        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;
        readonly Dictionary<int, Parameter> _parameters = new Dictionary<int, Parameter>();
        readonly Dictionary<int, State> _states = new Dictionary<int, State>();
        readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        readonly Dictionary<string, StateMachineBehaviour[]> _behaviours = new Dictionary<string, StateMachineBehaviour[]>();
        bool _bound;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            int hash = (int)~crc;
            if (name != null)
            {
                _names[hash] = name;
            }
            return hash;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                _parameters.Clear();
                _states.Clear();
                _behaviours.Clear();
                _bound = false;
                if (isActiveAndEnabled)
                {
                    EnterDefault();
                }
            }
        }

        public float speed
        {
            get => m_Speed;
            set => m_Speed = value;
        }

        public int layerCount => m_Controller != null ? m_Controller.layerCount : 0;

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                Bind();
                var declared = m_Controller != null ? m_Controller.parameters.ToList() : new List<AnimatorControllerParameter>();
                foreach (KeyValuePair<int, Parameter> pair in _parameters)
                {
                    if (!declared.Any(p => p.nameHash == pair.Key))
                    {
                        declared.Add(new AnimatorControllerParameter { name = pair.Value.name, type = pair.Value.type });
                    }
                }
                return declared.ToArray();
            }
        }

        void Bind()
        {
            if (_bound)
            {
                return;
            }
            _bound = true;
            if (m_Controller == null)
            {
                return;
            }
            foreach (AnimatorControllerParameter p in m_Controller.parameters)
            {
                float value = p.type == AnimatorControllerParameterType.Float ? p.defaultFloat
                    : p.type == AnimatorControllerParameterType.Int ? p.defaultInt
                    : p.defaultBool ? 1f : 0f;
                _parameters[p.nameHash] = new Parameter { name = p.name, type = p.type, value = value };
            }
            foreach (RuntimeAnimatorController.State s in m_Controller.states)
            {
                StringToHash(s.name);
                _behaviours[s.name] = (s.behaviours ?? new StateMachineBehaviour[0]).Select(b => Instantiate(b)).ToArray();
            }
        }

        Parameter Param(int id, AnimatorControllerParameterType type)
        {
            Bind();
            // An undeclared parameter is created here; Unity logs that the parameter does not
            // exist and leaves it unset.
            if (!_parameters.TryGetValue(id, out Parameter p))
            {
                _names.TryGetValue(id, out string name);
                p = new Parameter { name = name, type = type };
                _parameters[id] = p;
            }
            return p;
        }

        float Value(int id)
        {
            Bind();
            return _parameters.TryGetValue(id, out Parameter p) ? p.value : 0f;
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetFloat(int id, float value) => Param(id, AnimatorControllerParameterType.Float).value = value;

        public float GetFloat(string name) => GetFloat(StringToHash(name));

        public float GetFloat(int id) => Value(id);

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value) => Param(id, AnimatorControllerParameterType.Bool).value = value ? 1f : 0f;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => Value(id) != 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);

        public void SetInteger(int id, int value) => Param(id, AnimatorControllerParameterType.Int).value = value;

        public int GetInteger(string name) => (int)Value(StringToHash(name));

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        /// <summary>
        /// No transition reads the trigger, so it stays set until ResetTrigger; Unity clears a
        /// trigger once a transition consumes it.
        /// </summary>
        public void SetTrigger(int id) => Param(id, AnimatorControllerParameterType.Trigger).value = 1f;

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id) => Param(id, AnimatorControllerParameterType.Trigger).value = 0f;

        public float GetLayerWeight(int layerIndex)
        {
            return _layerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f;
        }

        /// <summary>
        /// Any index and weight is kept; Unity holds the base layer at weight 1.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight)
        {
            _layerWeights[layerIndex] = weight;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            Bind();
            return _behaviours.Values.SelectMany(b => b).OfType<T>().FirstOrDefault();
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Bind();
            int l = layer < 0 ? 0 : layer;
            _states.TryGetValue(l, out State current);
            string name;
            if (stateNameHash == 0)
            {
                if (current == null)
                {
                    return;
                }
                name = current.name;
            }
            else if (!_names.TryGetValue(stateNameHash, out name))
            {
                Debug.LogWarning("Animator.Play: State could not be found");
                return;
            }
            // The state changes and OnStateEnter runs at once; Unity applies Play at the next
            // animator update.
            bool change = current == null || current.name != name;
            State next = change ? NewState(name) : current;
            if (!float.IsNegativeInfinity(normalizedTime))
            {
                next.time = normalizedTime * next.length;
            }
            if (change)
            {
                Enter(next, l, current);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Bind();
            return _states.TryGetValue(layerIndex, out State s) ? Info(s, layerIndex) : default;
        }

        State NewState(string name)
        {
            _behaviours.TryGetValue(name, out StateMachineBehaviour[] behaviours);
            return new State
            {
                name = name,
                length = m_Controller != null ? m_Controller.LengthOf(name) : 1f,
                behaviours = behaviours ?? new StateMachineBehaviour[0]
            };
        }

        void Enter(State next, int layer, State previous)
        {
            _states[layer] = next;
            if (previous != null)
            {
                foreach (StateMachineBehaviour b in previous.behaviours)
                {
                    b.OnStateExit(this, Info(previous, layer), layer);
                }
            }
            foreach (StateMachineBehaviour b in next.behaviours)
            {
                b.OnStateEnter(this, Info(next, layer), layer);
            }
        }

        void EnterDefault()
        {
            Bind();
            if (!_states.ContainsKey(0) && m_Controller != null && m_Controller.states.Count > 0)
            {
                Enter(NewState(m_Controller.states[0].name), 0, null);
            }
        }

        AnimatorStateInfo Info(State s, int layer)
        {
            // Unity builds the full path from the layer's name in the controller, not from "Layer
            // n".
            string layerName = layer == 0 ? "Base Layer" : "Layer " + layer;
            return new AnimatorStateInfo(StringToHash(layerName + "." + s.name), StringToHash(s.name), s.time / s.length, s.length);
        }

        void OnEnable()
        {
            EnterDefault();
        }

        /// <summary>
        /// Runs in script Update order with scaled time, without transitions or blending; Unity's
        /// Animator updates after all Update calls, as its updateMode sets.
        /// </summary>
        void Update()
        {
            foreach (KeyValuePair<int, State> pair in _states.ToList())
            {
                pair.Value.time += Time.deltaTime * m_Speed;
                foreach (StateMachineBehaviour b in pair.Value.behaviours)
                {
                    if (!_states.TryGetValue(pair.Key, out State s) || s != pair.Value)
                    {
                        break;
                    }
                    b.OnStateUpdate(this, Info(pair.Value, pair.Key), pair.Key);
                }
            }
        }
    }
}
