/*
 * Counts growth steps of a pumpkin and reports each step through OnPumpkinFinishedGrowing with
 * false until growthInteractions is reached. On the last step it hides the interaction set. After
 * waitToFallTime it swaps the animated model for the FallingObject and starts its fall, and the
 * landing reports true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InteractablePumpkin : MonoBehaviour
{
    public Action<bool> OnPumpkinFinishedGrowing = (a) => { };

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private int growthInteractions = 3;
    [SerializeField] private GameObject interactionSet;
    [SerializeField] private FallingObject fallingObject;
    [SerializeField] private Animator animator;
    [SerializeField] private float waitToFallTime = 0.5f;

    [Header("FX")]
    [SerializeField] private ParticleSystem startFallParticles;
    [SerializeField] private FXPlayer interactableParticles;

    private int interactionCount = 0;
    private void OnEnable()
    {
        fallingObject.onFinishFalling += OnFinishFalling;
    }

    private void OnFinishFalling()
    {
        startFallParticles.Play();
        OnPumpkinFinishedGrowing?.Invoke(true);
    }

    public void OnPumpkinInteracted()
    {
        animator.SetTrigger("grow");
    }

    public void OnBecomeInteractable()
    {
        interactableParticles.Play();
    }

    /// <summary>
    /// With growthInteractions 3, the first two calls report false and the third starts the fall
    /// sequence instead of reporting.
    /// </summary>
    public void OnGrowthFinished()
    {
        interactionCount++;

        bool pumpkinCompleted = (interactionCount == growthInteractions);

        if (pumpkinCompleted)
        {
            OnGrowthCompleted();
        }
        else
        {
            OnPumpkinFinishedGrowing?.Invoke(pumpkinCompleted);
        }
    }

    private void OnGrowthCompleted()
    {
        interactionSet.SetActive(false);

        // Invoked by method name, so renaming StartFall breaks the call without a compile error.
        Invoke("StartFall", waitToFallTime);
    }

    /// <summary>
    /// True just before the final growth, for example at count 2 of 3, so GrowPumpkinNode can
    /// prepare the character in advance.
    /// </summary>
    internal bool IsLastInteraction()
    {
        return interactionCount == growthInteractions - 1;
    }

    private void StartFall()
    {
        animator.gameObject.SetActive(false);
        fallingObject.gameObject.SetActive(true);
        startFallParticles.Play();
        fallingObject.Fall();
    }
}
