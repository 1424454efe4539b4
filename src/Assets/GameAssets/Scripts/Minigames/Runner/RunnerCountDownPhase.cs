/// <summary>
/// Enters the base countdown phase, then starts the Runner1MiniGame's tutorial-and-game coroutine;
/// any other minigame type makes the cast throw.
/// </summary>
public class RunnerCountDownPhase : CountDownPhase
{
    public override void EnterPhase()
    {
        base.EnterPhase();
        StartCoroutine(((Runner1MiniGame)minigameBase).InitializeTutorialAndGame());
    }
}
