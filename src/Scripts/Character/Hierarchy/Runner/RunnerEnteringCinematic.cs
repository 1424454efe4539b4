/*
 * Fires the Brake trigger on enable. Every frame after that it holds the animator grounded and
 * braking, with TargetSpeed and ForwardSpeed pinned to the inspector values targetSpeed and
 * animForwardSpeed. No physics is applied.
 */
using UnityEngine;

namespace Character {
    public class RunnerEnteringCinematic : State
    {
        public float velocityMove = 1;
        public float animForwardSpeed = 10f;
        public float targetSpeed = 4.1f;
        public float timingEnd = 1;
        void OnEnable()
        {
            MLPCharacter character = GetCharacter();
            // Set once per activation; the Braking flag written in Update holds the pose
            // afterwards.
            character.bodyController.characterModel.animator.SetTrigger("Brake");
        }
        void OnDisable()
        {
            MLPCharacter mlpCharacter = GetCharacter();

        }
        void Update()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator animator = mlpCharacter.bodyController.characterModel.animator;
            mlpCharacter.bodyController.characterModel.animator.SetFloat("TargetSpeed", targetSpeed);
            mlpCharacter.bodyController.characterModel.animator.SetFloat("ForwardSpeed", animForwardSpeed);
            mlpCharacter.bodyController.characterModel.animator.SetBool("Grounded", true);
            animator.SetBool("Braking", true);
        }
        void FixedUpdate()
        {
           
        }
       

    }
}
