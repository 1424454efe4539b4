/*
 * On enable, stores the new clip as the level's background music, assigns it to the music source
 * and restarts playback; completion is reported from Update.
 */
using UnityEngine;

public class ChangeLevelBackgroundMusicNode : GameNode
{
    public AudioClip newBackgroundSound;

    private void OnEnable()
    {
        var levelExploration = GetResource<LevelExploration>("");
        levelExploration.backgroundMusicClip = newBackgroundSound;
        levelExploration.backgroundMusic.clip = levelExploration.backgroundMusicClip;
        levelExploration.backgroundMusic.Play();
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }
}
