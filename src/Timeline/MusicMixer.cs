/*
 * Track mixer that, in play mode only, starts the music of the track's first input through the
 * audio manager once per playable lifetime. The launched flag stops repeats on later frames and is
 * cleared when the playable is destroyed, so a rebuilt graph starts the music again.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Fenmetro
{
    public class MusicMixer : PlayableBehaviour
    {
        MusicData _data;
        bool _launched;

        // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (Application.isPlaying)
            {
                if (_data == null)
                {
                    _data = new MusicData() { audioSource = playerData as AudioSource };
                }

                if (!_launched)
                {
                    // Only input 0 is read, so on a track with several clips only the first clip's
                    // music plays, whatever the current time or input weights.
                    ScriptPlayable<MusicBehaviour> sp = (ScriptPlayable<MusicBehaviour>)playable.GetInput(0);
                    MusicBehaviour musicBehavior = sp.GetBehaviour();

                    AudioClip music = musicBehavior.parameters.audioClip;
                    
                    MainSystem.audioManager.PlayMusic(music, loop: musicBehavior.parameters.loop);

                    _launched = true;
                }
            }
        }

        public override void OnPlayableDestroy(Playable playable)
        {
            _data = null;
            _launched = false;
        }

        public class MusicData
        {
            public AudioSource audioSource;
        }
    }
}
