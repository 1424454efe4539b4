/*
 * Empty component with no members of its own.
 */
using UnityEngine;

public class GamingRuntimeManagerMk2 : MonoBehaviour
{
}
