/*
 * Runs the OnExit callback each time the state exits, so components outside the Animator can
 * react.
 */
using System;
using UnityEngine;

public class PippIdleAnimationPropCheck : StateMachineBehaviour
{
    public Action OnExit = () => { };

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        OnExit?.Invoke();
    }
}
