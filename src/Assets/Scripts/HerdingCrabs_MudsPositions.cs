/*
 * Holds an array of mud selectors and exposes it read-only to other scripts.
 */
using UnityEngine;

using Random = UnityEngine.Random;


public class CrabsMudsPositions : MonoBehaviour
{
    [SerializeField]
    CrabsMudSelector[] mudPositions;
    public CrabsMudSelector[] MudPositions => mudPositions;
}
