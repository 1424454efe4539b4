/*
 * Routes trigger contacts at a bunny yard gate to bunnies, pumpkins and callbacks. Awake
 * subscribes four handlers to two child triggers. Contact with the entrance trigger steers a bunny
 * or pumpkin toward exitPoint. Contact with the exit trigger reports it through the callbacks
 * stored by Initialize. SetEntrance can move the gate and change its reported position, and
 * OnDestroy removes the handlers again.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class BunnyYardEntrance : MonoBehaviour
{
    [SerializeField]
    HerdingMinigames_Positions position;
    [SerializeField]
    ChildTrigger entranceChildTrigger;
    [SerializeField]
    ChildTrigger exitChildTrigger;
    [SerializeField]
    Transform exitPoint;

    /// <summary>
    /// These are set only by Initialize. BunnyEnter and BunnyExit invoke them without a null check,
    /// so Initialize must run before a bunny reaches either trigger.
    /// </summary>
    Action<Bunny> onBunnyExit;
    Action onBunnySound;
    Action<CrabsPumpkin, Vector3, HerdingMinigames_Positions> onPumpkinExit;


    public HerdingMinigames_Positions Position => position;

    private void Awake()
    {
        entranceChildTrigger.onTriggerEnter += BunnyEnter;
        entranceChildTrigger.onTriggerEnter += PumpkinEnter;
        exitChildTrigger.onTriggerEnter += BunnyExit;
        exitChildTrigger.onTriggerEnter += PumpkinExit;
    }

    /// <summary>
    /// Overwrites the serialized position, so later pumpkin exits report the new value along with
    /// the moved transform.
    /// </summary>
    public void SetEntrance(Vector3 position, Quaternion rotation, HerdingMinigames_Positions herdingCrabs_Positions)
    {
        transform.SetPositionAndRotation(position, rotation);
        this.position = herdingCrabs_Positions;
    }

    public void Initialize(Action playSounds, Action<Bunny> onBunnyExit, Action<CrabsPumpkin, Vector3, HerdingMinigames_Positions> onPumpkinExit)
    {
        onBunnySound = playSounds;
        this.onBunnyExit = onBunnyExit;
        this.onPumpkinExit = onPumpkinExit;
    }

    /// <summary>
    /// A bunny entering is steered to exitPoint and then triggers the sound callback. Colliders
    /// without a Bunny component are ignored here, which leaves them to PumpkinEnter.
    /// </summary>
    void BunnyEnter(GameObject gameObject, Collider other)
    {
        Bunny bunny = other.GetComponent<Bunny>();
        if (null != bunny)
        {
            bunny.GoToExit(exitPoint.position);
            onBunnySound();
        }
    }

    void BunnyExit(GameObject gameObject, Collider other)
    {
        Bunny bunny = other.GetComponent<Bunny>();
        if (null != bunny)
        {
            onBunnyExit(bunny);
        }
    }

    void PumpkinEnter(GameObject gameObject, Collider other)
    {
        CrabsPumpkin crabsPumpkin = other.GetComponent<CrabsPumpkin>();
        if (null != crabsPumpkin)
        {
            crabsPumpkin.SetDestination(exitPoint.position);
        }
    }

    void PumpkinExit(GameObject gameObject, Collider other)
    {
        CrabsPumpkin crabsPumpkin = other.GetComponent<CrabsPumpkin>();
        if (null != crabsPumpkin)
        {
            // Reports the gate's own transform position, not the pumpkin's position or exitPoint.
            onPumpkinExit(crabsPumpkin, transform.position, position);
        }
    }

    /// <summary>
    /// Unsubscribing stops the triggers from calling handlers on a destroyed entrance. The null
    /// checks cover triggers that are already gone.
    /// </summary>
    private void OnDestroy()
    {
        if (null != entranceChildTrigger)
        {
            entranceChildTrigger.onTriggerEnter -= BunnyEnter;
            entranceChildTrigger.onTriggerEnter -= PumpkinEnter;
        }

        if (null != exitChildTrigger)
        {
            exitChildTrigger.onTriggerEnter -= BunnyExit;
            exitChildTrigger.onTriggerEnter -= PumpkinExit;
        }
    }
}
