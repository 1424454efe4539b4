/*
 * Shows or hides groups of skinned meshes by activating their GameObjects: an open and a closed
 * set for each wing side, and one prop group. Each open/close method activates one set of its side
 * and deactivates the other, so the two sets swap visibility. On enable the handler looks up a
 * PippIdleAnimationPropCheck on the assigned animator and subscribes prop hiding and closing of
 * both wings to its OnExit. On disable it removes the same three handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterAnimationEventHandler : MonoBehaviour
{
    public List<SkinnedMeshRenderer> wingsOpenL;
    public List<SkinnedMeshRenderer> wingsClosedL;
    public List<SkinnedMeshRenderer> wingsOpenR;
    public List<SkinnedMeshRenderer> wingsClosedR;

    public List<SkinnedMeshRenderer> prop1;

    private MLPCharacter mlpcharacter;
    /// <summary>
    /// Must be assigned before OnEnable runs, because OnEnable calls GetBehaviour on it.
    /// </summary>
    public Animator animator;

    private PippIdleAnimationPropCheck pippIdleAnimationPropCheck;

    private void OnEnable()
    {
        mlpcharacter = GetComponentInParent<MLPCharacter>();

        // Only the first matching behaviour on the controller is returned, so only that one is
        // hooked.
        pippIdleAnimationPropCheck = animator.GetBehaviour<PippIdleAnimationPropCheck>();
        if (pippIdleAnimationPropCheck != null)
        {
            // Handlers run on state exit in subscription order: prop hidden, then right wing
            // closed, then left wing closed.
            pippIdleAnimationPropCheck.OnExit += HideProp1;
            pippIdleAnimationPropCheck.OnExit += CloseWingsR;
            pippIdleAnimationPropCheck.OnExit += CloseWingsL;
        }
    }

    private void OnDisable()
    {
        // Mirrors OnEnable, which subscribes only when a behaviour was found; removing the same
        // three handlers leaves no reference to this component in the delegate.
        if (pippIdleAnimationPropCheck != null)
        {
            pippIdleAnimationPropCheck.OnExit -= HideProp1;
            pippIdleAnimationPropCheck.OnExit -= CloseWingsR;
            pippIdleAnimationPropCheck.OnExit -= CloseWingsL;
        }
    }

    void OpenWingsL()
    {
        foreach (var wing in wingsOpenL)
        {
            wing.gameObject.SetActive(true);
        }

        foreach (var wing in wingsClosedL)
        {
            wing.gameObject.SetActive(false);
        }
    }
    void CloseWingsL()
    {
        foreach (var wing in wingsOpenL)
        {
            wing.gameObject.SetActive(false);
        }

        foreach (var wing in wingsClosedL)
        {
            wing.gameObject.SetActive(true);
        }
    }
    void OpenWingsR()
    {
        foreach (var wing in wingsOpenR)
        {
            wing.gameObject.SetActive(true);
        }

        foreach (var wing in wingsClosedR)
        {
            wing.gameObject.SetActive(false);
        }
    }
    void CloseWingsR()
    {
        foreach (var wing in wingsOpenR)
        {
            wing.gameObject.SetActive(false);
        }

        foreach (var wing in wingsClosedR)
        {
            wing.gameObject.SetActive(true);
        }
    }

    void UnhideProp1()
    {
        foreach (var item in prop1)
        {
            item.gameObject.SetActive(true);
        }
    }
    void HideProp1()
    {
        foreach (var item in prop1)
        {
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gives the same end state as the OnExit subscription: prop hidden and both wings closed.
    /// </summary>
    void ResetAll()
    {
        HideProp1();
        CloseWingsL();
        CloseWingsR();
    }
}
