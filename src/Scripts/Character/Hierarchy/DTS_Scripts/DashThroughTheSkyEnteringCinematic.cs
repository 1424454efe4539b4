/*
 * Keeps the animator grounded with Movement set to 1 on every frame while the entering cinematic
 * runs. No physics is applied.
 */
using UnityEngine;

namespace Character {
    public class DashThroughTheSkyEnteringCinematic : State
    {
        public float velocityMove = 1;
        public float animForwardSpeed = 10f;
        public float targetSpeed = 4.1f;
        public float timingEnd = 1;
        void OnEnable()
        {
            MLPCharacter character = GetCharacter();

        }
        void OnDisable()
        {
            MLPCharacter mlpCharacter = GetCharacter();

        }
        void Update()
        {
            MLPCharacter mlpCharacter = GetCharacter();

            // Written every frame rather than once, so these values hold for as long as the state
            // is active.
            mlpCharacter.bodyController.characterModel.animator.SetBool("Grounded", true);
            Animator animator = mlpCharacter.bodyController.characterModel.animator;
            animator.SetInteger("Movement", 1);
        }
        void FixedUpdate()
        {
           
        }
       

    }
}
