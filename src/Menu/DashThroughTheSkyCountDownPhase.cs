/*
 * Count-down phase for one minigame: on entry it starts that minigame's tutorial-and-game
 * coroutine, and every update also polls its controls.
 */
using UnityEngine;

public class DashThroughTheSkyCountDownPhase : CountDownPhase
{
    //---OTHER FIELDS
    DashThroughTheSkyMiniGame game;

    //---INITPHASE
    public override void EnterPhase()
    {
        base.EnterPhase();

        game = (DashThroughTheSkyMiniGame)minigameBase;
        StartCoroutine(game.InitializeTutorialAndGame());
    }

    //---UPDATEPHASE
    public override void UpdatePhase()
    {
        base.UpdatePhase();


        // game is only assigned in EnterPhase, so an update before entry would hit null.
        game.UpdateControls();
    }
}
