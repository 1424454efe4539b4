/*
 * Brake state for the sky dash. On enable it sets the animator's Movement to 0. On each grounded
 * physics step it marks the animator grounded and zeroes linear and angular velocity, holding the
 * character in place; while airborne, physics is left alone.
 */
using UnityEngine;

namespace Character {
    public class DashThroughTheSkyBrake : State
    {
        void OnEnable()
        {
            GetCharacter().bodyController.characterModel.animator.SetInteger("Movement", 0);
        }
        void Update()
        {
          
            Animator bodyAnimator = GetCharacter().bodyController.characterModel.animator;


        }
        void FixedUpdate()
        {
            MLPCharacter mlpCharacter = GetCharacter();

            if (mlpCharacter.bodyController.grounded)
            {
                mlpCharacter.bodyController.characterModel.animator.SetBool("Grounded", true);
                mlpCharacter.bodyController.body.velocity = Vector3.zero;
                mlpCharacter.bodyController.body.angularVelocity = Vector3.zero;
            }
        }
    }
}
