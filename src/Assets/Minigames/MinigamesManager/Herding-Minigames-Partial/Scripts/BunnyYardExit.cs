/*
 * Trigger at a yard's exit that reports arriving bunnies and pumpkins through handlers set by
 * Initialize, which must be called first.
 */
using System;
using UnityEngine;

public class BunnyYardExit : MonoBehaviour
{
    private Action<Bunny, int> onBunnyEnterExitPoint;
    private Action<BunniesPumpkin, int> onPumpkinEnterExitPoint;

    [SerializeField] private int nPlayerYardExit = 0;

    public void Initialize(Action<Bunny, int> onBunnyEnterExitPoint, Action<BunniesPumpkin, int> onPumpkinEnterExitPoint)
    {
        this.onBunnyEnterExitPoint = onBunnyEnterExitPoint; 
        this.onPumpkinEnterExitPoint = onPumpkinEnterExitPoint; 
    }

    private void OnTriggerEnter(Collider other)
    {
        Bunny bunny = other.GetComponent<Bunny>();
        if (bunny != null)
        {
            // A bunny reports its own herder value, while a pumpkin below reports the player index
            // serialized on this exit.
            onBunnyEnterExitPoint.Invoke(bunny, bunny.herder);
            return;
        }

        BunniesPumpkin pumpkin = other.GetComponent<BunniesPumpkin>();
        if (pumpkin != null)
        {
            onPumpkinEnterExitPoint.Invoke(pumpkin, nPlayerYardExit);
        }
    }
}
