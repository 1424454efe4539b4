/*
 * An empty component with no members of its own.
 */
using UnityEngine;

public class NewAddressableConfig : MonoBehaviour
{
}
