/*
 * TakingOff is a Timing state for the take-off wind-up: the base starts the delay timer, then the
 * animator is marked airborne and "Jump" is triggered; the base Update raises onEnd after the
 * delay.
 */
using UnityEngine;

namespace Character
{
    public class TakingOff : Timing
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            var animatior = this.GetCharacter().bodyController.characterModel.animator;
            animatior.SetBool("Grounded", false);
            animatior.SetBool("Jumping", true);
            animatior.SetTrigger("Jump");
        }
    }
}
