/*
 * Tree that, on the first kick reported by its KickingNode, plays shake, leaf and impact effects
 * and launches each FallingObject toward the landing point with the same index. It also handles
 * MagicBitsLoaded events from the BaseSystem event manager. When such an event arrives and none of
 * its falling objects is active in the hierarchy, it turns off the kicking node, hides its
 * sequence node and disables itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractableTree : MonoBehaviour, IHandles<MagicBitsLoaded>
{
    //------------------------
    // References
    //------------------------  

    [Header("Setup")]
    public List<FallingObject> fallingObjects = new List<FallingObject>();
    public List<Transform> landingPoints = new List<Transform>();
    public KickingNode kickingNode;

    [Header("FX")]
    public AnimatedInteractableTree animatedInteractableObject;

    //------------------------
    // Properties
    //------------------------

    private bool interactable = true;

    //------------------------
    // Serialized
    //------------------------

    //------------------------
    // Private
    //------------------------

    //------------------------
    // Unity events
    //------------------------

    private void Awake()
    {
        // Registered in Awake and removed in OnDestroy rather than tied to enable state, so the
        // tree still handles load events while disabled.
        Fenmetro.NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<MagicBitsLoaded>(Handle);
    }

    private void CheckIfEmpty()
    {
        // An empty list counts as all finished.
        bool allFinished = true;
        
        foreach(var fallingObject in fallingObjects)
        {
            if(fallingObject.gameObject.activeInHierarchy)
            {
                allFinished = false;
                break;
            }
        }

        if(allFinished)
        {
            // Setting enabled to false also runs OnDisable, which removes the kick subscription.
            kickingNode.enabled = false;
            kickingNode.sequenceNode.gameObject.SetActive(false);
            enabled = false;
        }
    }

    private void OnEnable ()
    {
        kickingNode.onKick += Interact;
    }

    private void OnDisable ()
    {
        kickingNode.onKick -= Interact;
    }

    private void OnDestroy()
    {
        var baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();
        // Unregisters only when a BaseSystem instance is still returned.
        if (null != baseSystem)
        {
            baseSystem.eventManager.Unregister<MagicBitsLoaded>(Handle);
        }
    }

    //------------------------
    // Own Methods
    //------------------------

    public void Interact ()
    {
        // One-shot: nothing here sets interactable back to true, so later kicks do nothing.
        if (!interactable)
        {
            return;
        }

        animatedInteractableObject.animator.SetBool("shake", true);
        animatedInteractableObject.treeLeafsFx.SetActive(true);
        animatedInteractableObject.kickImpactFx.SetActive(true);
        animatedInteractableObject.audioSource.Play();

        for (int i = 0; i < fallingObjects.Count; i++)
        {
            // Objects and landing points pair by index. An object with a missing or null landing
            // point is skipped, and extra landing points go unused. The assignment replaces any
            // destination the FallingObject already had.
            if (fallingObjects[i] && landingPoints.Count > i && landingPoints[i])
            {
                fallingObjects[i].destination = landingPoints[i];
                fallingObjects[i].Fall();
            }
        }

        interactable = false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        for (int i = 0; i < fallingObjects.Count; i++)
        {
            if (fallingObjects[i] && landingPoints.Count > i && landingPoints[i])
            {
                Gizmos.DrawWireSphere(landingPoints[i].position, .25f);
                Gizmos.DrawLine(fallingObjects[i].transform.position, landingPoints[i].position);

                // Same bounce preview as FallingObject's gizmo, but aimed at the landing points
                // assigned here.
                Vector3 bounceDirection = Vector3.ProjectOnPlane(landingPoints[i].position - fallingObjects[i].transform.position, Vector3.up).normalized;
                Vector3 try_point = landingPoints[i].position;
                float friction = fallingObjects[i].bounceFriction;
                for (int j = 0; j < fallingObjects[i].bounces; j++)
                {
                    Vector3 next_point = try_point + bounceDirection * friction;
                    Gizmos.DrawWireSphere(next_point, .25f);
                    Gizmos.DrawLine(try_point, next_point);
                    try_point = next_point;
                    friction *= friction;
                }
            }
        }
    }

    public void Handle(MagicBitsLoaded args)
    {
        CheckIfEmpty();
    }
}
