/*
 * Makes the player character hop through the children of destinationsParent with GuidedJump, going
 * forward or backward depending on which of two interaction nodes completes. Each finished jump
 * sets the character's exploration state to waiting and schedules the next jump 0.75 seconds later
 * through Invoke. Stepping past either end reports the step done, shows both interactions again if
 * repeatable, and switches the character to falling.
 */
using UnityEngine;

[RequireComponent(typeof(GuidedJump))]
public class JumpingSequenceNode : GameNode {
    public GuidedJump guidedJump;
    public Transform destinationsParent;

    public GameNode forwardInteraction;
    public GameNode backwardInteraction;

    public bool debugDraw;
    public bool repeatable = true;

    Transform[] destinations;

    MLPCharacter character;

    int current;
    bool forward = true;

    void OnEnable() {
        // The child list is cached on the first enable, in child order, and reused on every later
        // enable.
        if (destinations == null) {
            destinations = new Transform[destinationsParent ? destinationsParent.childCount : 0];
            for (int i = 0; i < destinations.Length; i++) {
                destinations[i] = destinationsParent.GetChild(i);
            }
        }
        // With fewer than two destinations nothing is hooked, so this node never raises
        // onStepDone.
        if (destinations.Length < 2) return;
        character = GetCharacter();
        guidedJump.OnJumpFinished += OnJumpFinished;

        forwardInteraction.onStepDone += OnInteracted;
        backwardInteraction.onStepDone += OnInteracted;
    }


    void OnDisable() {
        if (destinations.Length < 2) return;
        guidedJump.OnJumpFinished -= OnJumpFinished;

        forwardInteraction.onStepDone -= OnInteracted;
        backwardInteraction.onStepDone -= OnInteracted;
    }

    void OnJumpFinished() {
        var es = (Character.ExplorationStates)character.bodyController.states;
        es.SetCurrrent(es.waiting);
        current = forward ? current + 1 : current - 1;
        if (current < 0 || destinations.Length<=current) {
            onStepDone(this);

            if(repeatable) {
                forwardInteraction.gameObject.SetActive(true);
                backwardInteraction.gameObject.SetActive(true);
            }
            es.SetCurrrent(es.falling);
        } else {
            Invoke("Jump", 0.75f);
        }
    }

    void OnInteracted(GameNode node) {
        forward = node == forwardInteraction;
        // With 4 children, forward jumps go to 1, 2 and 3, and backward jumps go to 2, 1 and 0.
        // The next index past either end finishes the run.
        current = forward ? 1 : destinations.Length-2;
        Jump();

        forwardInteraction.gameObject.SetActive(false);
        backwardInteraction.gameObject.SetActive(false);
    }

    void Jump() {
        guidedJump.character = character;
        guidedJump.destination = destinations[current];
        guidedJump.Launch();
    }
}
