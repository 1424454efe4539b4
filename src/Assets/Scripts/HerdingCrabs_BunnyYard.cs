/*
 * Holds the bunny yard's entrance reference and exposes it read-only to other scripts.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class Crab_BunnyYard : MonoBehaviour
{
    [SerializeField]
    BunnyYardEntrance entrance;
    public BunnyYardEntrance Entrance => entrance;
}
