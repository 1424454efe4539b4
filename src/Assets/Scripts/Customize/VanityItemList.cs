/*
 * An asset holding all vanity items and, separately, the default ones.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "VanityItem", menuName = "ScriptableObjects/VanityItemList")]
public class VanityItemList : ScriptableObject
{
    public List<VanityItem> vanityItems;
    public List<VanityItem> defaultItems;
}
