/*
 * Exposes an inspector-set DestinationPoint, read-only, for registering with the guide.
 */
using UnityEngine;

public class GuideDestinationPriority : MonoBehaviour
{
    [SerializeField] private DestinationPoint destination;
    public DestinationPoint Destination { get { return destination; } }
}
