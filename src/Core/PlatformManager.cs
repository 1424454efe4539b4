/*
 * An empty component in the Fenmetro.Platform namespace.
 */
using UnityEngine;

namespace Fenmetro.Platform
{
    public class PlatformManager : MonoBehaviour
    {
    }
}
