/*
 * Timeline track that accepts MusicClip clips, binds to an AudioSource, and creates a MusicMixer
 * with one input per clip.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

namespace Fenmetro
{
    [TrackClipType(typeof(MusicClip))]
    [TrackBindingType(typeof(AudioSource))]
    public class MusicTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<MusicMixer>.Create(graph, inputCount);
        }
    }
}
