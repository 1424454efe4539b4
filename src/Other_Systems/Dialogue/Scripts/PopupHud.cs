/*
 * Decides whether a message gets a dialogue box and sets the HUD Animator's in flag to match. A
 * box shows only for a message whose text term is longer than one character, is not "-", and
 * translates to non-empty text other than *nobox*. The conversation view is always hidden first
 * and refilled only in that case.
 */
using I2.Loc;
using UnityEngine;

public class PopupHud : MonoBehaviour
{
    public Animator animator = null;
    public PopupHudConversation normalConversation = null;

    public MessageObject messageObject = null;

    public void Show(MessageObject messageObject)
    {
        this.messageObject = messageObject;
        var show = null != messageObject ;
        show = show && !string.IsNullOrEmpty(messageObject.textTerm) && !"-".Equals(messageObject.textTerm) && 1 < messageObject.textTerm.Length;
        show = show && (!string.IsNullOrEmpty(LocalizationManager.GetTranslation(messageObject.textTerm)) && "*nobox*" != LocalizationManager.GetTranslation(messageObject.textTerm));
        animator.SetBool("in", show);
        normalConversation.gameObject.SetActive(false);
        if (null != this.messageObject && show)
        {
            normalConversation.Show(messageObject);
        }
    }
}
