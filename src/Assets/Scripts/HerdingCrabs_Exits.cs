/*
 * Gathers a scene's exit positions, crab lair and bunny yard in one component and exposes each
 * read-only to other scripts.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class HerdingCrabs_Exits : MonoBehaviour
{
    [SerializeField]
    ExitPosition[] positions;
    [SerializeField]
    CrabLair crabLair;
    [SerializeField]
    Crab_BunnyYard bunnyYard;

    public ExitPosition[] Positions => positions;
    public CrabLair CrabLair => crabLair;
    public Crab_BunnyYard BunnyYard => bunnyYard;
}
