/*
 * Runner race state for one character. Enabling it unpauses the character's PositionInterpolator
 * and aims it at destinationPoint; disabling it pauses the interpolator. Each frame, it eases the
 * animator's ForwardSpeed toward the normal or boost speed, and raises onJump on a jump press
 * while jumping is enabled.
 */
using System;
using UnityEngine;

namespace Character
{
    public class Racing : State
    {
        /// <summary>
        /// Starts as an empty delegate, so invoking it with no subscriber does not throw a
        /// NullReferenceException.
        /// </summary>
        public Action onJump = () => { };

        public float animForwardSpeed = 4.1f;
        public float animBoostForwardSpeed = 6f;
        public float animBoostDuration = 1f;
        public float animSpeedMult = 1;

        Vector3 destinationPoint;
        float animSpeed = 1;
        bool boosting;
        float boostTimer;
        bool jumpEnabled;

        void OnEnable()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator characterAnim = mlpCharacter.bodyController.characterModel.animator;
            animSpeed = animSpeedMult;

            mlpCharacter.gameObject.GetComponent<Fenmetro.PositionInterpolator>().Pause(false);
            mlpCharacter.gameObject.GetComponent<Fenmetro.PositionInterpolator>().InterpolateTo(destinationPoint);
            characterAnim.SetBool("Grounded", true);
            characterAnim.SetBool("Braking", false);
        }
        void OnDisable()
        {
            GetCharacter().gameObject.GetComponent<Fenmetro.PositionInterpolator>().Pause(true);
        }
        void Update()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator characterAnim = mlpCharacter.bodyController.characterModel.animator;

            float currSpeed = animForwardSpeed;
            // Boost speed holds until boostTimer runs out. With animBoostDuration at 1, that is
            // about one second of frames, after which boosting is cleared.
            if (boosting && boostTimer > 0)
            {
                currSpeed = animBoostForwardSpeed;
                boostTimer -= Time.deltaTime;
            }
            else
            {
                boosting = false;
            }

            float cFowardSpeed = characterAnim.GetFloat("ForwardSpeed");
            // Frame-rate-scaled easing: at 60 fps the factor is about 0.083, so each frame closes
            // roughly 8% of the gap to currSpeed.
            characterAnim.SetFloat("ForwardSpeed", Mathf.Lerp(cFowardSpeed, currSpeed, 5 * Time.deltaTime));
            characterAnim.SetFloat("TargetSpeed", currSpeed);

            if (jumpEnabled && mlpCharacter.input.GetButtonDown(MLPAction.JUMP))
            {
                onJump();
            }
        }
        public void GoTo(Vector3 positionToGo)
        {
            // A repeated call with the point already stored does not call InterpolateTo again.
            if (destinationPoint != positionToGo)
            {
                destinationPoint = positionToGo;
                GetCharacter().gameObject.GetComponent<Fenmetro.PositionInterpolator>().InterpolateTo(destinationPoint);
            }
        }
        public void StartTo(Vector3 positionToGo)
        {
            Component component = GetCharacter();

            destinationPoint = positionToGo;
            component.GetComponent<Fenmetro.PositionInterpolator>().InterpolateTo(destinationPoint);
            // Unlike GoTo, this starts the interpolation and then completes it at once.
            component.GetComponent<Fenmetro.PositionInterpolator>().CompleteCurrentInterpolation();
        }
        public void MultiplyAnimSpeed(float sppedAnimMultiply)
        {
            animSpeed = animSpeedMult * sppedAnimMultiply;
        }
        public void Boost(int position)
        {
            boosting = true;
            boostTimer = animBoostDuration;
            // The race position becomes the animation multiplier. For example, position 3 with
            // animSpeedMult 1 gives animSpeed 3.
            MultiplyAnimSpeed(position);
        }
        public void EnableJump(bool enable)
        {
            jumpEnabled = enable;
        }
        public void Crash()
        {
            GetCharacter().bodyController.characterModel.animator.SetTrigger("RollerbladeCrash");
        }
    }
}
