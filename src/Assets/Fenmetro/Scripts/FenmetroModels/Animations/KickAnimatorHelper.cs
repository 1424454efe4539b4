/*
 * Holds the Kicking bool true from the moment this state is entered until it exits.
 */
using UnityEngine;

public class KickAnimatorHelper : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        animator.SetBool("Kicking", true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        animator.SetBool("Kicking", false);
    }
}
