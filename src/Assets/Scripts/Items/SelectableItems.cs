/*
 * Keeps one selected item and one equipped item in a grid. Directional input moves the selection
 * through each item's neighbour links, and the select button toggles equip. Each time the
 * component is enabled, selection starts on the equipped item, or on the first item if none is
 * equipped; disabling it clears the selection. Callbacks report each new selection, each select
 * press and which side was hit when there is no neighbour to the right or left.
 */
using System;
using UnityEngine;
using Fenmetro;

public class SelectableItems : MonoBehaviour
{
    public SelectableItem[] items;

    /// <summary>
    /// The delegates start as empty lambdas, so listeners are optional.
    /// </summary>
    public Action<SelectableItem> onPlayerClicked = (a) => { };
    public Action<SelectableItem> onItemSelected = (a) => { };
    public Action<bool> onSectionLimitReached = (a) => { };
    public SelectableItem selectedItem;
    public SelectableItem equippedItem;
    int itemsPerSection = 8;

    public bool inputAllowed;

    private void OnEnable()
    {
        OnSelect(equippedItem ? equippedItem : items[0]);
    }

    private void OnDisable()
    {
        foreach (var item in items)
            item.Unselect();

        selectedItem = null;
    }

    public void OnSelect(SelectableItem newSelection)
    {
        selectedItem?.Unselect();
        selectedItem = newSelection;
        selectedItem?.Select(false);
        onItemSelected?.Invoke(selectedItem);
    }

    public void OnItemClicked(SelectableItem newEquipped)
    {
        // Selecting the item that is already equipped unequips it and leaves nothing equipped.
        if( equippedItem == newEquipped)
        {
            equippedItem.UnEquip();
            equippedItem = null;
            return;
        }

        equippedItem?.UnEquip();
        equippedItem = newEquipped;
        equippedItem.Equip();
    }

    void Update()
    {
        if (!inputAllowed) return;

        // Only the first player's input is read.
        var input = BaseSystem.Get().inputs[0];

        SelectableItem newSelected = null;

        if (input.GetButtonDown(MLPAction.UP))
        {
            newSelected = (SelectableItem)selectedItem.nextUp;
        }

        else if (input.GetButtonDown(MLPAction.DOWN))
        {
            newSelected = (SelectableItem)selectedItem.nextDown;
        }

        else if (input.GetButtonDown(MLPAction.RIGHT))
        {
            newSelected = (SelectableItem)selectedItem.nextRight;

            // With no right neighbour, the edge is reported with true; the left side reports
            // false.
            if (newSelected == null)
                onSectionLimitReached?.Invoke(true);
        }

        else if (input.GetButtonDown(MLPAction.LEFT))
        {
            newSelected = (SelectableItem)selectedItem.nextLeft;

            if (newSelected == null)
                onSectionLimitReached?.Invoke(false);
        }
        else if (input.GetButtonDown(MLPAction.SELECT))
        {
            // Locked items still raise onPlayerClicked but are never equipped.
            if (selectedItem.unlocked)
                OnItemClicked(selectedItem);

            onPlayerClicked?.Invoke(selectedItem);
        }

        if (null != newSelected)
            OnSelect(newSelected);

    }
}
