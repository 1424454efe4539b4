/*
 * Holds the crab lair's entrance reference and exposes it read-only to other scripts.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class CrabLair : MonoBehaviour
{
    [SerializeField]
    CrabLairEntrance entrance;
    public CrabLairEntrance Entrance => entrance;
}
