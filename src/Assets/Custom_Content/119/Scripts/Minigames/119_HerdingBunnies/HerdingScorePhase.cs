/*
 * The repeat flow runs behind a transition. Entering sends the shot screen out, and a repeat click
 * brings it in and cleans the stage. The base repeat runs only once the screen is in.
 */
using UnityEngine;

public class HerdingScorePhase : ScorePhase
{
    public SetShotScreen setShotScreen;
    public Transform[] endPositions;

    public override void EnterPhase()
    {
        base.EnterPhase();
        setShotScreen.GoOut(null);
    }

    protected override void OnRepeatClicked()
    {
        setShotScreen.GoIn(OnShotScreenIn, SpeakerTitle.NONE);
        ((HerdingBunniesMinigame)minigameBase).CleanStage();
    }

    private void OnShotScreenIn()
    {
        base.OnRepeatClicked();
        setShotScreen.GoOut(null);
    }
}
