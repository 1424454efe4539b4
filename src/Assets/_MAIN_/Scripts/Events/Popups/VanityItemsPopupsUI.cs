/*
 * Shows vanity item rewards one at a time through a single VanityItemRewardUI. Items join a queue,
 * and if this object is inactive the first item is dequeued and shown. When the reward UI reports
 * that its in-animation is done, a popupDuration timer calls HidePopup. HidePopup swaps in the
 * next queued icon and restarts the timer, or hides the popup once the queue is empty; the
 * out-animation callback then deactivates this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class VanityItemsPopupsUI : MonoBehaviour
{
    [SerializeField]
    private VanityItemRewardUI vanityRewardUI;

    private int maxItemsPerPopup = 1;
    [SerializeField]
    private float popupDuration = 3;

    private Queue<VanityItem> popupsQueue = new Queue<VanityItem>();

    private void Awake()
    {
        vanityRewardUI.OnPopupIn += OnPopupIn;
        vanityRewardUI.OnPopupOut += OnPopupOut;

        // Starting inactive is what lets the first QueueItem call trigger ShowPopup.
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        vanityRewardUI.OnPopupIn -= OnPopupIn;
        vanityRewardUI.OnPopupOut -= OnPopupOut;
    }

    public void QueueItems(List<VanityItem> vanityItems)
    {
        foreach (var item in vanityItems)
        {
            popupsQueue.Enqueue(item);
        }
        if(!gameObject.activeInHierarchy)
            ShowPopup();
    }

    public void QueueItem(VanityItem vanityItem)
    {
        popupsQueue.Enqueue(vanityItem);
        if (!gameObject.activeInHierarchy)
            ShowPopup();
    }
    private void ShowPopup()
    {
        gameObject.SetActive(true);
        VanityItem currentItem = popupsQueue.Dequeue();
        vanityRewardUI.ShowPopup(currentItem.itemIcon);
    }
    
    private void ChangePopup()
    {
        VanityItem currentItem = popupsQueue.Dequeue();
        vanityRewardUI.ChangePopup(currentItem.itemIcon);
        Invoke("HidePopup", popupDuration);
    }
    
    public void OnPopupIn()
    {
        Invoke("HidePopup", popupDuration);
    }

    private void HidePopup()
    {
        if (popupsQueue.Count > 0)
        {
            ChangePopup();
            return;
        }

        vanityRewardUI.HidePopup();
    }

    public void OnPopupOut()
    {
        gameObject.SetActive(false);
    }
}
