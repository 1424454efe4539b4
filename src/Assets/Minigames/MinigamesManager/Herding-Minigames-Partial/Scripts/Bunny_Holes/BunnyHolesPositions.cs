/*
 * Exposes an inspector-assigned array of bunny holes for other scripts.
 */
using UnityEngine;

public class BunnyHolesPositions : MonoBehaviour
{
    [SerializeField] private BunnyHole[] bunnyHolePositions;

    public BunnyHole[] BunnyHolePositions => bunnyHolePositions;
}
