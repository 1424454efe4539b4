/*
 * Blendable Timeline clip asset that creates a MaterialBehaviour playable, using its own
 * parameters object as the behaviour template.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Fenmetro
{
    public class MaterialClip : PlayableAsset, ITimelineClipAsset, ICloneableTimelineClip
    {
        public MaterialBehaviour parameters = new MaterialBehaviour();
        public ClipCaps clipCaps { get { return ClipCaps.Blending; } }

        public void CloneTimeLineClip(ICloneableTimelineClip cloneableTimelineClip)
        {
            MaterialClip source = cloneableTimelineClip as MaterialClip;

            // Copies the Params reference rather than its lists, so the cloned clip and the source
            // share the same lists.
            this.parameters.parameters = source.parameters.parameters;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return ScriptPlayable<MaterialBehaviour>.Create(graph, parameters);
        }
    }
}
