/*
 * Hooks every listed character trigger and reports the step done each time any of them is entered
 * by the player character. Entries by other characters are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiTriggerNode : GameNode {
    public List<CharacterTrigger> characterTriggers;


    void OnEnable() {
        foreach(var ct in characterTriggers) {
            ct.onCharacterEnter += OnCharacterEnter;
        }
    }

    private void OnDisable() {
        foreach (var ct in characterTriggers) {
            ct.onCharacterEnter -= OnCharacterEnter;
        }
    }

    void OnCharacterEnter(GameObject characterObject, GameObject other) {
        if(GetCharacter().gameObject == characterObject) {
            onStepDone(this);
        }
    }
}
