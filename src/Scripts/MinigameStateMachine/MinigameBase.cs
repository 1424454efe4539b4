/*
 * Abstract base for a minigame's game logic. The phases call Instantiate with the mode and the
 * spawned characters, then StartGame, UpdateGame and FinishGame, and read results through
 * GetScores. While enabled it follows the pause screen, pausing its music on pause and resuming it
 * on unpause.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MinigameBase : GameNode
{
    public PlayableScene playableScene;
    public List<MLPCharacter> Characters { get; private set; }
    public MinigamePlayersType Mode { get; private set; }
    public AudioSource audioSource;
    public abstract bool Active { get; }

    public virtual void Instantiate(MinigamePlayersType minigameMode, List<MLPCharacter> characters)
    {
        Mode = minigameMode;
        Characters = characters;
    }

    protected virtual void OnEnable()
    {
        playableScene.pauseScreen.onPauseToggled += OnPauseToggled;
    }

    protected virtual void OnDisable()
    {
        playableScene.pauseScreen.onPauseToggled -= OnPauseToggled;
    }

    public abstract Score[] GetScores();
    public abstract void StartGame();
    public abstract void UpdateGame();
    public abstract void FinishGame();
    public abstract void StartTutorial();
    public virtual void FillScores(ScoreScreen scoreScreen) { }

    internal void OnPauseToggled(bool paused)
    {
        if (paused && audioSource.isPlaying)
        {
            audioSource.Pause();
            return;
        }
            
        // Music resumes only if its playback time is above zero, so a source that was never
        // started stays silent. Pausing a source that is not playing does nothing.
        if (!paused && audioSource.time > 0)
        {
            audioSource.Play();
            return;
        }
    }

    public void StopMusic()
    {
        audioSource.Stop();
    }
}
