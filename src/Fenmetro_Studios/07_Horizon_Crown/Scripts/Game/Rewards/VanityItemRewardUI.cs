/*
 * Drives a popup that shows an item icon through "in" and "out" animator triggers. InAnimFinished
 * and OutAnimFinished raise OnPopupIn and OnPopupOut.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VanityItemRewardUI : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Animator boxAnimator;
    /// <summary>
    /// Empty default handlers mean the events can be raised before anyone subscribes.
    /// </summary>
    public Action OnPopupIn = () => { };
    public Action OnPopupOut = () => { };

    public void ShowPopup(Sprite sprite)
    {
        icon.sprite = sprite;
        boxAnimator.SetTrigger("in");
    }

    public void HidePopup()
    {
        boxAnimator.SetTrigger("out");
    }

    public void ChangePopup(Sprite sprite)
    {
        icon.sprite = sprite;
    }
    public void InAnimFinished()
    {
        OnPopupIn?.Invoke();
    }
    public void OutAnimFinished()
    {
        OnPopupOut?.Invoke();
    }
}
