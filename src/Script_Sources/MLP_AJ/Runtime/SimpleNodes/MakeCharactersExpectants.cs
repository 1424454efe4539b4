/*
 * Sets the Expectant animator flag on the player character and on the speaker animators of every
 * NPC set resource. It then reports the step done from Update, which runs one frame after the
 * enable.
 */
using UnityEngine;

public class MakeCharactersExpectants : GameNode {
    public bool expectant;
    void OnEnable() {
        GetCharacter().bodyController.characterModel.animator.SetBool("Expectant", expectant);

        var npcSets = GetResources<NPCSet>();
        if (npcSets.Count > 0) {
            for (var i = 0; i < npcSets.Count; i++) {
                var speakerCharacters = npcSets[i].GetSpeakerCharacters();
                foreach (var speaker in speakerCharacters) {
                    // Null speakers, and speakers without an animator, are skipped.
                    if (speaker && speaker.speakerAnimator)
                        speaker.speakerAnimator.SetBool("Expectant", expectant);
                }
            }
        }
    }

    private void Update() {
        onStepDone(this);
    }
}
