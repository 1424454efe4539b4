/*
 * Runner initialization phase. It instantiates the minigame with the current player type and
 * characters, then refreshes and activates the level generator for that type. The coroutine runs
 * up to its yield at once, so it moves to the next phase in the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using Fenmetro;
using UnityEngine;

public class RunnerInitializationPhase : InitializationPhase
{
    public override void MinigameBaseInstantiate()
    {
        minigameBase.Instantiate(minigame.GetMinigamePlayersType(), minigame.Characters);
        StartCoroutine(InitializeGenerator());
    }

    IEnumerator InitializeGenerator()
    {
        ((Runner1MiniGame)minigameBase).GetRunnerLevelGeneratorSelection().RefreshGenerator(minigame.GetMinigamePlayersType());
        ((Runner1MiniGame)minigameBase).GetRunnerLevelGeneratorSelection().ActivateGenerator();

        minigame.MoveToNextPhase();
        yield return null;
    }
}
