/*
 * Routes trigger contacts at a crab lair gate. Awake subscribes three handlers to the entrance
 * trigger and two to the exit trigger. Each handler looks up its own component, so one collider
 * can match several handlers. Entering makes a character send its crabs toward the lair, plays a
 * crab sound and steers pumpkins to exitPoint. Crossing the exit trigger reports crabs and
 * pumpkins through the callbacks set by Initialize.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class CrabLairEntrance : MonoBehaviour
{
    [SerializeField]
    HerdingMinigames_Positions position;
    [SerializeField]
    ChildTrigger entranceChildTrigger;
    [SerializeField]
    ChildTrigger exitChildTrigger;
    [SerializeField]
    Transform auxiliarExitPoint;
    [SerializeField]
    Transform exitPoint;

    /// <summary>
    /// These are stored by Initialize. The handlers that use them check for null, so crab and
    /// pumpkin exits that happen before Initialize are dropped.
    /// </summary>
    Action<Crab, int> onCrabExit;
    Action onCrabSound;
    Action<CrabsPumpkin, Vector3, HerdingMinigames_Positions> onPumpkinExit;
        

    public HerdingMinigames_Positions Position => position;

    private void Awake()
    {
        entranceChildTrigger.onTriggerEnter += CharacterEnter;
        entranceChildTrigger.onTriggerEnter += CrabEnter;
        entranceChildTrigger.onTriggerEnter += PumpkinEnter;
        exitChildTrigger.onTriggerEnter += CrabExit;
        exitChildTrigger.onTriggerEnter += PumpkinExit;
    }

    public void SetEntrance(Vector3 position, Quaternion rotation, HerdingMinigames_Positions herdingCrabs_Positions)
    {
        transform.SetPositionAndRotation(position, rotation);
        this.position = herdingCrabs_Positions;
    }

    public void Initialize(Action playSounds, Action<Crab, int> onCrabExit, Action<CrabsPumpkin, Vector3, HerdingMinigames_Positions> onPumpkinExit)
    {
        onCrabSound = playSounds;
        this.onCrabExit = onCrabExit;
        this.onPumpkinExit = onPumpkinExit;
    }

    /// <summary>
    /// The character crossing the entrance starts SendCrabsToLair, not the crabs themselves. The
    /// character receives both lair targets.
    /// </summary>
    void CharacterEnter(GameObject gameObject, Collider other)
    {
        HerdingCrabsCharacter character = other.GetComponent<HerdingCrabsCharacter>();
        if (null != character)
        {
            character.SendCrabsToLair(exitPoint, auxiliarExitPoint);
        }
    }

    void CrabEnter(GameObject gameObject, Collider other)
    {
        Crab crab = other.GetComponent<Crab>();
        if (null != onCrabSound && null != crab)
        {
            onCrabSound();
        }
    }

    /// <summary>
    /// Reads the crab's playerIndex at exit time and passes it to the callback along with the crab.
    /// </summary>
    void CrabExit(GameObject gameObject, Collider other)
    {
        Crab crab = other.GetComponent<Crab>();
        if (null != onCrabExit && null != crab)
        {
            onCrabExit(crab, crab.playerIndex);
        }
    }

    /// <summary>
    /// Unlike the callback handlers, this one works without Initialize. It only needs exitPoint to
    /// be assigned.
    /// </summary>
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
        if (null != onPumpkinExit && null != crabsPumpkin)
        {
            // Reports this gate's transform position and its Position value, which SetEntrance may
            // have changed.
            onPumpkinExit(crabsPumpkin, transform.position, position);
        }
    }

    /// <summary>
    /// Removes every handler added in Awake, so the triggers stop calling into a destroyed
    /// entrance. The null checks cover triggers that were destroyed first.
    /// </summary>
    private void OnDestroy()
    {
        if (null != entranceChildTrigger)
        {
            entranceChildTrigger.onTriggerEnter -= CharacterEnter;
            entranceChildTrigger.onTriggerEnter -= CrabEnter;
            entranceChildTrigger.onTriggerEnter -= PumpkinEnter;
        }

        if (null != exitChildTrigger)
        {
            exitChildTrigger.onTriggerEnter -= CrabExit;
            exitChildTrigger.onTriggerEnter -= PumpkinExit;
        }
    }
}
