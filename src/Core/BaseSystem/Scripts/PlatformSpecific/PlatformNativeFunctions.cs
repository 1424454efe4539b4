/*
 * An empty MonoBehaviour base type, used as the value type of PlatformTypeFunctionsArranger.
 */
using UnityEngine;

public class PlatformNativeFunctions : MonoBehaviour
{
}
