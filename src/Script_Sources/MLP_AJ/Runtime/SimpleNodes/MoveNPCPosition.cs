/*
 * For each speaker in the NPC set resource, looks up a transform resource named after the speaker
 * plus "_Position" and moves the speaker onto it. With reset set, it zeroes the speaker's local
 * position and rotation instead. The step is then reported done from Update.
 */
using UnityEngine;

public class MoveNPCPosition : GameNode
{
    public bool reset;
   void OnEnable()
   {
       var speakerCharacters = GetResource<NPCSet>("").GetSpeakerCharacters();

       var speakerCount = speakerCharacters.Length;
       for (int i = 0; i < speakerCount; i++) {

          var capsulePosition = GetResource<Transform>(speakerCharacters[i].name + "_Position");
          // Speakers whose position transform is missing or inactive are left untouched, even when
          // reset is set. activeSelf does not look at the parents.
          if (capsulePosition && capsulePosition.gameObject.activeSelf) {
              if (reset) {
                  speakerCharacters[i].transform.localPosition = Vector3.zero;
                  speakerCharacters[i].transform.localRotation = Quaternion.identity;
              }
              else {
                  speakerCharacters[i].transform.position = capsulePosition.position;
                  speakerCharacters[i].transform.rotation = capsulePosition.rotation;
              }
          }
       }
   }

    private void Update()
    {
        onStepDone(this);
    }
}
