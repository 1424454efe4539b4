/*
 * Uses an Animator float as a stopwatch that restarts at 0 on entry and grows by the frame delta
 * until it reaches the threshold.
 */
using UnityEngine;

public class AnimatorTimer : StateMachineBehaviour
{
    public string timerParameterName;
    public string triggerParameterName;
    public float timerTriggerThreshold;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        animator.SetFloat(timerParameterName, 0f);
        animator.SetBool(triggerParameterName, false);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        var t = animator.GetFloat(timerParameterName);
        // Example: threshold 1 with 0.4 s frames gives 0, 0.4, 0.8, 1.2, so the trigger is set on
        // the fourth update and again on every later one, since the timer then stops growing.
        if (t >= timerTriggerThreshold)
        {
            animator.SetTrigger(triggerParameterName);
        }
        else
        {
            animator.SetFloat(timerParameterName, t + Time.deltaTime);
        }
    }
}
