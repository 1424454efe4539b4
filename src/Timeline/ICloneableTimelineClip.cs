/*
 * Contract for timeline clips that are handed another such clip to clone from.
 */
namespace Fenmetro
{
    public interface ICloneableTimelineClip
    {
        void CloneTimeLineClip(ICloneableTimelineClip cloneableTimelineClip);
    }
}
