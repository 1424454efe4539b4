/*
 * Plays a timeline as a quest step, finishing when its PlayableDirector raises stopped. The pause
 * screen's toggle is mirrored onto the director, pausing and resuming playback. Skipping jumps the
 * root playable to its duration and swaps the stopped handler, so the node deactivates itself and
 * calls the skip callback instead of reporting a normal finish.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineNode : GameNode
{
    public TimelineNodeAsset timelineNodeAsset;
    
    /// <summary>
    /// Set by Skip and called from OnTimelineStoppedSkip once the timeline has reached its end.
    /// </summary>
    private System.Action skipDone;

    private void OnEnable()
    {
        timelineNodeAsset.director.stopped += OnTimelineStopped;
        timelineNodeAsset.director.Play();

        PauseScreen pauseScreen = GetResource<PauseScreen>("");
        if (pauseScreen)
        {
            pauseScreen.onPauseToggled += OnPauseToggled;
        }
    }

    private void OnDisable()
    {
        timelineNodeAsset.director.stopped -= OnTimelineStopped;
        PauseScreen pauseScreen = GetResource<PauseScreen>("");
        if (pauseScreen)
        {
            pauseScreen.onPauseToggled -= OnPauseToggled;
        }
    }

    private void OnPauseToggled(bool paused)
    {
        if (paused)
        {
            timelineNodeAsset.director.Pause();
        }
        else
        {
            timelineNodeAsset.director.Resume();
        }
    }

    private void OnTimelineStopped(PlayableDirector director)
    {
        // Stopped events from any other director are ignored.
        if (timelineNodeAsset.director == director)
        {
            onStepDone(this);
        }
    }

    public override void Skip(System.Action skipDone)
    {
        // When this object is not active, skipping falls back to the base behaviour.
        if (gameObject.activeSelf)
        {
            this.skipDone = skipDone;
            double duration = timelineNodeAsset.director.playableGraph.GetRootPlayable(0).GetDuration();
            timelineNodeAsset.director.playableGraph.GetRootPlayable(0).SetTime(duration);
            timelineNodeAsset.director.stopped -= OnTimelineStopped;
            timelineNodeAsset.director.stopped += OnTimelineStoppedSkip;
        }
        else
        {
            base.Skip(skipDone);
        }
    }

    private void OnTimelineStoppedSkip(PlayableDirector director)
    {
        gameObject.SetActive(false);
        timelineNodeAsset.director.stopped -= OnTimelineStoppedSkip;
        skipDone();
    }
}
