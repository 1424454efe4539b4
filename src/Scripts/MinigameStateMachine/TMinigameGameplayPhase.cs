/*
 * Phase that runs the game itself. On entry it focuses the pause screen, starts the game and stops
 * the intro loop. Each update ticks the game and moves on once it is inactive. On exit it finishes
 * the game and stops its music.
 */
using UnityEngine;

public class GameplayPhase : MinigamePhase
{
    public SetShotScreen setShotScreen;
    [SerializeField] private MinigameBase minigameBase;

    private bool canMoveToNextPhase;

    public override void EnterPhase()
    {
        minigameBase.GetComponent<PlayableScene>().pauseScreen.Focus();
        minigameBase.StartGame();
        canMoveToNextPhase = true;
        minigame.StopIntroLoop();
    }

    public override void ExitPhase()
    {
        minigameBase.FinishGame();
        canMoveToNextPhase = false;
        minigameBase.StopMusic();
    }

    public override void UpdatePhase()
    {
        minigameBase.UpdateGame();

        if (!minigameBase.Active)
        {
            MoveToNextPhase();
        }
    }

    public void MoveToNextPhase()
    {
        // The flag makes the advance happen once, because UpdatePhase keeps calling this while the
        // game is inactive until the delayed switch exits the phase.
        if (canMoveToNextPhase)
        {
            canMoveToNextPhase = false;

            minigame.MoveToNextPhase();
        }
    }
}
