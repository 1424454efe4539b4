/*
 * Shows the InteractableIndicator through a visibility trigger and enables input through a second
 * trigger, much like the interactable quest node. It completes the step when JUMP or INTERACT is
 * pressed, with no grounded or state checks. It relies on trigger events alone, with no overlap
 * query on enable, and OnDisable deactivates both trigger objects.
 */
using UnityEngine;

public class JumpActivateNode : GameNode
{
    public CharacterTrigger characterTrigger;
    public CharacterTrigger characterTriggerVisible;
    public InteractableIndicator interactableIndicator;

    void OnEnable()
    {
        characterTrigger.onCharacterEnter += OnCharacterEnter;
        characterTrigger.onCharacterExit += OnCharacterExit;
        characterTrigger.gameObject.SetActive(true);

        // With no visibility trigger, the input trigger serves both roles and both sets of
        // handlers attach to the same object.
        if (characterTriggerVisible == null)
        {
            characterTriggerVisible = characterTrigger;
        }

        characterTriggerVisible.onCharacterEnter += OnCharacterVisibleEnter;
        characterTriggerVisible.onCharacterExit += OnCharacterVisibleExit;
        characterTriggerVisible.gameObject.SetActive(true);

        // Starting hidden with input off means Update waits until trigger events enable the
        // indicator.
        interactableIndicator.gui3DParentA.SetActive(false);
        interactableIndicator.DisableInput();
    }

    private void OnDisable()
    {
        characterTrigger.onCharacterEnter -= OnCharacterEnter;
        characterTrigger.onCharacterExit -= OnCharacterExit;
        // Trigger objects are deactivated here as well as on completion, so they are only active
        // while this node is enabled.
        characterTrigger.gameObject.SetActive(false);

        characterTriggerVisible.onCharacterEnter -= OnCharacterVisibleEnter;
        characterTriggerVisible.onCharacterExit -= OnCharacterVisibleExit;
        characterTriggerVisible.gameObject.SetActive(false);
    }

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
            // The indicator is always shown with false here, where the interactable quest node
            // passes questInteraction.
            interactableIndicator.EnableVisible(false);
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
    /// The off-then-on toggle reruns OnDisable and OnEnable, which resubscribes the handlers and
    /// reactivates the trigger objects.
    /// </summary>
    public override void ResetNode(bool active = true)
    {
        gameObject.SetActive(false);
        gameObject.SetActive(active);
    }

    void Update()
    {
        if(interactableIndicator.gui3DParentA.activeSelf && interactableIndicator.gameObject.activeSelf
            && interactableIndicator.IsInputEnabled())
        {
            var syncCharacter = GetCharacter();
            // Either button completes the step, with no grounded or state check.
            if(syncCharacter.input.GetButtonDown(MLPAction.JUMP) || syncCharacter.input.GetButtonDown(MLPAction.INTERACT))
            {
                interactableIndicator.Hide();
                characterTrigger.gameObject.SetActive(false);
                characterTriggerVisible.gameObject.SetActive(false);

                onStepDone(this);
            }
        }
    }
}
