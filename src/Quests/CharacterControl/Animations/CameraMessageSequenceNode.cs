/*
 * Drives camera shots and character look-at animations alongside a message sequence node, with a
 * timer node deciding when that sequence starts. OnEnable subscribes to both child nodes and
 * resets the timer. It also applies the first message's camera shot, look targets and expressions
 * straight away. When the timer reports done, the sequence object is activated. Each shown message
 * then switches the camera and the look animations, and the sequence finishing completes this
 * node. Skip fast-forwards the sequence, then activates the camera of the last or second-to-last
 * message.
 */
using System.Linq;
using UnityEngine;

public class CameraMessageSequenceNode : GameNode
{
    public MessageSequenceQuestNode messageSequenceNode;
    public TimerNode timerNode;

    public bool ignoreLastCameraDuringSkip;
    private BaseSystem baseSystem;

    public string cameraShotsName = "CameraShots";

    void OnEnable()
    {
        messageSequenceNode.onShowingMessage += OnShowingMessage;
        messageSequenceNode.onStepDone += OnSequenceDone;
        timerNode.onStepDone += OnTimmerDone;

        // The timer runs first; the message sequence object is only activated in OnTimmerDone.
        timerNode.ResetNode();

        CameraShots cameraShots = GetResource<CameraShots>(cameraShotsName);
        // The first message's shot and expressions are applied up front, so the view is already
        // set while the timer runs.
        MessageObject message = messageSequenceNode.messageSequence.messages[0];
        if (message != null)
        {
            int shotIndex = message.cameraIndex;
            cameraShots.Activate(shotIndex);
            SetLookAtAnim(message);

            message.ResetParams();
            message.UpdateBodyExpressions(messageSequenceNode, 10);
            message.UpdateFacialExpressions(messageSequenceNode, 10);
            message.UpdateLookAtTargets(messageSequenceNode, 10);
        }
    }

    void OnDisable()
    {
        messageSequenceNode.onShowingMessage -= OnShowingMessage;
        messageSequenceNode.onStepDone -= OnSequenceDone;
        timerNode.onStepDone -= OnTimmerDone;

        // Hiding the sequence object here leaves it inactive for the next enable until
        // OnTimmerDone activates it again.
        messageSequenceNode.gameObject.SetActive(false);

    }

    private void OnTimmerDone(GameNode questNode)
    {
        timerNode.gameObject.SetActive(false);

        messageSequenceNode.gameObject.SetActive(true);
    }

    private void OnShowingMessage(MessageObject messageObject)
    {
        if (null != messageObject)
        {
            CameraShots cameraShots = GetResource<CameraShots>(cameraShotsName);
            cameraShots.Activate(messageObject.cameraIndex);
            SetLookAtAnim(messageObject);
        }
    }

    /// <summary>
    /// Applies each look parameter of the message to the speaker whose character code matches.
    /// Speakers without a look-at animator or target are skipped, and nothing happens when the
    /// sequence has no spoken message.
    /// </summary>
    public void SetLookAtAnim(MessageObject messageObject)
    {
        if (messageSequenceNode.spokenMessage)
        {
            foreach (LookAnimParameters lookParams in messageObject.lookAnimParameters)
            {
                SpeakerCharacter speakerCharacter = messageSequenceNode.spokenMessage.GetSpeakerCharacter(lookParams.characterCode);
                if (speakerCharacter && speakerCharacter.lookAtAnimator && speakerCharacter.target)
                {
                    // The player character is driven through the shared look-at target animator
                    // and its child named Target, not through its own animator and target.
                    if (GetCharacter().speakerCharacter == speakerCharacter)
                    {
                        Animator lookAtTarget = GetResource<Animator>("CharacterLooAtTargetAnimator");
                        if (lookAtTarget)
                        {
                            Transform target = lookAtTarget.transform.Find("Target");
                            speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride = true;
                            speakerCharacter.lookAtTargetDirector.lookAtTargetOverride = target;
                            lookAtTarget.SetInteger("lookAnim", lookParams.lookAnim);
                        }
                    }
                    else
                    {
                        speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride = true;
                        speakerCharacter.lookAtTargetDirector.lookAtTargetOverride = speakerCharacter.target;
                        speakerCharacter.lookAtAnimator.SetInteger("lookAnim", lookParams.lookAnim);
                    }
                }
            }
        }
    }

    private void OnSequenceDone(GameNode questNode)
    {
        onStepDone.Invoke(this);
    }

    public override void Skip(System.Action skipDone)
    {
        CameraShots cameraShots = GetResource<CameraShots>(cameraShotsName);
        messageSequenceNode.Skip(() =>
        {
            // Runs after the sequence has skipped: the player's look-at override is switched off
            // before the final camera is chosen and the base skip completes.
            GetCharacter().speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride = false;

            if (ignoreLastCameraDuringSkip)
            {
                // This branch needs at least two messages; for example, with five messages it
                // activates the shot of the message at index 3.
                MessageObject messageObject = messageSequenceNode.messageSequence.messages[messageSequenceNode.messageSequence.messages.Length - 2];
                cameraShots.Activate(messageObject.cameraIndex);
            }
            else
            {
                MessageObject messageObject = messageSequenceNode.messageSequence.messages[messageSequenceNode.messageSequence.messages.Length - 1];
                cameraShots.Activate(messageObject.cameraIndex);
            }

            base.Skip(skipDone);
        });
    }
}
