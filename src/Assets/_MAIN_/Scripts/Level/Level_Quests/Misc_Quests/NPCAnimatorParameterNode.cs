/*
 * Quest step that applies a list of bool and trigger changes, in list order, to the Animator of a
 * named speaker character when enabled. It then reports itself done on Update, and Skip applies
 * the same list before finishing.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCAnimatorParameterNode : GameNode
{
    public string NPCName = "";
    public List<AnimatorParameterNode.AnimatorParameterPacket> parameters = new List<AnimatorParameterNode.AnimatorParameterPacket>();

    private void OnEnable()
    {
        SetParameter();
    }

    private void Update()
    {
        onStepDone.Invoke(this);
    }

    private void SetParameter()
    {
        // The character is looked up once per call and shared by every parameter in the list.
        var speakerCharacter = this.GetResource<SpeakerCharacter>(NPCName);
        foreach (var parameter in parameters)
        {
            switch (parameter.Type)
            {
                case AnimatorParameterNode.AnimatorParameterType.BOOL:
                    speakerCharacter.speakerAnimator.SetBool(parameter.Name, parameter.Value);
                    break;
                case AnimatorParameterNode.AnimatorParameterType.TRIGGER:
                    speakerCharacter.speakerAnimator.SetTrigger(parameter.Name);
                    break;
            }
        }
    }

    public override void Skip(System.Action skipDone)
    {
        SetParameter();
        base.Skip(skipDone);
    }
}
