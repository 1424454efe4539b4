/*
 * Positions itself just short of destination, facing it from the character's side, and asks the
 * character's exploration states to kick from there. Done is reported on the kick or when kicking
 * ends, depending on completeOnKick. Rollerblades are re-enabled if the character had them at the
 * start. Once timeout seconds pass, Update forces both callbacks.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class StampingNode : GameNode {
    public Transform destination;
    public Action onKick = () => { };

    public float timeout = 3;

    public bool completeOnKick;

    float startTime;

    bool hadRollers;

    void OnEnable() {
        startTime = Time.time;
        var character = GetCharacter();
        hadRollers = character.builtinProps.IsRollersEnabled();
        var forward = Vector3.ProjectOnPlane(destination.position - character.transform.position, Vector3.up).normalized;
        // Example: with the character at (0, 0, 0) and destination at (3, 5, 4), forward is (0.6,
        // 0, 0.8), so the node sits at (2.4, 5, 3.2).
        transform.position = destination.position - forward;
        transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
        var es = (Character.ExplorationStates)character.bodyController.states;
        es.Kick(transform, OnKick, OnKickingDone);
    }

    void OnKick() {
        onKick();

        if(completeOnKick) {
            onStepDone(this);
        }
    }

    void OnKickingDone() {
        if (hadRollers) {
            GetCharacter().builtinProps.EnableRollerblades();
        }

        if (!completeOnKick) {
            onStepDone(this);
        }
    }

    private void Update() {
        var time = Time.time - startTime;
        if (timeout < time) {
            OnKick();
            OnKickingDone();
        }
    }
}
