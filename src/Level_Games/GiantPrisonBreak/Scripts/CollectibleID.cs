/*
 * Tracks whether one numbered collectible was picked up, forwarding its collected event as an (ID,
 * true) notification and accepting restored status.
 */
using UnityEngine;

public class CollectibleID : MonoBehaviour
{
    public int ID;
    public bool collected;
    public PoppingCollectible collectible;
    /// <summary>
    /// Starts as an empty lambda so it can be invoked without a null check.
    /// </summary>
    public System.Action<int, bool> onStatusChange = (a, b) => { };

    public void OnEnable()
    {
        if (!collected)
        {
            collectible.onCollected += StatusChange;
        }
    }

    public void SetStatus(bool status)
    {
        collected = status;

        if (!collected)
        {
            collectible.onCollected += StatusChange;
        }
        else
        {
            collectible.onCollected -= StatusChange;
        }

        collectible.SetCollectedState(status);
    }

    public void StatusChange() 
    {
        collected = true;
        onStatusChange(ID, collected);
    }
    void OnDisable()
    {
        // Removing a handler that was never added does nothing, so no collected check is needed.
        collectible.onCollected -= StatusChange;
    }
}
