// Stand-in for Unity's AudioSource, AudioClip and UnityEngine.Audio mixers: a source plays its clip for the clip's length (over pitch) in frame time and gives the spectrum of the clip's data at its time; mixers keep their exposed values.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>
        /// Accepts any name and always returns true; Unity's SetFloat returns false for a name that
        /// is not an exposed parameter of the mixer.
        /// </summary>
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
    public enum FFTWindow
    {
        Rectangular,
        Triangle,
        Hamming,
        Hanning,
        Blackman,
        BlackmanHarris
    }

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

        float[] _data;

        public bool SetData(float[] data, int offsetSamples)
        {
            _data = _data ?? new float[samples * channels];
            System.Array.Copy(data, 0, _data, offsetSamples * channels, System.Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }

        internal float Sample(int index, int channel, bool loop)
        {
            if (_data == null || samples == 0 || (!loop && index >= samples))
            {
                return 0f;
            }
            return _data[(index % samples) * channels + System.Math.Min(channel, channels - 1)];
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

        /// <summary>
        /// volumeScale is ignored: a one-shot only records the clip's length, so isPlaying stays
        /// true until it runs out. Unity plays it at volume times volumeScale.
        /// </summary>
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

        /// <summary>
        /// Takes any array length through a direct DFT of the main clip's samples; Unity requires a
        /// power of two from 64 to 8192.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            System.Array.Clear(samples, 0, samples.Length);
            if (!isPlaying || m_audioClip == null)
            {
                return;
            }
            int n = samples.Length * 2;
            int start = (int)(_time * m_audioClip.frequency);
            float[] input = new float[n];
            double windowSum = 0;
            for (int i = 0; i < n; i++)
            {
                double x = 2 * System.Math.PI * i / (n - 1);
                double w = window == FFTWindow.Rectangular ? 1 : window == FFTWindow.Triangle ? 1 - System.Math.Abs(2.0 * i / (n - 1) - 1)
                    : window == FFTWindow.Hamming ? 0.54 - 0.46 * System.Math.Cos(x) : window == FFTWindow.Hanning ? 0.5 - 0.5 * System.Math.Cos(x)
                    : window == FFTWindow.Blackman ? 0.42 - 0.5 * System.Math.Cos(x) + 0.08 * System.Math.Cos(2 * x)
                    : 0.35875 - 0.48829 * System.Math.Cos(x) + 0.14128 * System.Math.Cos(2 * x) - 0.01168 * System.Math.Cos(3 * x);
                input[i] = (float)(m_audioClip.Sample(start + i, channel, m_Loop) * w * m_Volume);
                windowSum += w;
            }
            double[] cos = new double[n], sin = new double[n];
            for (int i = 0; i < n; i++)
            {
                cos[i] = System.Math.Cos(2 * System.Math.PI * i / n);
                sin[i] = System.Math.Sin(2 * System.Math.PI * i / n);
            }
            for (int k = 0; k < samples.Length; k++)
            {
                double re = 0, im = 0;
                for (int i = 0; i < n; i++)
                {
                    re += input[i] * cos[k * i % n];
                    im -= input[i] * sin[k * i % n];
                }
                samples[k] = (float)(System.Math.Sqrt(re * re + im * im) / windowSum);
            }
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
            // Time advances with the absolute pitch on unscaled frame time, so a negative pitch
            // still moves forward, whereas Unity plays the clip backwards.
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
