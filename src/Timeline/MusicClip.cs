/*
 * Blendable Timeline clip asset whose playable is a MusicBehaviour built from its parameters;
 * MusicMixer reads the audio clip and loop setting from it.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Fenmetro
{
    public class MusicClip : PlayableAsset, ITimelineClipAsset, ICloneableTimelineClip
    {
        public MusicBehaviour parameters = new MusicBehaviour();

        public ClipCaps clipCaps { get { return ClipCaps.Blending; } }

        public void CloneTimeLineClip(ICloneableTimelineClip cloneableTimelineClip)
        {
            MusicClip source = cloneableTimelineClip as MusicClip;

            // Shares the source's Params object instead of copying it, so later edits to either
            // clip affect both.
            this.parameters.parameters = source.parameters.parameters;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return ScriptPlayable<MusicBehaviour>.Create(graph, parameters);
        }
    }
}
