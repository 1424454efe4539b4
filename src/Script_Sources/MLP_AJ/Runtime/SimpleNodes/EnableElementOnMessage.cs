/*
 * Watches a message sequence node and, when a message whose text term equals the chosen term is
 * shown, sets one GameObject's active state to the enable flag. During a skip, WorkDuringSkip
 * applies the same change directly.
 */
using UnityEngine;
using I2.Loc;

public class EnableElementOnMessage : MonoBehaviour
{
    public MessageSequenceQuestNode messageSequenceNode;
    [TermsPopup("")]
    public string term;
    public GameObject element;
    public bool enable;

    private void OnEnable() {
        messageSequenceNode.onShowingMessage += OnShowingMessage;
    }

    private void OnDisable() {
        messageSequenceNode.onShowingMessage -= OnShowingMessage;
    }

    void OnShowingMessage(MessageObject messageObject) {
        // Null messages are ignored.
        if (null != messageObject && messageObject.textTerm == term) {
            element.SetActive(enable);
        }
    }

    public void WorkDuringSkip() {
        element.SetActive(enable);
    }
}
