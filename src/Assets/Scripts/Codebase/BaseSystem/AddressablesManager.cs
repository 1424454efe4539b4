/*
 * An empty component; BuildBaseSystem places one on its own child object.
 */
using UnityEngine;

public class AddressablesManager : MonoBehaviour
{
}
