/*
 * Empty component, defined only to be referenced by type.
 */
using UnityEngine;

public class XBOXSaveManager : MonoBehaviour
{

}
