/*
 * Score phase for the crab-herding game. On repeat it brings the shot screen in, cleans the stage,
 * and once the screen is in, moves on and takes the screen out again.
 */
using System;
using UnityEngine;

public class HerdingCrabsScorePhase : ScorePhase
{
    public SetShotScreen setShotScreen;
    public Transform[] endPositions;

    public override void EnterPhase()
    {
        base.EnterPhase();
        this.setShotScreen.GoOut((Action)null);
    }

    protected override void OnRepeatClicked()
    {
        this.setShotScreen.GoIn(new Action(OnShotScreenIn), SpeakerTitle.NONE);
        ((HerdingCrabsMinigame)minigameBase).CleanStage();
    }

    private void OnShotScreenIn()
    {
        // The base behaviour advances to the next phase, and it runs only after the shot screen
        // has fully come in.
        base.OnRepeatClicked();
        this.setShotScreen.GoOut((Action)null);
    }
}
