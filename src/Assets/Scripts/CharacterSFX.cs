/*
 * Groups a character's sound sources and gives one call per sound event. Jump voices, landings and
 * magic pick random localized clips, footsteps go through WalkingAudio, and guided jumps play a
 * clip passed in by the caller.
 */
using UnityEngine;

public class CharacterSFX : MonoBehaviour
{
    public RandomLocalizedClip jumps;
    public RandomLocalizedClip landing;
    public RandomLocalizedClip magic;
    public RandomAudioClip jumpWhosh;
    public AudioSource skidAudio;

    public WalkingAudio gallop;
    public WalkingAudio rollers;

    public GuidedJumpSounds guidedJumps;
    public AudioSource earthMagic;
    public AudioSource unicyclingMagic;
    public AudioSource kick;

    public void PlayJump()
    {
        // A jump plays a random voice clip and a random whoosh at the same time.
        jumps.PlayRandom();
        jumpWhosh.PlayRandom();
    }

    public void PlayGuidedJump(AudioClip audio)
    {
        guidedJumps.PlayAudio(audio);
    }

    public void PlayEarthMagic()
    {
        earthMagic.Play();
    }

    public void PlayUnicyclingMagic()
    {
        unicyclingMagic.Play();
    }

    public void PlayKick()
    {
        kick.Play();
    }

    internal void PlaySkid()
    {
        // The clip starts only if it isn't already playing, so calling this every frame during a
        // skid doesn't restart it.
        if (!skidAudio.isPlaying)
        {
            skidAudio.Play();
        }
    }
}
