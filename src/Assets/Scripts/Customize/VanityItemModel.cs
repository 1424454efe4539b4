/*
 * Holds the skinned mesh renderers of a vanity item model.
 */
using UnityEngine;

public class VanityItemModel : MonoBehaviour
{
    public SkinnedMeshRenderer[] skinnedMeshes;
}
