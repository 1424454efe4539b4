/*
 * Phase that shows results. On entry it lets the game logic fill the score screen and restarts the
 * sequence node. The repeat button moves the minigame to its linked next phase. Both handlers are
 * attached only while the phase is enabled.
 */
using UnityEngine;
using Fenmetro;
using DG.Tweening;
using TMPro;
using I2.Loc;

public class ScorePhase : MinigamePhase
{
    [SerializeField] protected MinigameBase minigameBase;
    public SequenceNode sequenceNode;
    public ScoreScreen scoreScreen;

    private void OnEnable()
    {
        sequenceNode.onStepDone += LoadWinScene;
        scoreScreen.onRepeatClicked += OnRepeatClicked;
    }

    private void OnDisable()
    {
        sequenceNode.onStepDone -= LoadWinScene;
        scoreScreen.onRepeatClicked -= OnRepeatClicked;
    }

    protected virtual void OnRepeatClicked()
    {
        // Subclasses override this to do extra work before, or instead of, advancing.
        minigame.MoveToNextPhase();
    }

    public override void EnterPhase()
    {
        minigameBase.FillScores(scoreScreen);
        sequenceNode.ResetNode(true);
    }

    void LoadWinScene(GameNode gameNode)
    {

    }

    public override void ExitPhase()
    {
    }

    public override void UpdatePhase()
    {
    }
}
