/*
 * Quest step that, when enabled, switches to the message's camera shot and waits on a timer before
 * showing a message-options node. It finishes when that options node finishes. Handlers are added
 * in OnEnable and removed in OnDisable, which also hides the options node.
 */
using UnityEngine;

public class CameraMessageOptionsNode : GameNode
{
    public MessageOptionsQuestNode messageOptionsNode;
    public TimerNode timerNode;
    public string cameraShotsName = "CameraShots";

    private void OnEnable()
    {
        messageOptionsNode.onStepDone += OnSequenceDone;
        timerNode.onStepDone += OnTimmerDone;
        // Resetting the timer makes the wait start over each time this step is entered.
        timerNode.ResetNode();

        this.GetResource<CameraShots>(cameraShotsName).Activate(messageOptionsNode.messageOptions.messageObject.cameraIndex);
    }

    private void OnDisable()
    {
        messageOptionsNode.onStepDone -= OnSequenceDone;
        timerNode.onStepDone -= OnTimmerDone;
        messageOptionsNode.gameObject.SetActive(false);
    }

    private void OnTimmerDone(GameNode questNode)
    {
        timerNode.gameObject.SetActive(false);
        messageOptionsNode.gameObject.SetActive(true);
    }

    private void OnShowingMessage(MessageObject messageObject)
    {
        if(null != messageObject)
            this.GetResource<CameraShots>(cameraShotsName).Activate(messageObject.cameraIndex);
    }

    private void OnSequenceDone(GameNode questNode)
    {
        onStepDone.Invoke(this);
    }
}
