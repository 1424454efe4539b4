/*
 * Turns the look-at target override on or off, on enable and on skip. It applies to every speaker
 * character in the NPC set that has a director, and to the player character. Completion is
 * reported from Update.
 */
using System.Linq;
using UnityEngine;

public class EnableLookAtOverrideNode : GameNode
{
    public bool enable;

    void OnEnable()
    {
        Enable();
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }

    private void Enable()
    {
        NPCSet npcSet = GetResource<NPCSet>("");
        if (null != npcSet)
        {
            var speakerCharacters = npcSet.GetSpeakerCharacters();
            foreach (var speakerCharacter in speakerCharacters)
            {
                if (speakerCharacter && speakerCharacter.lookAtTargetDirector)
                {
                    speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride = enable;
                }
            }
        }

        // The player is set even when there is no NPC set, and it needs a speaker character with a
        // director.
        GetCharacter().speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride = enable;
    }

    public override void Skip(System.Action skipDone)
    {
        Enable();
        base.Skip(skipDone);
    }
}
