/*
 * Changes a character's speed while it stands in mud and plays crab digging sounds. On entry, the
 * walking state's speed and the current velocity are scaled by speedMultiplier, and the character
 * is recorded in sunny. Leaving the mud, or disabling it, sets the multiplier back to 1.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class CrabsMud : MonoBehaviour
{
    [SerializeField]
    MLPCharacter sunny;
    [SerializeField]
    float speedMultiplier;
    [SerializeField]
    AudioSource audioSourceIn;
    [SerializeField]
    AudioSource audioSourceOut;
    [SerializeField]
    List<AudioClip> crabIn;
    [SerializeField]
    List<AudioClip> crabOut;

    private void OnTriggerEnter(Collider other)
    {
        // Only trigger colliders count on entry. On exit, the same condition is checked after the
        // component lookup.
        if (other.isTrigger)
        {
            MLPCharacter crabsCharacter = other.GetComponent<MLPCharacter>();
            if (null != crabsCharacter)
            {
                sunny = crabsCharacter;
                (crabsCharacter.bodyController.states as Character.HerdingCrabsStates).walking.ApplySpeedMultiplier(speedMultiplier);
                // Velocity is also scaled so the change applies at once. For example, a
                // speedMultiplier of 0.5 halves a velocity of 4 to 2.
                crabsCharacter.bodyController.body.velocity = crabsCharacter.bodyController.body.velocity * speedMultiplier;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        MLPCharacter crabsCharacter = other.GetComponent<MLPCharacter>();
        if (null != crabsCharacter && other.isTrigger)
        {
            (crabsCharacter.bodyController.states as Character.HerdingCrabsStates).walking.ApplySpeedMultiplier(1);
            sunny = null;
        }
    }

    public void PlaySound(bool crabDigginIn)
    {
        // A request is dropped while its source is still playing. If crabDigginIn is true and
        // audioSourceIn is busy, the else branch is also skipped, so nothing plays.
        if (crabDigginIn && !audioSourceIn.isPlaying)
        {
            audioSourceIn.PlayOneShot(crabIn[Random.Range(0, crabIn.Count)]);
        }
        else if (!crabDigginIn && !audioSourceOut.isPlaying)
        {
            audioSourceOut.PlayOneShot(crabOut[Random.Range(0, crabOut.Count)]);
        }
    }

    /// <summary>
    /// Resets the speed of a character still standing in the mud, because disabling the mud raises
    /// no trigger exit.
    /// </summary>
    private void OnDisable()
    {
        if (null != sunny)
        {
            (sunny.bodyController.states as Character.HerdingCrabsStates).walking.ApplySpeedMultiplier(1);
        }
    }
}
