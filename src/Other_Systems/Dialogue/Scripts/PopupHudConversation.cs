/*
 * Fills the dialogue box for a message. It uses the conversation panel when the message has no
 * options, or the selection panel with one visible label per option term.
 */
using I2.Loc;
using UnityEngine;

public class PopupHudConversation : MonoBehaviour
{
    public Localize localize = null;
    public Localize localizeSelection = null;
    public CharacterAvatars characterAvatars = null;
    public GameObject panelConversation = null;
    public GameObject panelSelection = null;
    public Localize[] options = default;
    public MessageObject messageObject = null;

    public void Show(MessageObject messageObject)
    {
        gameObject.SetActive(true);
        this.messageObject = messageObject;
        if (null != messageObject)
        {
            // A message with neither options nor text shows neither panel.
            panelConversation.SetActive(0 == messageObject.options.Length && !string.IsNullOrEmpty(messageObject.textTerm));
            panelSelection.SetActive(0 != messageObject.options.Length);
            localize.Term = messageObject.textTerm;
            localizeSelection.Term = messageObject.textTerm;
            // A NONE title with a non-empty npcName is treated as an NPC, and its name becomes the
            // avatar title term; otherwise the title picks a character avatar.
            characterAvatars.Enable(messageObject.title, (messageObject.title == SpeakerTitle.NONE) && !string.IsNullOrEmpty(messageObject.npcName), ((messageObject.title == SpeakerTitle.NONE) && (messageObject.npcName != "")) ? messageObject.npcName : "");
            // Label slots beyond the message's option count are hidden, and options beyond the
            // slot count are not shown.
            for (int index = 0; index < options.Length; index++)
            {
                Localize localize = options[index];
                if (index < messageObject.options.Length)
                {
                    var localizedTerm = messageObject.options[index];
                    localize.Term = localizedTerm.term;
                    localize.gameObject.SetActive(true);
                }
                else
                {
                    localize.gameObject.SetActive(false);
                }
            }
        }
    }
}
