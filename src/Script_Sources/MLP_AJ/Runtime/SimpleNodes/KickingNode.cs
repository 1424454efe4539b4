/*
 * Pairs a stamping node with a sequence node. Kicks from the stamping node are relayed through
 * onKick. When the sequence reports done, the stamping node is switched off, the character goes
 * back to walking and this step is reported done.
 */
using System;
using UnityEngine;



public class KickingNode : GameNode {
    public SequenceNode sequenceNode;
    public StampingNode stampingNode;

    public Action onKick = () => { };
    public Action onReset = () => { };

    public bool autoDisable;

    void OnEnable() {
       sequenceNode.onStepDone += OnSequenceDone;
        stampingNode.onKick += OnKick;
    }

    void OnDisable() {
        sequenceNode.onStepDone -= OnSequenceDone;
        stampingNode.onKick -= OnKick;
    }

    void OnKick() {
        onKick();
    }

    void OnSequenceDone(GameNode questNode) {

        stampingNode.gameObject.SetActive(false);
        var es = (Character.ExplorationStates)GetCharacter().bodyController.states;
        es.Walk();
        onStepDone(this);


        // autoDisable switches this node off after its listeners have run.
        if(autoDisable) gameObject.SetActive(false);
    }
}
