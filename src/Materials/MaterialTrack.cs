/*
 * Timeline track that accepts MaterialClip clips, binds to a Material, and mixes its inputs with a
 * MaterialMixer sized to the input count.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

namespace Fenmetro
{
    [TrackClipType(typeof(MaterialClip))]
    [TrackBindingType(typeof(Material))]
    public class MaterialTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<MaterialMixer>.Create(graph, inputCount);
        }
    }
}
