// Stand-in for Unity's UnityEngine.Video: a VideoPlayer (a MonoBehaviour here, to step each frame) plays its clip for the clip's length.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public VideoClip(double length)
        {
            this.length = length;
        }

        public double length { get; }
    }

    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [field: SerializeField] public VideoClip clip { get; set; }
        [field: SerializeField] public string url { get; set; } = "";
        [field: SerializeField] public bool isLooping { get; set; }

        public bool isPlaying { get; private set; }
        public double time { get; set; }
        /// <summary>
        /// With only a url set, length stays 0 here, so such a video never reaches its loop point,
        /// unlike Unity once the url has been prepared.
        /// </summary>
        public double length => clip != null ? clip.length : 0.0;

        public event EventHandler loopPointReached;

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0.0;
        }

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.unscaledDeltaTime;
            if (length > 0.0 && time >= length)
            {
                if (isLooping)
                {
                    time %= length;
                }
                else
                {
                    Stop();
                }
                loopPointReached?.Invoke(this);
            }
        }
    }
}
