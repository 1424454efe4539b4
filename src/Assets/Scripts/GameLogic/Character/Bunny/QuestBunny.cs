/*
 * Adds quest hooks to a wild bunny by listening, while enabled, to a quest-complete node and, when
 * one is set, a zone node. Reaching the zone switches the bunny's state machine to path following.
 * Completing the quest restarts that machine in the jumping idle state. DisableBunny freezes the
 * body and collider and stops the state machine.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class QuestBunny : WildBunny
{
    [Header("Quest")]
    public ZoneElementNode elementNode;
    public QuestBunnyStates bunnyStates;
    public StampingNode stampingNode;
    public GameNode questCompleteNode;

    protected override void OnEnable()
    {
        base.OnEnable();

        // questCompleteNode is used without a null check, so it must be assigned before the
        // component is enabled; elementNode is optional.
        questCompleteNode.onStepDone += OnQuestComplete;

        if(elementNode)
        {
            elementNode.onStepDone += OnZoneReached;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        questCompleteNode.onStepDone -= OnQuestComplete;

        if (elementNode)
        {
            elementNode.onStepDone -= OnZoneReached;
        }
    }

    protected void OnZoneReached(GameNode node)
    {
        bunnyStates.SetCurrrent(bunnyStates.bunnyFollowPath);
    }

    public void DisableBunny()
    {
        body.velocity = Vector3.zero;
        body.isKinematic = true;
        bunnyCollider.enabled = false;
        bunnyStates.enabled = false;
        // Velocity was just zeroed, so the animator receives zero motion.
        bunnyAnimator.UpdateMotion(body.velocity.magnitude);
    }

    protected void OnQuestComplete(GameNode node)
    {
        bunnyStates.SetCurrrent(bunnyStates.bunnyJumpingIdle);
        bunnyStates.enabled = true;
    }
}
