/*
 * Runs the mirror dressing UI by wiring itself to the category selector's events and switching
 * rendering to a render-texture camera on activation, then back to the main camera on exit.
 * Clicking an item toggles it on the mirror's model and on the player character. On data load it
 * restores unlock states and equipped items from dataObject. If the mirror has been switched on,
 * it also watches the bit count and unlocks BITS items whose requirement is met once the character
 * leaves its waiting state. Newly unlocked items can queue a popup that waits until the scene
 * fader reports its save shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fenmetro;

public class MagicMirror : GameNode
{
    [Header("UIManagement")]
    public ItemCategoriesSelector categoriesSelector;
    public GameObject activationPivote;
    public Animator animator;
    public Camera renderTextureCamera;
    public AudioSource audioSource;

    [Header("Customization")]
    public MLPCustomization mirrorCustomization;
    public VanityItemList vanityItemsList;
    public DataObject dataObject;

    private bool toSave = false;
    public bool inputAllowed;

    public Action OnMirrorActivated = () => { };
    public Action OnMirrorEntered = () => { };
    public Action OnMirrorDisabled = () => { };

    public List<AudioClip> clipList = new List<AudioClip>();
    bool on = false;

    public MLPCustomization sunnyCustomization { get; private set; }
    Camera mainCamera;
    Character.ExplorationStates characterStates;
    Coroutine bitUnlockCoroutine;
    WaitForSeconds waitToCheck = new WaitForSeconds(1.5f);

    public Minigame minigame;
    private bool showingSave = true;

    void Start()
    {
        // With a minigame present, references are fetched only after its addressables finish
        // loading, and the pause hook is skipped in that case.
        if (minigame)
            StartCoroutine(CoDale());

        else
            GetReferences();
    }

    System.Collections.IEnumerator CoDale()
    {
        yield return new WaitUntil(() => minigame.AdressablesLoaded());
        GetReferences();
    }

    void GetReferences()
    {
        var baseSystem = BaseSystem.Get();

        // OnMirrorExiting switches back to the camera captured here, so this must run before the
        // mirror is exited.
        mainCamera = baseSystem.globalReferences.MainCamera;
        sunnyCustomization = GetCharacter().GetComponent<MLPCustomization>();

        var pausescreen = GetResource<PauseScreen>();

        if (pausescreen && !minigame)
            pausescreen.onPauseToggled += OnPause;
    }

    private void OnEnable()
    {
        foreach (var item in categoriesSelector.itemCategories)
        {
            item.onPlayerClicked += OnItemClicked;
            item.onItemSelected += OnItemSelected;
        }

        categoriesSelector.onExitClicked += OnCloseButtonClicked;
        categoriesSelector.onCategoryChanged += OnCategoryChanged;

        BaseSystem.Get().sceneLoadFader.onSaveShown += OnShaveShown;
    }

    private void OnDisable()
    {
        foreach (var item in categoriesSelector.itemCategories)
            item.onPlayerClicked -= OnItemClicked;

        categoriesSelector.onExitClicked -= OnCloseButtonClicked;

        var bs = BaseSystem.Get();

        if (bs != null)
        {
            bs.sceneLoadFader.onSaveShown -= OnShaveShown;
        }

    }
    private void OnShaveShown()
    {
        showingSave = false;
    }

    public void ActivateMirror()
    {
        BaseSystem.Get().globalReferences.ChangeCarmera(renderTextureCamera);

        // Raising "in" starts the enter animation, and OnCloseButtonClicked clears it again.
        animator.SetBool("in", true);
        OnMirrorActivated?.Invoke();
    }

    public void OnMirrorFinishedEntering()
    {
        SetInputAllowed(true);
        sunnyCustomization?.builtinProps.EnableRollerblades(false, false);

        OnMirrorEntered?.Invoke();
    }

    public void OnMirrorExiting()
    {
        SetInputAllowed(false);
        BaseSystem.Get().globalReferences.ChangeCarmera(mainCamera);

        OnMirrorDisabled?.Invoke();
    }

    public void OnMirrorOut()
    {
    }

    public void SetInputAllowed(bool allowed)
    {
        inputAllowed = allowed;
        categoriesSelector.inputAllowed = allowed;

        // Every category gets the same flag, so pausing or exiting freezes tab and item navigation
        // together.
        foreach (var category in categoriesSelector.itemCategories)
            category.inputAllowed = allowed;
    }


    public void OnPause(bool buttonDown)
    {
        // A true buttonDown disables input and a false one re-enables it.
        SetInputAllowed(!buttonDown);
    }

    public void OnCloseButtonClicked()
    {
        if (!inputAllowed) return;

        // Changes made in the "FashionShow" scene are not saved here, because the flag is forced
        // to false before the check.
        toSave = SceneManager.GetActiveScene().name != "FashionShow" && toSave;

        if (toSave)
        {
            mirrorCustomization.dataObject.Save();
            toSave = false;
        }

        animator.SetBool("in", false);
    }

    public void OnItemClicked(SelectableItem selectable)
    {
        if (selectable.vanityItem != null && selectable.unlocked)
        {
            // equippedItems is indexed by slot number, so clicking the item already in its slot
            // unequips it, and any other item replaces what is there.
            if (mirrorCustomization.equippedItems[(int)selectable.vanityItem.itemSlot] == selectable.vanityItem)
            {
                mirrorCustomization.ClearItem(selectable.vanityItem, true);
                sunnyCustomization?.ClearItem(selectable.vanityItem, true);
            }

            else
            {
                var instItem = mirrorCustomization.SetVanityItem(selectable.vanityItem, true);
                sunnyCustomization?.EquipItem(selectable.vanityItem);

                if (instItem != null)
                {
                    // The mirror camera sees the new instance through the "MagicMirror" layer, and
                    // only the root and its direct children are moved, not deeper descendants.
                    instItem.layer = LayerMask.NameToLayer("MagicMirror");

                    foreach (Transform child in instItem.transform)
                        child.gameObject.layer = LayerMask.NameToLayer("MagicMirror");
                }
            }

            // clipList needs at least two clips: index 0 for an accepted click and index 1 for an
            // empty or locked item.
            audioSource.PlayOneShot(clipList[0]);

            // Marks the outfit as changed so that the next close saves it.
            toSave = true;
        }

        else
            audioSource.PlayOneShot(clipList[1]);
    }

    private void OnCategoryChanged(SelectableItems category)
    {
        if (category == null) return;

        if (category.selectedItem == null) return;

    }
    void OnItemSelected(SelectableItem selectable)
    {

    }

    public void OnData()
    {
        mirrorCustomization.OnData();

        // Unlock states are applied before equipped items are replayed into the selector.
        ReadSavedUnlocks();

        foreach (var model in mirrorCustomization.instantiatedModels)
        {
            if (model == null) continue;

            model.layer = LayerMask.NameToLayer("MagicMirror");
            foreach (Transform child in model.transform)
                child.gameObject.layer = LayerMask.NameToLayer("MagicMirror");
        }

        foreach (var item in mirrorCustomization.equippedItems)
        {
            if(item != null)
                categoriesSelector.EquipItem(item);
        }

        // Unlock sets the "on" flag, and only when it is true does the mirror listen for bit
        // changes.
        if (dataObject.data.ContainsKey("on"))
        {
            on = (bool)dataObject.data["on"];

            if (on)
            {
                var levelUI = this.GetResource<LevelUI>();

                if (!levelUI)
                    return;

                levelUI.OnBitsChanged += OnBitsChanged;
                var player = GetCharacter();
                characterStates = (Character.ExplorationStates)player.bodyController.states;
                // The stored bit count is a JSON number read as a float and truncated to int, then
                // checked after the usual delay.
                var bits = (int)MiniJSON.Json.GetFloat(GetResource<DataObject>("ScoresDataObject").GetObject(), "bits");
                StartCoroutine(WaitToCheckBitsUnlock(bits));
            }
        }
    }

    void ReadSavedUnlocks()
    {
        var data = this.dataObject.GetObject();

        Dictionary<string, object> unlockedData;

        if (data.ContainsKey("unlockableItems"))
            unlockedData = (Dictionary<string, object>)data["unlockableItems"];
        else
        {
            // On first run every item in vanityItemsList starts with its defaultUnlockedState, and
            // the new table is saved immediately.
            unlockedData = CreateDefaultDictionary();
            data.Add("unlockableItems", unlockedData);
            this.dataObject.Save();
        }

        foreach (var item in unlockedData)
            categoriesSelector.SetSelectableItemState(item.Key, (bool)item.Value);
    }

    public bool UnlockItem(VanityItem unlockedItem, bool showUI = true)
    {
        var data = this.dataObject.GetObject();
        Dictionary<string, object> unlockedData;

        bool wasUnlocked = false;

        if (data.ContainsKey("unlockableItems"))
        {
            unlockedData = (Dictionary<string, object>)data["unlockableItems"];
            // This is true only for a new unlock: a missing or false entry gives true, and a
            // stored true gives false. Without an "unlockableItems" table nothing is stored and
            // the result stays false, although the selector is still updated.
            wasUnlocked = !(unlockedData.TryGetValue(unlockedItem.itemIdentifier, out var previousState) && (bool)previousState);
            unlockedData[unlockedItem.itemIdentifier] = true;
            data["unlockableItems"] = unlockedData;
        }

        // Resetting this makes the popup coroutine wait for the next onSaveShown event before
        // queuing.
        showingSave = true;

        categoriesSelector.SetSelectableItemState(unlockedItem.itemIdentifier, true);

        StartCoroutine(DelayQueueItem(wasUnlocked && showUI, unlockedItem));

        // Nothing is saved here; CheckForBitsUnlocks saves dataObject after its unlocks.
        return wasUnlocked;
    }

    IEnumerator DelayQueueItem(bool show, VanityItem unlockedItem  )
    {
        if (show)
        {
            yield return new WaitUntil(()=>showingSave == false);
            GetResource<VanityItemsPopupsUI>().QueueItem(unlockedItem);
        }
    }

    Dictionary<string, object> CreateDefaultDictionary()
    {
        var data = new Dictionary<string, object>();

        foreach (var item in vanityItemsList.vanityItems)
            data.Add(item.itemIdentifier, item.defaultUnlockedState );

        return data;
    }
    public void Unlock()
    {
        on = true;

        if (!dataObject.data.ContainsKey("on"))
        {
            // The flag is only written to the in-memory data, not saved here.
            dataObject.data.Add("on", on);
        }

        else
            dataObject.data["on"] = on;
    }

    void OnBitsChanged(int currentBits)
    {
        // Restarting the coroutine collapses bursts, so three changes within 1.5 seconds lead to a
        // single check that uses the latest count.
        if (bitUnlockCoroutine != null)
            StopCoroutine(bitUnlockCoroutine);

        bitUnlockCoroutine = StartCoroutine(WaitToCheckBitsUnlock(currentBits));
    }


    IEnumerator WaitToCheckBitsUnlock(int currentBits)
    {
        yield return waitToCheck;

        // One cached WaitForSeconds is reused, and the check is put off for as long as the
        // character stays in its waiting state.
        while (characterStates.current == characterStates.waiting)
            yield return waitToCheck;

        CheckForBitsUnlocks(currentBits);
    }

    public bool CheckForBitsUnlocks(int currentBits)
    {
        var data = dataObject.GetObject();

        if (!data.ContainsKey("unlockableItems")) return false;

        var unlockedData = (Dictionary<string, object>)data["unlockableItems"];
        // This local flag is separate from the toSave field used when saving the outfit.
        bool toSave = false;

        for (int i = 0; i < vanityItemsList.vanityItems.Count; i++)
        {
            var vanityItem = vanityItemsList.vanityItems[i];
            if (vanityItem.unlockMethod == VanityItem.UnlockMethod.BITS)
            {
                // For example, an item that needs 100 bits and is not yet unlocked gets unlocked
                // with a popup at currentBits 120, while at 90 it is skipped until a later count
                // reaches 100.
                if (!(unlockedData.TryGetValue(vanityItem.itemIdentifier, out var unlocked) && (bool)unlocked) && vanityItem.requiredBits <= currentBits)
                {
                    UnlockItem(vanityItem);
                    toSave = true;
                }
            }
        }

        if (toSave)
        {
            dataObject.Save();
            // Both the mirror data and the "LevelExploration" data object are saved whenever
            // anything was unlocked.
            GetResource<DataObject>("LevelExploration").Save();
            return true;
        }

        return false;
    }
}
