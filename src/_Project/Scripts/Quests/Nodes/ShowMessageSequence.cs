/*
 * Steps through a message sequence, one message per ShowNextMessage call, showing each in PopupsUI
 * and keeping the returned duration in soundDuration.
 */
using UnityEngine;

public class ShowMessageSequence : GameNode
{
    public MessageSequence messageSequence;
    public SpokenMessage spokenMessage;

    public float gapTime = 1.0f;
    private int sequenceIndex = 0;
    private float soundDuration = 0.0f;

    private void OnEnable()
    {
        // Starting at -1 makes the first call show message 0; calls past the last message show
        // nothing.
        sequenceIndex = -1;
    }

    public void ShowNextMessage()
    {
        sequenceIndex++;
        PopupsUI popupsUI = GetResource<PopupsUI>("");

        if (0 <= sequenceIndex && sequenceIndex < messageSequence.messages.Length)
        {
            MessageObject mo = sequenceIndex < messageSequence.messages.Length ?
                messageSequence.messages[sequenceIndex] : null;
            soundDuration = popupsUI.Show(mo);
        }
    }
}
