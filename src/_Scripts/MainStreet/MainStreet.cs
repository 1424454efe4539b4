/*
 * While enabled, connects the collectible manager's events to the exploration UI so the UI learns
 * the maximum bit count and each collection; with no manager assigned, nothing is connected.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Exploration;

public class MainStreet : QuestNode
{
    public CollectibleManager collectibleManager;
    public Exploration_Level_UI UI;

    private void OnEnable()
    {
        if(null != collectibleManager)
        {
            collectibleManager.onMaxBitsSet += UI.SetMaxBits;
            collectibleManager.onCollected += UI.OnCollected;
        }
    }

    private void OnDisable()
    {
        if (null != collectibleManager)
        {
            collectibleManager.onMaxBitsSet -= UI.SetMaxBits;
            collectibleManager.onCollected -= UI.OnCollected;
        }
    }
}
