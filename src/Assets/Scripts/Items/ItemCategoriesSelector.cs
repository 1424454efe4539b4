/*
 * Drives a row of category tabs in which selectables and itemCategories are parallel lists, so the
 * tab at index i shows category i. Left or right input, or a category reporting that it has
 * reached an end, moves the selection through each Selectable's neighbour links. OnSelect then
 * hides the old category, shows the new one and notifies listeners. It also passes equip and
 * unlock-state changes to the first category item that matches a vanity item or identifier.
 */
using System;
using System.Collections.Generic;
using Fenmetro;
using UnityEngine;

public class ItemCategoriesSelector : MonoBehaviour
{
    public List<Selectable> selectables;
    public SelectableItems[] itemCategories;
    public RandomAudioClip randomAudioClip;

    public Action<SelectableItems> onCategoryChanged = (a) => { };
    internal Action onExitClicked = () => { };
    public SelectableItems selectedCategory;

    Selectable selected;

    public bool inputAllowed;
    public int defaultCategory;

    private void OnEnable()
    {
        foreach (var item in itemCategories)
            item.onSectionLimitReached += OnCategoryLimitReached;

        // Starts on the defaultCategory tab without a click sound, so that index must be valid in
        // both lists.
        OnSelect(selectables[defaultCategory], false);
    }
    private void OnDisable()
    {
        foreach (var item in itemCategories)
            item.onSectionLimitReached -= OnCategoryLimitReached;

        selectedCategory?.gameObject.SetActive(false);
        selected?.Unselect();
        selected = null;
        selectedCategory = null;
    }

    void Update()
    {
        if (!inputAllowed) return;

        var input = BaseSystem.Get().inputs[0];

        Selectable newSelected = null;

        // Only one direction is taken per frame, and a missing neighbour leaves newSelected null
        // so the selection stays as it is.
        if (input.GetButtonDown(MLPAction.MENULEFT))
            newSelected = selected.nextLeft;

        else if (input.GetButtonDown(MLPAction.MENURIGHT))
            newSelected = selected.nextRight;

        if (null != newSelected)
            OnSelect(newSelected);

        if (input.GetButtonDown(MLPAction.BACK))
            onExitClicked();

    }

    public void OnSelect(Selectable newSelected, bool doSound = true)
    {
        // Listeners get the category being left, or null on the first selection after enabling,
        // because this fires before selectedCategory is replaced.
        onCategoryChanged?.Invoke(selectedCategory ? selectedCategory : null);

        selected?.Unselect();
        selected = newSelected;
        selected.Select(false);

        // newSelected must be in selectables, otherwise IndexOf returns -1 and the itemCategories
        // lookup below throws.
        var idx = selectables.IndexOf(selected);

        selectedCategory?.gameObject.SetActive(false);
        selectedCategory = itemCategories[idx];
        selectedCategory.gameObject.SetActive(true);

        if(doSound)
            randomAudioClip.PlayRandom();
    }

    public void OnCategoryLimitReached(bool rightSide)
    {
        // A category hitting its right end moves to the tab on the right, and its left end moves
        // to the tab on the left.
        var next = rightSide ? selected.nextRight : selected.nextLeft;
        if (null != next)
            OnSelect(next);
    }

    internal void EquipItem(VanityItem item)
    {
        foreach (var category in itemCategories)
        {
            foreach (var sItem in category.items)
            {
                if (item == sItem.vanityItem)
                {
                    category.OnSelect(sItem);
                    category.OnItemClicked(sItem);
                    return;
                }
            }
        }
    }

    internal void SetSelectableItemState(string itemIdentifier, bool v)
    {
        foreach (var category in itemCategories)
        {
            foreach (var item in category.items)
            {
                if (itemIdentifier.Equals(item.vanityItem.itemIdentifier))
                {
                    item.SetUnlockState(v);
                    return;
                }
                    
            }
        }
    }
}
