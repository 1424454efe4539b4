/*
 * Manages vanity items in four slots, indexed by the CustomizationSlot value. The data object's
 * dictionary maps each slot name to an item identifier or "EMPTY", while equippedItems and
 * instantiatedModels hold what is currently worn. OnData equips each stored item and saves after
 * filling in missing slots. SetVanityItem and ClearItem edit the dictionary without saving, then
 * optionally equip or unequip. Equipping spawns the prefab under the slot's pivot, binds its
 * skinned meshes to the first builtin hair's skeleton and adds them to the LOD group.
 */
using System;
using System.Linq;
using UnityEngine;

public class MLPCustomization : MonoBehaviour
{
    [field: HideInInspector]
    public VanityItem[] equippedItems { get; private set; } = new VanityItem[4];
    [HideInInspector]
    public GameObject[] instantiatedModels = new GameObject[4];

    public VanityItemList vanityItemsList;
    public Transform[] itemPivots;
    public DataObject dataObject;
    public BuiltinProps builtinProps;
    public LODGroup LODGroup;

    /// <summary>
    /// These names match the keys that SetVanityItem and ClearItem write with itemSlot.ToString().
    /// </summary>
    string[] slotNames = Enum.GetNames(typeof(CustomizationSlot));
    int totalSlots = 4;

    public void OnData()
    {
        bool modified = false;
        var vanityItemsDictionary = dataObject.GetObject();

        for (int i = 0; i < totalSlots; ++i)
        {
            if (vanityItemsDictionary.ContainsKey(slotNames[i]))
            {
                string itemIdentifier = (string)vanityItemsDictionary[slotNames[i]];
                // When nothing matches, as for "EMPTY", EquipItem receives null and returns null,
                // leaving the slot as it was.
                var vanityItem = vanityItemsList.vanityItems.Find(t => t.itemIdentifier == itemIdentifier);
                GameObject go = EquipItem(vanityItem);

                // With rollers enabled, a head item is spawned but hidden, and its hair mode is
                // switched back off, reversing what EquipItem applied.
                if (null != go && builtinProps.IsRollersEnabled() && vanityItem.itemSlot == CustomizationSlot.HEAD)
                {
                    go.SetActive(false);

                    if (vanityItem.hairMode != HairMode.NONE)
                    {
                        ToggleHairMode(vanityItem.hairMode, false);
                    }
                }
            }
            else
            {
                // Missing slots get the "EMPTY" placeholder, and the data is saved once after the
                // loop, only if something was added.
                vanityItemsDictionary.Add(slotNames[i], "EMPTY");
                modified = true;
            }
        }

        if (modified) dataObject.Save();
    }

    public GameObject SetVanityItem(VanityItem vanityItem, bool equip = true)
    {
        if (!vanityItem) return null;

        var vanityItemsDictionary = dataObject.GetObject();

        string slotName = vanityItem.itemSlot.ToString();

        if (!vanityItemsDictionary.ContainsKey(slotName))
        {
            vanityItemsDictionary.Add(slotName, vanityItem.itemIdentifier);
        }
        else
        {
            vanityItemsDictionary[slotName] = vanityItem.itemIdentifier;
        }

        // With equip false the choice is recorded, the current model stays, and the result is
        // null.
        if (!equip) return null;

        return EquipItem(vanityItem);
    }

    public GameObject EquipItem(VanityItem vanityItem)
    {
        if (!vanityItem) return null;

        // The enum value indexes equippedItems, instantiatedModels and itemPivots directly.
        int slotIndex = (int)vanityItem.itemSlot;

        // The old occupant is removed first, so a slot holds at most one item.
        if (null != equippedItems[slotIndex]) UnEquipItem(equippedItems[slotIndex]);

        GameObject instance = null;

        // An item without a prefab still counts as equipped, but it spawns nothing and applies no
        // hair mode.
        if (null != vanityItem.itemPrefab)
        {
            instance = Instantiate(vanityItem.itemPrefab, itemPivots[slotIndex]);
            instantiatedModels[slotIndex] = instance;

            var vanityItemModel = instance.GetComponent<VanityItemModel>();

            if (vanityItemModel)
            {
                foreach (var skinnedMesh in vanityItemModel.skinnedMeshes)
                {
                    // Binding to the builtin hair's bones makes the accessory deform with that
                    // same skeleton.
                    skinnedMesh.rootBone = builtinProps.hairs[0].rootBone;
                    skinnedMesh.bones = builtinProps.hairs[0].bones;
                }

                UpdateLODGroup(vanityItemModel);
            }

            if (vanityItem.hairMode != HairMode.NONE)
            {
                ToggleHairMode(vanityItem.hairMode, true);
            }
        }

        equippedItems[slotIndex] = vanityItem;

        return instance;
    }

    public void ClearItem(VanityItem vanityItem, bool unequip = true)
    {
        if (!vanityItem) return;

        var dict = dataObject.GetObject();
        string slotName = vanityItem.itemSlot.ToString();

        // Writes "EMPTY" for the item's slot, whichever item the slot holds now.
        if (!dict.ContainsKey(slotName))
        {
            dict.Add(slotName, "EMPTY");
        }
        else
        {
            dict[slotName] = "EMPTY";
        }

        if (unequip) UnEquipItem(vanityItem);
    }

    public void UnEquipItem(VanityItem item)
    {
        // Works by slot: the model destroyed is whatever occupies that slot, while the hair mode
        // reversed belongs to the item passed in.
        int slotIndex = (int)item.itemSlot;

        if (null != instantiatedModels[slotIndex]) Destroy(instantiatedModels[slotIndex].gameObject);

        if (item.hairMode != HairMode.NONE)
        {
            ToggleHairMode(item.hairMode, false);
        }

        instantiatedModels[slotIndex] = null;
        equippedItems[slotIndex] = null;
    }

    // This takes into account if the item being added doesn't have all the LODs. If that happens, the highest LOD is cloned to all missing LODs.
    private void UpdateLODGroup(VanityItemModel vanityItemModel)
    {
        LOD[] lods = LODGroup.GetLODs();
        int meshLen = vanityItemModel.skinnedMeshes.Length;

        for (int i = 0; i < lods.Length; ++i)
        {
            // Each level gains one renderer: level i takes skinned mesh i, or the last mesh past
            // the mesh count. With three levels and two meshes, level 2 reuses mesh 1.
            int length = lods[i].renderers.Length + 1;
            Renderer[] lodRenderers = lods[i].renderers;
            System.Array.Resize(ref lodRenderers, length);
            lodRenderers[length - 1] = i < meshLen ? vanityItemModel.skinnedMeshes[i] : vanityItemModel.skinnedMeshes[meshLen - 1];
            lods[i].renderers = lodRenderers;
        }

        // The edited array must be written back with SetLODs, and then the bounds recalculated.
        LODGroup.SetLODs(lods);
        LODGroup.RecalculateBounds();
    }

    public void ToggleEquippedItemsVisibility(bool visible)
    {
        for (int i = 0; i < instantiatedModels.Length; ++i)
        {
            if (null != instantiatedModels[i])
            {
                // Items whose hides flag is false stay active either way, but every equipped
                // item's hair mode follows visible.
                instantiatedModels[i].SetActive(equippedItems[i].hides ? visible : true);

                if (equippedItems[i].hairMode != HairMode.NONE)
                {
                    ToggleHairMode(equippedItems[i].hairMode, visible);
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above, limited to items whose slot appears in filters.
    /// </summary>
    public void ToggleEquippedItemsVisibility(bool visible, CustomizationSlot[] filters)
    {
        for (int i = 0; i < instantiatedModels.Length; ++i)
        {
            if (null != instantiatedModels[i] && filters.Contains(equippedItems[i].itemSlot))
            {
                instantiatedModels[i].SetActive(equippedItems[i].hides ? visible : true);

                if (equippedItems[i].hairMode != HairMode.NONE)
                {
                    ToggleHairMode(equippedItems[i].hairMode, visible);
                }
            }
        }
    }

    public void ToggleHairMode(HairMode hairMode, bool value)
    {
        // BLEND sets the hair blend shape to value, HIDE hides the builtin hair when value is
        // true, and other modes do nothing.
        switch (hairMode)
        {
            case HairMode.BLEND:
                builtinProps.ToggleHairBlendShape(value);
                break;
            case HairMode.HIDE:
                builtinProps.ToggleHair(!value);
                break;
        }
    }

    /// <summary>
    /// Compares identifiers, so another instance with the same identifier counts as equipped.
    /// </summary>
    public bool HasItemEquipped(VanityItem vanityItem)
    {
        foreach (var vi in equippedItems)
        {
            if (null != vi && vi.itemIdentifier.Equals(vanityItem.itemIdentifier))
            {
                return true;
            }
        }

        return false;
    }

    internal VanityItem GetEquippedItem(CustomizationSlot slot)
    {
        // Returns null when the slot is empty.
        return equippedItems[(int)slot];
    }
}
