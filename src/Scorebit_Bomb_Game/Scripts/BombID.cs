/*
 * Ties a bomb to an ID and a collected flag, and turns the bomb's collection into
 * onStatusChange(ID, true) for listeners.
 */
using UnityEngine;

public class BombID : MonoBehaviour
{
    public int ID;
    public bool collected;
    public PoppingBomb bomb;
    public System.Action<int, bool> onStatusChange = (a, b) => { };

    public void Start()
    {
        if (!collected)
        {
            bomb.onCollected += StatusChange;
        }
    }

    public void SetStatus(bool status)
    {
        // An uncollected status listens to the bomb, and a collected one stops listening. The
        // status is also handed to the bomb's SetCollectedState.
        collected = status;

        if (!collected)
        {
            bomb.onCollected += StatusChange;
        }
        else
        {
            bomb.onCollected -= StatusChange;
        }

        bomb.SetCollectedState(status);
    }

    public void StatusChange() 
    {
        collected = true;
        onStatusChange(ID, collected);
    }
    void OnDisable()
    {
        bomb.onCollected -= StatusChange;
    }
}
