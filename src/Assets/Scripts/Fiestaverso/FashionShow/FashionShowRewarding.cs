/*
 * Plays reward sounds for fashion show signals: a reduced reward plays wrongAudio on its own
 * source, while a normal reward sends rightAudio's clip to the BaseSystem audio clip channel
 * instead of playing that source.
 */
using UnityEngine;
using UnityEngine.Events;

public class FashionShowRewarding : MonoBehaviour
{
    public FashionShowMinigame fashionShowMinigame;
    public PoppingCollectibles poppingCollectibles;
    public PoppingBombs poppingBombs;
    public AudioSource rightAudio;
    public AudioSource right2Audio;
    public AudioSource wrongAudio;
    public ParticleSystem rightParticles;

    public void ResetRewards()
    {
        
    }

    public void OnComboFinished()
    {
    }

    public void ReducedReward(Signal signal)
    {
        this.wrongAudio.Play();
    }

    public void NormalReward(
        PlayerCombo playerCombo,
        FashionShowCombo fashionShowCombo,
        SignalCombo signalCombo, 
        Signal signal)
    {
        Fenmetro.NonPersistentSingleton<BaseSystem>.Get().audioClipChannel.Play(
            this.rightAudio.clip);
    }
}
