/*
 * Exposes a logo sound and in and out moments as public methods. The in and out callbacks start as
 * empty lambdas, so calling them needs no listener.
 */
using System;
using UnityEngine;

public class FenmetroIntroLogo : MonoBehaviour
{
    public Animator animator;
    public AudioSource sound;

    public Action onAnimationIn = ()=> { };
    public Action onAnimationOut = ()=> { };

    public void PlaySound()
    {
        sound.Play();
    }

    public void AnimationIn()
    {
        onAnimationIn();
    }

    public void AnimationOut()
    {
        onAnimationOut();
    }
}
