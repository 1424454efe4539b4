/*
 * Moves the character between lanes while flying. A position interpolator carries it toward
 * destinationPoint, which GoTo sets on lane changes and StartTo sets with an immediate snap; the
 * interpolator is paused when the state is disabled. Update eases the animator's forward speed
 * toward a normal or boosted value and counts down Boost's timer. It also derives sideways speed
 * from the per-frame change in x, and pauses the flying audio while crashing, boosting or moving
 * sideways.
 */
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace Character
{
    public class DashThroughTheSkyFlying : State
    {
        //===============================================================
        // Custom data types ============================================
        //===============================================================
        public float velocityMove = 1;

        public float animForwardSpeed = 2.4f;
        public float animBoostForwardSpeed = 4;
        public float animBoostDuration = 1f;

        public float animSpeedMult = 1;


        Vector3 destinationPoint;
        //===============================================================
        // Callbacks   ==================================================
        //===============================================================
        float animSpeed = 1;

        /// <summary>
        /// Boost sets the flag and fills the timer. Update counts the timer down and clears the
        /// flag once the timer is no longer positive.
        /// </summary>
        bool boosting;
        float boostTimer;

        /// <summary>
        /// Seeded on enable so the first sideways speed measures only one frame of movement.
        /// </summary>
        Vector3 lastPos;

        [SerializeField] AudioSource audioSource;
        [SerializeField] AudioClip changeLaneClip;

        [SerializeField] FlyingAudio flyingAudio;

        void OnEnable()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator characterAnim = mlpCharacter.bodyController.characterModel.animator;
            mlpCharacter.bodyController.Move(Vector3.forward);
            animSpeed = animSpeedMult;

            // Resumes the interpolator paused by OnDisable and heads for the stored destination.
            mlpCharacter.gameObject.GetComponent<Fenmetro.PositionInterpolator>().Pause(false);
            mlpCharacter.gameObject.GetComponent<Fenmetro.PositionInterpolator>().InterpolateTo(destinationPoint);
            characterAnim.SetTrigger("FlyingMinigame");
            lastPos = transform.position;
        }
        void OnDisable()
        {
            GetCharacter().gameObject.GetComponent<Fenmetro.PositionInterpolator>().Pause(true);
        }
        void Update()
        {
            MLPCharacter mlpCharacter = GetCharacter();
            Animator characterAnim = mlpCharacter.bodyController.characterModel.animator;

            float cFowardSpeed = characterAnim.GetFloat("ForwardSpeed");
            float currSpeed;
            // Uses the boosted speed while the timer is positive, so the default lasts
            // animBoostDuration, 1 second.
            if (boosting && boostTimer > 0)
            {
                currSpeed = animBoostForwardSpeed;
                boostTimer -= Time.deltaTime;
            }
            else
            {
                currSpeed = animForwardSpeed;
                boosting = false;
            }
            characterAnim.SetBool("FlyingBoost", boosting);

            var crash = characterAnim.GetFloat("FlyingCrashTimer");
            // Flying audio is silent during a crash, a boost, or any sideways movement measured on
            // the previous frame.
            if ((0 != crash) || (characterAnim.GetBool("FlyingBoost")) || (0 != characterAnim.GetFloat("FlyingSideSpeed")))
            {
                flyingAudio.Stop();
            }
            else
            {
                flyingAudio.Resume();
            }

            float speedMultiplier;
            // Eases down at rate 2 and up at rate 5. For example, ForwardSpeed 4 toward 2.4 at 60
            // fps moves to about 3.947.
            if (cFowardSpeed > currSpeed)
            {
                speedMultiplier = 2;
            }
            else
            {
                speedMultiplier = 5;
            }
            currSpeed = Mathf.Lerp(cFowardSpeed, currSpeed, speedMultiplier * Time.deltaTime);
            
            characterAnim.SetFloat("ForwardSpeed", currSpeed);
            characterAnim.SetFloat("TargetSpeed", currSpeed);


            // A zero deltaTime, as when paused, would divide by zero, so sideways speed keeps its
            // old value while lastPos still updates.
            if (0 != Time.deltaTime)
            {
                float xVelocity = (transform.position.x - lastPos.x) / Time.deltaTime;
                characterAnim.SetFloat("FlyingSideSpeed", xVelocity);
            }
            lastPos = transform.position;
        }
        public void GoTo(Vector3 positionToGo)
        {
            // Only a new destination restarts the interpolation, triggers FlyingChangeLane and
            // plays the lane sound, so repeated calls for the same lane do nothing.
            if(destinationPoint != positionToGo)
            {
                destinationPoint = positionToGo;
                MLPCharacter mlpCharacter = GetCharacter();

                mlpCharacter.gameObject.GetComponent<Fenmetro.PositionInterpolator>().InterpolateTo(destinationPoint);

                mlpCharacter.bodyController.characterModel.animator.SetTrigger("FlyingChangeLane");

                audioSource.PlayOneShot(changeLaneClip);
            }
        }
        public void MultiplyAnimSpeed(float sppedAnimMultiply)
        {
            animSpeed = animSpeedMult * sppedAnimMultiply;
        }
        /// <summary>
        /// Completes the interpolation at once, placing the character at the position without the
        /// lane-change trigger or sound. Unlike GoTo, it skips the equality check.
        /// </summary>
        public void StartTo(Vector3 positionToGo)
        {
            Component component = GetCharacter();

            destinationPoint = positionToGo;
            component.GetComponent<Fenmetro.PositionInterpolator>().InterpolateTo(destinationPoint);
            component.GetComponent<Fenmetro.PositionInterpolator>().CompleteCurrentInterpolation();
        }
        public void Boost()
        {
            boosting = true;
            boostTimer = animBoostDuration;
        }
        /// <summary>
        /// Only fires the animation; the audio pause in Update depends on the animator's
        /// FlyingCrashTimer.
        /// </summary>
        public void Crash()
        {
            GetCharacter().bodyController.characterModel.animator.SetTrigger("RollerbladeCrash");
        }

    }
}
