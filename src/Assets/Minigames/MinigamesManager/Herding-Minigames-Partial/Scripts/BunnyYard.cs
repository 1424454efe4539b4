/*
 * Trigger zone for one herding yard: a spawner places it with SetYard, Initialize supplies the
 * handlers, and each bunny or pumpkin that enters is passed to its handler along with the exit
 * point's position. Bunnies are checked first, so a collider carrying both components is reported
 * only as a bunny.
 */
using System;
using UnityEngine;

public class BunnyYard : MonoBehaviour
{
    [SerializeField] private HerdingMinigames_Positions position;
    public HerdingMinigames_Positions Position => position;

    [SerializeField] private Transform entry;
    [SerializeField] private Transform pointToExit;

    private Action<Bunny, Vector3> onBunnyEnterYard;
    private Action<BunniesPumpkin, Vector3> onPumpkinEnterYard;

    public void SetYard(Vector3 position, Quaternion rotation, HerdingMinigames_Positions herdingBunnies_Position)
    {
        transform.SetPositionAndRotation(position, rotation);
        this.position = herdingBunnies_Position;
    }

    /// <summary>
    /// Must run before anything enters the trigger, because both handlers are invoked without a
    /// null check.
    /// </summary>
    public void Initialize(Action<Bunny, Vector3> onBunnyEnterYard, Action<BunniesPumpkin, Vector3> onPumpkinEnterYard)
    {
        this.onBunnyEnterYard = onBunnyEnterYard;
        this.onPumpkinEnterYard = onPumpkinEnterYard;
    }

    private void OnTriggerEnter(Collider other)
    {
        Bunny bunny = other.GetComponent<Bunny>();
        if (bunny != null)
        {
            onBunnyEnterYard.Invoke(bunny, pointToExit.position);
            UpdateCounter();
            return;
        }

        BunniesPumpkin pumpkin = other.GetComponent<BunniesPumpkin>();
        if (pumpkin != null)
        {
            onPumpkinEnterYard.Invoke(pumpkin, pointToExit.position);
        }
    }

    private void OnTriggerExit(Collider other) { }

    private void UpdateCounter() { }
}
