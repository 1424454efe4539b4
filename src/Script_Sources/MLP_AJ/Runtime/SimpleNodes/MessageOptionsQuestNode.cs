/*
 * Shows a two-option message popup with its voice line, then waits each frame for input. SELECT
 * chooses option 0 and BACK chooses option 1. Either choice stops the voice, calls Show with no
 * message, reports the step done and passes the index to onOptionSelected.
 */
using System;
using UnityEngine;



public class MessageOptionsQuestNode : GameNode {
    public MessageOptions messageOptions;

    public SpokenMessage spokenMessage;

    public Action<int> onOptionSelected = (a)=> { };

    int selectedIndex;

    void OnEnable() {
        var popupsUI = GetResource<PopupsUI>("");
        var messageObject = messageOptions.messageObject;
        var soundDuration = popupsUI.Show(messageObject);
        spokenMessage.SpeakIt(messageObject, soundDuration);
        selectedIndex = 0;
    }

    void Update() {
        var character = GetCharacter();

        // SELECT is checked first, so if both buttons go down on the same frame, option 0 wins.
        if (character.input.GetButtonDown(MLPAction.SELECT)) {
            selectedIndex = 0;
            var popupsUI = GetResource<PopupsUI>("");
            var messageObject = messageOptions.messageObject;
            spokenMessage.StopIt(messageObject);
            popupsUI.Show();
            // onStepDone listeners run before onOptionSelected receives the index.
            onStepDone(this);
            onOptionSelected(selectedIndex);

        }else if (character.input.GetButtonDown(MLPAction.BACK)) {
            selectedIndex = 1;
            var popupsUI = GetResource<PopupsUI>("");
            var messageObject = messageOptions.messageObject;
            spokenMessage.StopIt(messageObject);
            popupsUI.Show();
            onStepDone(this);
            onOptionSelected(selectedIndex);

        }

    }

}
