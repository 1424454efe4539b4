using UnityEngine;

public class InteractionQuestNode : GameNode
{
    // Update is called once per frame
    void Update()
    {
        var syncCharacter = GetCharacter();
        if(syncCharacter.input.GetButtonDown(MLPAction.INTERACT))
        {
            onStepDone(this);
        }
    }
}
