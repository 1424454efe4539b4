/*
 * Puts the character into a casting state: it brakes to a stop, plays the cast animation and
 * effects for the chosen mode, then runs a queued callback once it has settled. OnEnable starts
 * the visual sequence and schedules props and items to be restored after a mode-dependent delay.
 * FixedUpdate slows the body on the ground until it is nearly still, snaps it to zero and fires
 * waitingTask. The done flag makes sure that happens only once per activation. Update keeps the
 * animator in a standing pose and records the facing that Idling later uses as its target heading.
 */
using Fenmetro;
using UnityEngine;

namespace Character
{
    public class Alicorning : State
    {
        /// <summary>
        /// Speed removed per second by Decelerate, in units per second squared, not a force.
        /// </summary>
        public float acceleration = 10f;

        public AlicorningMode mode;
        /// <summary>
        /// hideFoldedTime and hideUnfoldedTime are the delays before wings are disabled and
        /// equipped items are shown again; unicycling uses the folded one.
        /// </summary>
        public float hideFoldedTime = 2f;
        public float hideUnfoldedTime = 2.15f;
        /// <summary>
        /// Seconds after the state ends before the magic voice line plays.
        /// </summary>
        public float voiceDelay = 1f;
        /// <summary>
        /// Run once, on the first grounded physics step where speed drops to 0.01 or below.
        /// </summary>
        public System.Action waitingTask;
        /// <summary>
        /// Cleared on each OnEnable and latched true once the body has stopped, so waitingTask
        /// cannot fire twice in one activation.
        /// </summary>
        bool done;
        /// <summary>
        /// When rollers are on, only these slots are hidden and restored, not every equipped item.
        /// </summary>
        private CustomizationSlot[] customizationFilter = new CustomizationSlot[]
        {
            CustomizationSlot.NECK, CustomizationSlot.BODY, CustomizationSlot.GLASSES
        };

        private void OnEnable()
        {
            done = false;
            MLPCharacter character = GetCharacter();
            Animator animator = character.bodyController.characterModel.animator;
            Rigidbody body = character.bodyController.body;

            // Only a body that is still moving gets the brake animation and skid sound.
            if (body.velocity.magnitude >= 0.01)
            {
                animator.SetBool("Braking", true);
                animator.SetTrigger("Brake");
                character.characterVSFX.sfx.PlaySkid();
            }

            string trigger;
            bool unfoldedMode;
            float hideTime;

            // Any mode other than the two named ones falls back to the EARTH setup.
            switch (mode)
            {
                case AlicorningMode.EARTH:
                    trigger = "EarthCast";
                    unfoldedMode = true;
                    hideTime = hideUnfoldedTime;
                    break;

                case AlicorningMode.UNICYCLING:
                    trigger = "UnicornCast";
                    unfoldedMode = false;
                    hideTime = hideFoldedTime;

                    // Only unicycling changes the unfolded prop and hides items at the start;
                    // EARTH still gets the delayed restore below.
                    character.builtinProps.EnableUnfolded(unfoldedMode);

                    if (character.builtinProps.IsRollersEnabled())
                    {
                        character.customization.ToggleEquippedItemsVisibility(
                            false, customizationFilter);
                    }
                    else
                    {
                        character.customization.ToggleEquippedItemsVisibility(
                            false);
                    }

                    break;

                default:
                    trigger = "EarthCast";
                    unfoldedMode = true;
                    hideTime = hideUnfoldedTime;
                    break;
            }

            BaseSystem.Get().vibrationHandler.Vibrate(1f, 2f, 0, VibrationType.magic);


            animator.SetTrigger(trigger);

            switch (mode)
            {
                case AlicorningMode.EARTH:
                    ((ExplorationStates)parent).character.characterVSFX.sfx.PlayEarthMagic();
                    break;

                case AlicorningMode.UNICYCLING:
                    ((ExplorationStates)parent)
                        .character.characterVSFX.sfx.PlayUnicyclingMagic();
                    break;
            }

            animator.SetTrigger("HoofGlow");
            character.characterVSFX.magicFX.Play();

            // Restores what the unicycling branch hid, after hideTime seconds, and also disables
            // the wings in every mode.
            BaseSystem.Get().asyncUtils.DelayedAction(() =>
            {
                character.builtinProps.DisableWings();
                if (character.builtinProps.IsRollersEnabled())
                {
                    character.customization.ToggleEquippedItemsVisibility(
                            true, customizationFilter);
                }
                else
                {
                    character.customization.ToggleEquippedItemsVisibility(true);
                }
            }, hideTime, true);
        }

        private void OnDisable()
        {
            MLPCharacter character = GetCharacter();
            character.bodyController.characterModel.animator.SetBool("Braking", false);
            BaseSystem.Get().asyncUtils.DelayedAction(() =>
            {
                // The Unity null check skips the voice if the character has been destroyed during
                // the delay.
                if (character)
                {
                    character.characterVSFX.sfx.magic.PlayRandom(1f);
                }
            }, voiceDelay, true);
        }

        private void Update()
        {
            MLPCharacter character = GetCharacter();

            Animator animator = character.bodyController.characterModel.animator;
            Rigidbody body = character.bodyController.body;

            animator.SetFloat("TargetSpeed", 0);
            animator.SetFloat("ForwardSpeed", body.velocity.magnitude);
            animator.SetFloat("TurnRate", 0f);
            animator.SetBool("Sliding", false);

            // Idling.Rotate steers toward lastDirection, so storing the flattened forward here
            // keeps the character facing the same way afterwards.
            character.lastDirection =
                Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
        }

        private void FixedUpdate()
        {
            MLPCharacter character = GetCharacter();

            if (character.bodyController.grounded)
            {
                Animator animator = character.bodyController.characterModel.animator;
                Rigidbody body = character.bodyController.body;

                // Spin is cleared on each grounded step so the character keeps facing one way
                // while it casts.
                body.angularVelocity = Vector3.zero;

                animator.SetBool("Grounded", true);
                animator.SetBool("Jumping", false);

                Decelerate();

                if (!done)
                {
                    // The 0.01 threshold matches the one OnEnable uses to decide whether to brake.
                    done = body.velocity.magnitude <= 0.01f;
                    if (done)
                    {
                        body.velocity = Vector3.zero;

                        if (waitingTask != null)
                        {
                            waitingTask();
                        }
                    }
                }
            }
        }

        void Decelerate()
        {
            Rigidbody body = GetCharacter().bodyController.body;

            // For example, with acceleration 10 and a 0.02 s fixed step, speed drops by 0.2 per
            // step, so 3 units/s reaches zero in 15 steps. Clamping at 0 keeps the direction from
            // flipping.
            float speed = Mathf.Max(body.velocity.magnitude - acceleration * Time.fixedDeltaTime, 0);

            body.velocity = speed * body.velocity.normalized;
        }
    }
}
