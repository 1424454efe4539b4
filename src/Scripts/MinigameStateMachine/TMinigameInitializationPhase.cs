/*
 * First phase of a minigame. It sets cameras for the player count, starts spawning ponies and
 * loops the intro clip if one is set. Once the ponies exist, the callback hands mode and
 * characters to the game logic and requests the next phase, which waits until loading is marked
 * done.
 */
using UnityEngine;

public class InitializationPhase : MinigamePhase
{
    public MinigameBase minigameBase;
    public AudioSource introSource;
    public AudioClip initializationClip;

    public override void EnterPhase()
    {
        minigame.InitializeCameras();

        StartCoroutine(minigame.InitializePonies(minigameBase.playableScene.inputs, MinigameBaseInstantiate));

        if (initializationClip != null)
        {
            introSource.clip = initializationClip;
            introSource.loop = true;
            introSource.Play();
        }
    }

    public virtual void MinigameBaseInstantiate()
    {
        minigameBase.Instantiate(minigame.GetMinigamePlayersType(), minigame.Characters);
        minigame.MoveToNextPhase();
    }


    public override void ExitPhase()
    {

    }

    public override void UpdatePhase()
    {
    }

    public void StopIntroLoop()
    {
        // Stops only when a clip was set, matching what EnterPhase started.
        if (initializationClip != null)
        {
            introSource.Stop();
        }
    }
}
