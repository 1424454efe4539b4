/*
 * Describes one cosmetic item: its slot, prefab and hair mode, whether a quest or a cost in bits
 * unlocks it, its icons, and its localized name, identifier and locked text.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "VanityItem", menuName = "ScriptableObjects/VanityItem")]
public class VanityItem : ScriptableObject
{
    public enum UnlockMethod
    {
        QUEST,
        BITS
    }

    public CustomizationSlot itemSlot;
    public GameObject itemPrefab;
    public HairMode hairMode;

    [Header("Item Unlocking")]
    public UnlockMethod unlockMethod;
    public bool defaultUnlockedState;
    /// <summary>
    /// The Min attribute clamps the value only in the inspector, not when it is set from code.
    /// </summary>
    [Min(0)]
    public int requiredBits;

    [Header("Item UI")]
    public Sprite itemIcon;
    public Sprite itemLockedIcon;

    [Header("Item")]
    [I2.Loc.TermsPopup]
    public string itemName = "";
    public string itemIdentifier = "";
    public bool hides = true;
    public string lockedText = "";
}
