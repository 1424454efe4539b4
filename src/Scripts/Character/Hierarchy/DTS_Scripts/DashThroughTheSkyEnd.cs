/*
 * End state for the sky dash. It sets Movement to 0 and Grounded on enable. On the first grounded
 * physics step it runs waitingTask once. On every grounded step it then removes vertical velocity
 * while keeping horizontal motion.
 */
using UnityEngine;

namespace Character {
    public class DashThroughTheSkyEnd : State
    {
        public System.Action waitingTask;
       
        /// <summary>
        /// Reset in OnEnable, so waitingTask runs at most once per activation. A null callback is
        /// skipped.
        /// </summary>
        bool done;
        
        void OnEnable()
        {
            done = false;
            MLPCharacter character = GetCharacter();
            character.bodyController.characterModel.animator.SetInteger("Movement", 0);
            character.bodyController.characterModel.animator.SetBool("Grounded", true);
         }
        void Update()
        {
           
        }
        void FixedUpdate()
        {
            MLPCharacter mlpCharacter = GetCharacter();

            if (mlpCharacter.bodyController.grounded)
            {
              
                if (!done)
                {
                    done = true;
                    if (null != waitingTask)
                    {
                        waitingTask();
                    }
                }
                Rigidbody body = mlpCharacter.bodyController.body;
                body.velocity = Vector3.ProjectOnPlane(body.velocity, Vector3.up);
            }
        }

    }
}
