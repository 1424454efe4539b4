/*
 * Calls IgnoreAuxiliarPoint on any Crab entering this trigger and skips all other colliders.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class CrabLairAuxiliarCheckPoint : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        Crab crab = other.GetComponent<Crab>();

        if (null != crab)
        {
            crab.IgnoreAuxiliarPoint();
        }
    }
}
