/*
 * Asks the magic mirror to unlock each reward item. The mirror's data is saved only if at least
 * one unlock returned true. The node is ended in either case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VanityItemReward : MonoBehaviour, IReward
{
    public List<VanityItem> rewardItems;

    public void GetReward(RewardNode node)
    {
        MagicMirror magicMirror = node.GetResource<MagicMirror>();

        bool itemUnlocked = false;

        foreach (var vanityItem in rewardItems)
        {
            if (magicMirror.UnlockItem(vanityItem, true))
            {
                itemUnlocked = true;
            }
        }

        if (itemUnlocked)
        {
            magicMirror.dataObject.Save();
        }

        node.End();
    }
}
