/*
 * Completes the step when the character from GetCharacter enters the linked CharacterTrigger; the
 * handler is attached only while this node is enabled.
 */
using UnityEngine;

public class TriggerNode : GameNode
{
    public CharacterTrigger characterTrigger;

    private void OnEnable()
    {
        characterTrigger.onCharacterEnter += OnCharacterEnter;
    }

    private void OnDisable()
    {
        characterTrigger.onCharacterEnter -= OnCharacterEnter;
    }

    private void OnCharacterEnter(GameObject characterObject, GameObject other)
    {
        if (GetCharacter().gameObject == characterObject)
        {
            onStepDone(this);
        }
    }
}
