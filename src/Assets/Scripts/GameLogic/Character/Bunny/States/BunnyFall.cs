/*
 * Hands the quest bunny over to a FallingObject while this state is active. The body is kinematic
 * and the detection area is off until disable restores both. The falling object's start and finish
 * events play the fall and land animations, and finishing raises onEnd.
 */
using UnityEngine;

public class BunnyFall : Character.State
{
    public FallingObject fallingObject;

    private QuestBunny questBunny;

    void OnEnable()
    {
        fallingObject.onFinishFalling += OnFinishedFalling;
        fallingObject.onFallStart += OnFallStart;

        questBunny = GetCharacter<QuestBunny>();
        questBunny.body.isKinematic = true;
        questBunny.detectionArea.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        fallingObject.onFinishFalling -= OnFinishedFalling;
        fallingObject.onFallStart -= OnFallStart;

        questBunny.body.isKinematic = false;
        questBunny.detectionArea.gameObject.SetActive(true);
    }

    private void OnFallStart(float fallTime)
    {
        questBunny.bunnyAnimator.Fall();
    }

    private void OnFinishedFalling()
    {
        questBunny.bunnyAnimator.Land();
        onEnd.Invoke();
    }
}
