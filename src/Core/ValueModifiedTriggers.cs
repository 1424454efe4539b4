/*
 * An empty component in the Fenmetro namespace.
 */
using UnityEngine;

namespace Fenmetro
{
    public class ValueModifiedTriggers : MonoBehaviour
    {
    }
}
