/*
 * Plays the given jump clip, then a random reaction with a reactionProbability percent chance; at
 * 0 the reaction never plays.
 */
using UnityEngine;

public class GuidedJumpSounds : MonoBehaviour
{
    public RandomAudioClip randomReactionAudioClip;
    public SoundSelector jumpingSound;
    [Range(0, 100)]
    public float reactionProbability;

    public void PlayAudio(AudioClip audio)
    {
        jumpingSound.PlayAudio(audio);
        if (UnityEngine.Random.Range(0f, 100f) < reactionProbability)
        {
            randomReactionAudioClip.PlayRandom();
        }
    }
}
