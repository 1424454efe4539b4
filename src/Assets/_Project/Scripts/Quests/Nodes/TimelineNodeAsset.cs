/*
 * Holds the PlayableDirector that TimelineNode plays, pauses and skips.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineNodeAsset : MonoBehaviour
{
    public PlayableDirector director;
}
