/*
 * Holds the scene's pumpkins as an array and exposes it read-only to other scripts.
 */
using UnityEngine;

using Random = UnityEngine.Random;


public class CrabsPumpkinsPositions : MonoBehaviour
{
    [SerializeField]
    CrabsPumpkin[] pumpkins;
    public CrabsPumpkin[] Pumpkins => pumpkins;
}
