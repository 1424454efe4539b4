/*
 * Shows a message popup, voiced if spokenMessage is set, and reports the step done after the
 * longer of minTime and the duration Show returns. When skipeable, INTERACT ends it early. Show()
 * is called only while the popup still holds this node's message, so a popup already showing
 * another message is left as it is.
 */
using UnityEngine;

public class MessageTimedQuestNode : GameNode {
    public MessageObject messageObject;

    public SpokenMessage spokenMessage;

    public bool skipeable;

    public float minTime = 2;
    float waitTime = 1;

    float startTime;

    void OnEnable() {
        if(messageObject) {
            var popupsUI = GetResource<PopupsUI>("");
            waitTime = Mathf.Max(minTime, popupsUI.Show(messageObject));
            startTime = Time.time;
            if (spokenMessage) {
                spokenMessage.SpeakIt(messageObject, waitTime);
            }
        }
    }

    void Update() {
        var character = GetCharacter();


        // && binds tighter than ||, so the timer ends the node whether or not skipeable is set.
        // For example, minTime 2 and a returned 3.5 end it 3.5 seconds after the enable.
        if (skipeable && character.input.GetButtonDown(MLPAction.INTERACT) || startTime + waitTime <= Time.time) {
            if (spokenMessage) {
                spokenMessage.StopIt(messageObject);
            }
            var popupsUI = GetResource<PopupsUI>("");
            if(popupsUI.popupHud.messageObject == messageObject) {
                popupsUI.Show();
            }
            onStepDone(this);
        }
    }

    private void OnDisable() {
        var popupsUI = GetResource<PopupsUI>("");
        if (popupsUI.popupHud.messageObject == messageObject) {
            popupsUI.Show();
        }
    }

}
