// Stand-in for Unity's AudioSource, AudioClip and UnityEngine.Audio mixers: a source plays its clip for the clip's length (over pitch) in frame time; mixers keep their exposed values.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip()
        {
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : MonoBehaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_StereoPan;
        readonly List<float> _oneShots = new List<float>();
        bool _playing;
        bool _paused;
        float _time;

        public AudioClip clip
        {
            get => m_audioClip;
            set
            {
                if (value != m_audioClip)
                {
                    _playing = false;
                    _paused = false;
                    _time = 0f;
                }
                m_audioClip = value;
            }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get => m_OutputAudioMixerGroup;
            set => m_OutputAudioMixerGroup = value;
        }

        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => m_Pitch;
            set => m_Pitch = Mathf.Clamp(value, -3f, 3f);
        }

        public float panStereo
        {
            get => m_StereoPan;
            set => m_StereoPan = Mathf.Clamp(value, -1f, 1f);
        }

        public bool isPlaying => !_paused && (_playing || _oneShots.Count > 0);

        public float time
        {
            get => _time;
            set => _time = m_audioClip != null ? Mathf.Clamp(value, 0f, m_audioClip.length) : 0f;
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (_playing)
            {
                _time = 0f;
            }
            _paused = false;
            _playing = m_audioClip != null;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _oneShots.Add(clip.length);
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _time = 0f;
            _oneShots.Clear();
        }

        public void Pause()
        {
            _paused = true;
        }

        public void UnPause()
        {
            _paused = false;
        }

        void OnEnable()
        {
            if (m_PlayOnAwake && m_audioClip != null)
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
            if (_paused)
            {
                return;
            }
            float step = Time.unscaledDeltaTime * Mathf.Abs(m_Pitch);
            for (int i = _oneShots.Count - 1; i >= 0; i--)
            {
                _oneShots[i] -= step;
                if (_oneShots[i] <= 0f)
                {
                    _oneShots.RemoveAt(i);
                }
            }
            if (!_playing)
            {
                return;
            }
            float length = m_audioClip != null ? m_audioClip.length : 0f;
            _time += step;
            if (_time >= length)
            {
                if (m_Loop && length > 0f)
                {
                    _time %= length;
                }
                else
                {
                    _playing = false;
                    _time = 0f;
                }
            }
        }
    }
}
