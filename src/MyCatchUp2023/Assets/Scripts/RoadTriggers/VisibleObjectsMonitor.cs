using UnityEngine;

public class VisibleObjectsMonitor : MonoBehaviour
{
}
