/*
 * Instantiates the minigame for its players type and characters, then refreshes and activates the
 * flying level generator before moving to the next phase.
 */
using System.Collections;

public class DashThroughTHeSkypInitializationPhase : InitializationPhase
{
  public override void MinigameBaseInstantiate()
  {
    minigameBase.Instantiate(minigame.GetMinigamePlayersType(), minigame.Characters);
    // The coroutine body runs synchronously inside StartCoroutine up to its yield, so the phase
    // advances during this call.
    StartCoroutine(InitializeGenerator());
  }

  IEnumerator InitializeGenerator()
  {
    ((DashThroughTheSkyMiniGame)minigameBase).GetFlyingLevelGeneratorSelection().RefreshGenerator(minigame.GetMinigamePlayersType());
    ((DashThroughTheSkyMiniGame)minigameBase).GetFlyingLevelGeneratorSelection().ActivateGenerator();
    minigame.MoveToNextPhase();
    yield return null;
  }
}
