/*
 * Counts down a talk time read from the TalkDuration parameter on entry, keeping the Talking bool
 * true while time remains. It fires TalkExit once, on the update where the countdown runs out, and
 * entry also resets AltAnimBlend to 0.
 */
using UnityEngine;

public class AnimatorTalkHandler : StateMachineBehaviour
{
    private float talkTimer;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        talkTimer = animator.GetFloat("TalkDuration");
        animator.SetInteger("AltAnimBlend", 0);
    }

    private float talkWeight;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        if (talkTimer > 0f)
        {
            talkTimer -= Time.deltaTime;
            if (talkTimer <= 0f)
            {
                animator.SetTrigger("TalkExit");
                talkWeight = 0f;
            }
            else
            {
                talkWeight = 1f;
            }
        }
        else
        {
            talkWeight = 0f;
        }
        // talkWeight only ever holds 0 or 1, so this equality test is exact.
        animator.SetBool("Talking", talkWeight == 1f);
    }
}
