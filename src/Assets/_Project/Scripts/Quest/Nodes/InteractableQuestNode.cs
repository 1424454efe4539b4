/*
 * Makes an object interactable for a quest step. A visibility trigger shows the
 * InteractableIndicator when the player's character comes near, and an input trigger enables
 * interaction when it comes closer. Update completes the step when INTERACT is pressed while the
 * character is grounded and neither Jumping nor Waiting. On enable the node also queries physics
 * for a character already inside the triggers. OnInteractionEnabled tells listeners when the node
 * becomes active or inactive.
 */
using System;
using UnityEngine;

public class InteractableQuestNode : GameNode
{
    /// <summary>
    /// Raised with true at the end of setup in OnEnable and with false in OnDisable; the empty
    /// default lets it be invoked with no listeners.
    /// </summary>
    public Action<bool> OnInteractionEnabled = (a) => { };
    /// <summary>
    /// questInteraction is passed to EnableVisible when the character enters the visibility zone.
    /// </summary>
    [Space]
    public bool questInteraction = true;

    public CharacterTrigger characterTrigger;
    public CharacterTrigger characterTriggerVisible;
    public InteractableIndicator interactableIndicator;

    float characterTriggerRadius;
    float characterTriggerVisibleRadius;

    void OnEnable()
    {
        characterTrigger.onCharacterEnter += OnCharacterEnter;
        characterTrigger.onCharacterExit += OnCharacterExit;
        characterTrigger.gameObject.SetActive(true);

        // Without a separate visibility trigger, one trigger both shows the indicator and enables
        // input.
        if (characterTriggerVisible == null)
        {
            characterTriggerVisible = characterTrigger;
        }

        characterTriggerVisible.onCharacterEnter += OnCharacterVisibleEnter;
        characterTriggerVisible.onCharacterExit += OnCharacterVisibleExit;
        characterTriggerVisible.gameObject.SetActive(true);

        // The indicator starts hidden with input off, so Update cannot complete the step until a
        // trigger event or the overlap check enables it.
        interactableIndicator.gui3DParentA.SetActive(false);
        interactableIndicator.DisableInput();

        OnInteractionEnabled?.Invoke(true);

        // The overlap check covers a character already in range when the node enables. The
        // visibility zone is checked only when the input zone found nobody, because an input hit
        // already raises the visible enter call.
        if (!OverlapCharacterTrigger())
            OverlapCharacterTriggerVisible();
    }
    /// <summary>
    /// Looks for a character inside characterTrigger's sphere collider or, failing that, its box
    /// collider. The first CharacterCollider found gets both the visible and the input enter calls,
    /// and the return value says whether one was found. Logs an error and returns false when the
    /// trigger has neither collider.
    /// </summary>
    bool OverlapCharacterTrigger()
    {
        var sphereCollider = characterTrigger.GetComponent<SphereCollider>();
        if(sphereCollider)
        {
            characterTriggerRadius = sphereCollider.radius;
            // Bit mask for the layer named Character. If no such layer exists, NameToLayer returns
            // -1 and C# masks the shift count, giving 1 << 31, which selects layer 31 only.
            var layermask = 1 << LayerMask.NameToLayer("Character");
            CharacterCollider ccollider = null;
            foreach (var col in Physics.OverlapSphere(characterTrigger.transform.position + sphereCollider.center, characterTriggerRadius, layermask))
            {
                ccollider = col.GetComponent<CharacterCollider>();
                if(ccollider)
                {
                    // The handlers still check that this collider belongs to GetCharacter(). A
                    // different character found here changes nothing, yet it still ends the
                    // search.
                    OnCharacterVisibleEnter(ccollider.character, gameObject);
                    OnCharacterEnter(ccollider.character, gameObject);
                    break;
                }
                else
                    ccollider = null;
            }
            return ccollider != null;
        }

        var boxCollider = characterTrigger.GetComponent<BoxCollider>();
        if(boxCollider)
        {
            var layermask = 1 << LayerMask.NameToLayer("Character");
            CharacterCollider ccollider = null;
            // OverlapBox takes half extents, hence size / 2, and the trigger's rotation keeps the
            // query aligned with the box.
            foreach (var col in Physics.OverlapBox(characterTrigger.transform.position + boxCollider.center, boxCollider.size / 2, characterTrigger.transform.rotation, layermask))
            {
                ccollider = col.GetComponent<CharacterCollider>();
                if(ccollider)
                {
                    OnCharacterVisibleEnter(ccollider.character, gameObject);
                    OnCharacterEnter(ccollider.character, gameObject);
                    break;
                }
                else
                    ccollider = null;
            }
            return ccollider != null;
        }

        Debug.LogError("Collider NOT Found");
        return false;
    }
    /// <summary>
    /// Same search over characterTriggerVisible, but a hit only shows the indicator; input stays
    /// off until the character enters the input zone.
    /// </summary>
    bool OverlapCharacterTriggerVisible()
    {
        var sphereCollider = characterTriggerVisible.GetComponent<SphereCollider>();
        if(sphereCollider)
        {
            characterTriggerVisibleRadius = sphereCollider.radius;
            var layermask = 1 << LayerMask.NameToLayer("Character");
            CharacterCollider ccollider = null;
            foreach (var col in Physics.OverlapSphere(characterTriggerVisible.transform.position + sphereCollider.center, characterTriggerVisibleRadius, layermask))
            {
                ccollider = col.GetComponent<CharacterCollider>();
                if(ccollider)
                {
                    OnCharacterVisibleEnter(ccollider.character, gameObject);
                    break;
                }
                else
                    ccollider = null;
            }
            return ccollider != null;
        }

        var boxCollider = characterTriggerVisible.GetComponent<BoxCollider>();
        if(boxCollider)
        {
            var layermask = 1 << LayerMask.NameToLayer("Character");
            CharacterCollider ccollider = null;
            foreach (var col in Physics.OverlapBox(characterTriggerVisible.transform.position + boxCollider.center, boxCollider.size / 2, characterTriggerVisible.transform.rotation, layermask))
            {
                ccollider = col.GetComponent<CharacterCollider>();
                if(ccollider)
                {
                    OnCharacterVisibleEnter(ccollider.character, gameObject);
                    break;
                }
                else
                    ccollider = null;
            }
            return ccollider != null;
        }

        Debug.LogError("Collider NOT Found");
        return false;
    }

    /// <summary>
    /// Removes the handlers added in OnEnable and leaves the indicator hidden with input off; the
    /// trigger objects keep their active state.
    /// </summary>
    private void OnDisable()
    {
        characterTrigger.onCharacterEnter -= OnCharacterEnter;
        characterTrigger.onCharacterExit -= OnCharacterExit;

        characterTriggerVisible.onCharacterEnter -= OnCharacterVisibleEnter;
        characterTriggerVisible.onCharacterExit -= OnCharacterVisibleExit;
        
        OnInteractionEnabled?.Invoke(false);

        interactableIndicator.DisableInput();
        interactableIndicator.DisableVisible();
    }

    /// <summary>
    /// All four handlers ignore any character other than the one GetCharacter returns.
    /// </summary>
    void OnCharacterEnter(GameObject characterObject, GameObject otherObject)
    {
        if(GetCharacter().gameObject == characterObject)
        {
            interactableIndicator.EnableInput();
        }
    }
    void OnCharacterVisibleEnter(GameObject characterObject, GameObject otherObject)
    {
        if(GetCharacter().gameObject == characterObject)
        {
            interactableIndicator.EnableVisible(questInteraction);
        }
    }
    void OnCharacterExit(GameObject characterObject, GameObject otherObject)
    {

        if(GetCharacter().gameObject == characterObject)
        {
            interactableIndicator.DisableInput();
        }
    }
    void OnCharacterVisibleExit(GameObject characterObject, GameObject otherObject)
    {
        if(GetCharacter().gameObject == characterObject)
        {
            interactableIndicator.DisableVisible();
        }
    }

    /// <summary>
    /// If the object was active, toggling it off then on to active reruns OnDisable and, when
    /// active is true, OnEnable. OnEnable resubscribes the handlers and repeats the overlap check.
    /// </summary>
    public override void ResetNode(bool active = true)
    {
        gameObject.SetActive(false);
        gameObject.SetActive(active);
    }

    void Update()
    {
        // Interaction is accepted only while the indicator object and its gui3DParentA are active
        // and the indicator reports input enabled.
        if(interactableIndicator.gui3DParentA.activeSelf && interactableIndicator.gameObject.activeSelf
            && interactableIndicator.IsInputEnabled())
        {
            var syncCharacter = GetCharacter();
            if(syncCharacter.input.GetButtonDown(MLPAction.INTERACT) &&
                syncCharacter.bodyController.grounded &&
                !(syncCharacter.bodyController.states.current is Character.Jumping) &&
                !(syncCharacter.bodyController.states.current is Character.Waiting))
            {
                // Hides the indicator and deactivates both trigger objects before completing; only
                // the next OnEnable reactivates them.
                interactableIndicator.Hide();
                characterTrigger.gameObject.SetActive(false);
                characterTriggerVisible.gameObject.SetActive(false);

                onStepDone(this);
            }

        }
    }
}
