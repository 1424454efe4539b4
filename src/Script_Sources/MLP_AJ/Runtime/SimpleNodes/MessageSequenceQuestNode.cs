/*
 * Plays a message sequence as a quest step, showing one message at a time through PopupsUI and
 * optionally voicing it. OnEnable shows the first message. Update then advances through the
 * sequence, automatically for messages without options, or on the interact button for messages
 * with options. The step ends when the sequence runs out, when the sequence is missing or empty,
 * or when the popup is showing some other message.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class MessageSequenceQuestNode : GameNode {
    public MessageSequence messageSequence;
    public SpokenMessage spokenMessage;
    /// <summary>
    /// Both callbacks start as no-ops, so they can be invoked without null checks. At the end of
    /// the sequence both receive null.
    /// </summary>
    public Action<MessageObject> onShowingMessage = (a)=> { };
    public Action<MessageObject> onMessageRead = (a)=> { };

    /// <summary>
    /// Seconds that must pass after the previous advance before an interact press is accepted.
    /// </summary>
    private float minInterval = 0.75f;
    /// <summary>
    /// Lower bound on the auto-advance wait, used when the returned sound duration is shorter.
    /// </summary>
    private float minTime = 0.5f;

    private int sequenceIndex;
    private float lastInteraction;

    private float soundDuration;

    void OnEnable()
    {
        // Resetting the timer and index here restarts the sequence each time the node is
        // re-enabled. With an empty sequence nothing is shown, and Update ends the step on its
        // first frame.
        lastInteraction = Time.time;
        sequenceIndex = 0;

        if (null != messageSequence && messageSequence.messages.Length > 0)
        {
            var popupsUI = GetResource<PopupsUI>("");
            var firstMessage = messageSequence.messages[0];
            soundDuration = popupsUI.Show(firstMessage);
            if (null != spokenMessage)
            {
                spokenMessage.SpeakIt(firstMessage, soundDuration);
            }

            onShowingMessage(firstMessage);
        }
    }

    void Update()
    {
        // A missing sequence or an index past the end falls to the else branch, which ends the
        // step.
        if (null != messageSequence && 0 <= sequenceIndex && sequenceIndex < messageSequence.messages.Length)
        {
            float elapsed = Time.time - lastInteraction;

            var currentMessage = messageSequence.messages[sequenceIndex];
            var noOptions = currentMessage.options.Length == 0;
            // Example: a sound duration of 2.0 and a gap of 0.3 advance after 2.3 seconds. A
            // duration of 0.2 and a gap of 0 advance after 0.5 seconds.
            var waitTime = Mathf.Max(soundDuration, minTime);

            bool passedTime = noOptions && elapsed >= waitTime + currentMessage.gap;

            var character = GetCharacter();
            bool passedInteraction = !noOptions && character.input.GetButtonDown(MLPAction.INTERACT) && elapsed >= minInterval;

            if (null != spokenMessage)
            {
                // These updates run every frame, and only when a voice component is assigned.
                currentMessage.UpdateLookAtTargets(this, waitTime);
                currentMessage.UpdateBodyExpressions(this, waitTime);
                currentMessage.UpdateFacialExpressions(this, waitTime);
            }

            if (passedTime || passedInteraction)
            {
                lastInteraction = Time.time;
                sequenceIndex++;

                var popupsUI = GetResource<PopupsUI>("");
                // The node advances only while the popup still shows this node's own message.
                if (popupsUI.popupHud.messageObject == currentMessage)
                {
                    if (null != spokenMessage)
                    {
                        spokenMessage.StopIt(currentMessage);
                    }

                    onMessageRead(currentMessage);

                    MessageObject nextMessage = sequenceIndex < messageSequence.messages.Length ? messageSequence.messages[sequenceIndex] : null;
                    // Past the end, Show receives null, and the returned value becomes the new
                    // soundDuration.
                    soundDuration = popupsUI.Show(nextMessage);

                    if (null != spokenMessage)
                    {
                        spokenMessage.SpeakIt(nextMessage, soundDuration);
                    }
                    onShowingMessage(nextMessage);

                    if (sequenceIndex >= messageSequence.messages.Length)
                    {
                        OnStepDone();
                    }
                }
                else
                { //If other element was using UI, skip
                    OnStepDone();
                }
            }
        }
        else
        {
            OnStepDone();
        }
    }

    void OnStepDone()
    {
        onStepDone(this);
    }

    override public void Skip(Action skipDone)
    {
        // Calls the overload of Show without arguments before the base skip.
        parent.GetResource<PopupsUI>("").Show();
        base.Skip(skipDone);
    }
}
