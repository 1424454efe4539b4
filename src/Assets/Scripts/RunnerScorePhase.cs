/*
 * Runs the runner minigame's score phase, with a transition screen on top. Entering the phase
 * slides that screen out and stops the runner's generator three seconds later. Clicking repeat
 * first brings the screen in and cleans the stage, and only runs the base repeat once the screen
 * is fully in.
 */
using UnityEngine;
using Fenmetro;

public class RunnerScorePhase : ScorePhase
{
    public SetShotScreen setShotScreen;
    public Transform[] endPositions;

    override public void EnterPhase()
    {
        base.EnterPhase();
        for (int i = 0; i < minigame.Characters.Count; i++)
        {
        }
        setShotScreen.GoOut();

        // The generator keeps running for 3 seconds after the score phase starts, and the delayed
        // cast then turns it off.
        BaseSystem.Get().asyncUtils.DelayedAction(() => {
            (minigameBase as Runner1MiniGame).DeactivateGenerator();
        }, 3.0f);
    }

    protected override void OnRepeatClicked()
    {
        // The base repeat is passed as the screen's in-callback, so it starts only once the stage
        // is covered; CleanStage runs at once, behind the incoming screen.
        setShotScreen.GoIn(OnShotScreenIn);
        (minigameBase as Runner1MiniGame).CleanStage();
    }

    private void OnShotScreenIn()
    {
        base.OnRepeatClicked();
    }

    override public void ExitPhase()
    {
        base.ExitPhase();
        // The base phase exits first, and then the transition screen is sent out.
        setShotScreen.GoOut();
    }
}
