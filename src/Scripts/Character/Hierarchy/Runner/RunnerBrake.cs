/*
 * Brake state for the runner game. On each grounded physics step it clears the jumping and braking
 * flags, zeroes TargetSpeed, ForwardSpeed and NormalizedAccelRate in the animator, and stops all
 * linear and angular motion.
 */
using UnityEngine;

namespace Character {
    public class RunnerBrake : State
    {
        void OnEnable()
        {
            Animator bodyAnimator = GetCharacter().bodyController.characterModel.animator;

        }
        void Update()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator bodyAnimator = GetCharacter().bodyController.characterModel.animator;


        }
        void FixedUpdate()
        {
            MLPCharacter mlpCharacter = GetCharacter();

            // Nothing happens until the body is grounded, so a brake entered in mid-air lets the
            // character keep falling under physics.
            if (mlpCharacter.bodyController.grounded)
            {
                Animator bodyAnimator = mlpCharacter.bodyController.characterModel.animator;

                bodyAnimator.SetBool("Grounded", true);
                bodyAnimator.SetBool("Jumping", false);
                bodyAnimator.SetBool("Braking", false);
                bodyAnimator.SetFloat("TargetSpeed", 0);
                bodyAnimator.SetFloat("ForwardSpeed", 0);
                bodyAnimator.SetFloat("NormalizedAccelRate", 0);

                mlpCharacter.bodyController.body.velocity = Vector3.zero;
                mlpCharacter.bodyController.body.angularVelocity = Vector3.zero;
            }
        }

    }
}
