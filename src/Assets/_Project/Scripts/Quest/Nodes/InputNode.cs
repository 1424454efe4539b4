/*
 * Announces the start through onStepStarted, then completes on the first frame the character's
 * input reports button-down for any listed action.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputNode : GameNode
{
    public List<MLPAction> actions;

    void OnEnable()
    {
        onStepStarted(this);
    }

    void Update()
    {
        var syncCharacter = GetCharacter();

        foreach(var action in actions)
        {
            if(syncCharacter.input.GetButtonDown(action))
            {
                onStepDone(this);
                break;
            }
        }
    }
}
