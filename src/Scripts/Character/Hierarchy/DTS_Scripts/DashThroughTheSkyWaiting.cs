/*
 * Waiting child that, on enable, immediately asks its parent to make flying current. While active,
 * it eases ForwardSpeed toward 0, zeroes TargetSpeed and records the facing as lastDirection each
 * frame. On grounded physics steps it runs waitingTask once and holds the body still.
 */
using UnityEngine;

namespace Character {
    public class DashThroughTheSkyWaiting : State
    {
        public System.Action waitingTask;
        /// <summary>
        /// Reset in OnEnable, so waitingTask runs at most once per activation.
        /// </summary>
        bool done;

        void OnEnable()
        {
            done = false;
            //Go to flying
            DashThroughTheSkyStates father = (DashThroughTheSkyStates)parent;
            father.SetCurrrent(father.flying);
            
        }
        void Update()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator bodyAnim = mlpCharacter.bodyController.characterModel.animator;
            float cFowardSpeed = bodyAnim.GetFloat("ForwardSpeed");
            bodyAnim.SetFloat("ForwardSpeed", Mathf.Lerp(cFowardSpeed, 0, 10 * Time.deltaTime));
            bodyAnim.SetFloat("TargetSpeed", 0);
            mlpCharacter.lastDirection = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
        }
        void FixedUpdate()
        {
          
            MLPCharacter mlpCharacter = GetCharacter();

            if (mlpCharacter.bodyController.grounded)
            {
                mlpCharacter.bodyController.characterModel.animator.SetBool("Grounded", true);
                if (!done)
                {
                    done = true;
                    if (null != waitingTask)
                    {
                        waitingTask();
                    }
                }
                mlpCharacter.bodyController.body.velocity = Vector3.zero;
                mlpCharacter.bodyController.body.angularVelocity = Vector3.zero;
            }
        }

    }
}
