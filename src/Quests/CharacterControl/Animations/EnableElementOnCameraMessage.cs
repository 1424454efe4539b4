/*
 * Activates a configured object when the camera message sequence shows a message whose text term
 * equals term; nothing here deactivates it again.
 */
using UnityEngine;
public class EnableElementOnCameraMessage : MonoBehaviour
{
    public CameraMessageSequenceNode cameraMessageSequenceNode;
    public string term;
    public GameObject element;

    /// <summary>
    /// The camera node's messageSequenceNode must be assigned before this component enables,
    /// because the subscription goes through it.
    /// </summary>
    void OnEnable()
    {
        cameraMessageSequenceNode.messageSequenceNode.onShowingMessage += OnShowingMessage;
    }

    void OnDisable()
    {
        cameraMessageSequenceNode.messageSequenceNode.onShowingMessage -= OnShowingMessage;
    }

    private void OnShowingMessage(MessageObject messageObject)
    {
        if (null != messageObject && messageObject.textTerm == term)
        {
            element.SetActive(true);
        }
    }
}
