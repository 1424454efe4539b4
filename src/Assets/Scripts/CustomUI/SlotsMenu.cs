/*
 * Save-slot screen. Each GameSlot holds the widgets of one slot, and SlotImageData maps a saved
 * scene name to a preview sprite. SlotsMenu fills the slots from the save handler's JSON, lets the
 * player switch or delete a slot behind confirmation dialogs, and reloads the active scene after a
 * switch. The position in gameSlots is the slot number used by the save handler. Update keeps
 * particles playing only on the selected slot.
 */
using Fenmetro;
using Fenmetro.sceneManagement;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Widgets of one slot; SlotsMenu toggles savedGamePanel and emptyPanel to show whether the slot
/// holds data.
/// </summary>
public class GameSlot : MonoBehaviour {
    public Selectable selectable;
    public Image contextImage;
    public Text title;
    public Text mbits;
    public Text date;
    public Text current;
    public ParticleSystem pS;

    public GameObject mbitsIcon;
    public GameObject savedGamePanel;
    public GameObject emptyPanel;
}

/// <summary>
/// Links a scene name stored in a save's pscene field to the sprite shown for that slot.
/// </summary>
[CreateAssetMenu(fileName = "SlotImageData", menuName = "ScriptableObjects/SlotImageData", order = 30)]
public class SlotImageData : ScriptableObject
{
    public string pscene;
    public Sprite sprite;
}

public class SlotsMenu : OptionsMenu {

    public List<GameSlot> gameSlots;
    public ConfirmationMenu changeConfirmationMenu;
    public ConfirmationMenu deleteConfirmationMenu;
    
    public List<SlotImageData> slotsImageData;
    public GameObject deleteButton;
    
    [TermsPopup()]
    public string emptyTitle;

    public override void SetAsCurrent() {
        base.SetAsCurrent();

        var baseSystem = BaseSystem.Get();
        var selectedSlot = baseSystem.saveDataHandler.GetSlot();

        // The saved slot number indexes gameSlots directly, so the list must cover every slot
        // number the save handler returns.
        var gameSlot = gameSlots[selectedSlot];

        selectables.SetSelection(gameSlot.selectable, preventSound:false);

        UpdateSlotUI();

    }

    private void UpdateSlotUI() {
        BaseSystem baseSystem = BaseSystem.Get();
        var selectedSlot = baseSystem.saveDataHandler.GetSlot();
        GameSlot selectedGameSlot = gameSlots[selectedSlot];

        for (var i = 0; i < gameSlots.Count; i++) {
            var gs = gameSlots[i];
            var sData = baseSystem.saveDataHandler.GetSlotData(i);

            // Each slot is reset to the empty look first; the saved look is applied only if
            // parsing below gets as far as the scene name.
            gs.savedGamePanel.SetActive(false);
            gs.emptyPanel.SetActive(true);

            gs.contextImage.gameObject.SetActive(false);
            gs.mbitsIcon.gameObject.SetActive(false);
            gs.mbits.gameObject.SetActive(false);
            gs.date.gameObject.SetActive(false);
            gs.current.gameObject.SetActive(false);
            gs.pS.Stop();

            if (selectedSlot == i) {
                gs.current.gameObject.SetActive(true);
            }

            // Any failure reading the JSON, its mlp object or the pscene string leaves the slot
            // empty with the translated empty title.
            try {
                var dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(sData);
                var motorLogicData = (Dictionary<string, object>)dic["mlp"];
                string pscene = (string)motorLogicData["pscene"];

                //script de cada imagen referenciada en el canvas
                try {
                    // Find returns null when no entry matches, so reading its sprite throws and
                    // the preview image stays hidden.
                    SlotImageData slotImageData = slotsImageData.Find(data => data.pscene == pscene);

                    gs.contextImage.sprite = slotImageData.sprite;

                    gs.contextImage.gameObject.SetActive(true);
                } catch (System.Exception e) {
                    gs.contextImage.gameObject.SetActive(false);
                }

                try
                {
                    // Missing scores hide both the bit count and the date, but the slot still
                    // shows as saved.
                    var ds = (Dictionary<string, object>)dic["scores"];

                    try {
                        int bits = MiniJSON.Json.GetInt(ds, "bits", 0);

                        gs.mbitsIcon.gameObject.SetActive(true);
                        gs.mbits.text = bits.ToString();
                        gs.mbits.gameObject.SetActive(true);
                    } catch (System.Exception e) {
                        gs.mbitsIcon.gameObject.SetActive(false);
                        gs.mbits.gameObject.SetActive(false);
                    }

                    try
                    {
                        string date = (string)ds["date"];

                        gs.date.text = date;
                        gs.date.gameObject.SetActive(true);
                    }
                    catch (System.Exception e) {
                        gs.date.gameObject.SetActive(false);
                    }
                }
                catch (System.Exception e) {
                }

                // This is reached once the scene name was read, so a save without scores still
                // counts as saved.
                gs.savedGamePanel.SetActive(true);
                gs.emptyPanel.SetActive(false);
            } catch (System.Exception e) {
                gs.title.text = LocalizationManager.GetTranslation(emptyTitle);
            }

            // This runs on every pass, and the last pass, after all panels are set, decides
            // whether delete is offered for the selected slot.
            deleteButton.SetActive(selectedGameSlot.savedGamePanel.activeSelf);
        }
    }

    public override void Focus()
    {
        selectables.Focus();
        selectables.SetSelection(selectables.current, preventSound:false);
    }

    public void OnSlotSelected() {
        // The selected Selectable must carry a GameSlot component on the same object.
        var gameSlot = selectables.current.GetComponent<GameSlot>();
        deleteButton.SetActive(gameSlot.savedGamePanel.activeSelf);
    }

    public void OnSlotChanged() {        
        Focusable.Blur();
        changeConfirmationMenu.Show(true);
    }

    public void HideConfirmations() {
        changeConfirmationMenu.Show(false);
        deleteConfirmationMenu.Show(false);

        Focus();
    }

    public void OnSlotChangedConfirmed() {
        var gameSlot = selectables.current.GetComponent<GameSlot>();
        // IndexOf turns the selected widget back into its slot number.
        var slot = gameSlots.IndexOf(gameSlot);

        LoadSlot(slot);
    }

    public void OnDeleteClicked() {
        if (deleteButton.activeSelf) {
            Focusable.Blur();
            deleteConfirmationMenu.Show(true);
        }
    }

    public void OnSlotDeletedConfirmed() {
        var gameSlot = selectables.current.GetComponent<GameSlot>();
        var slot = gameSlots.IndexOf(gameSlot);

        var baseSystem = BaseSystem.Get();

        baseSystem.saveDataHandler.DeleteSlot(slot);

        var deletedSlot = gameSlots[slot];
        deletedSlot.savedGamePanel.SetActive(false);
        deletedSlot.emptyPanel.SetActive(true);

        // Deleting the active slot reloads the scene on that slot, which is now empty; deleting
        // another slot just closes the dialogs and redraws.
        if (baseSystem.saveDataHandler.GetSlot() == slot) {
            LoadSlot(slot);
        } else {
            HideConfirmations();
            UpdateSlotUI();
        }
    }

    /// <summary>
    /// Switches the save handler to the given slot, then reloads the active scene through the
    /// fader, after resetting previousScene and wearRollers for the reloaded scene.
    /// </summary>
    void LoadSlot(int selectedSlot) {
        Focusable.Blur();
        BaseSystem baseSystem = BaseSystem.Get();
        baseSystem.gameSession.previousScene = "MenuScene";
        baseSystem.gameSession.wearRollers = false;
        baseSystem.saveDataHandler.ChangeSlot(selectedSlot);
        Scene activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        baseSystem.sceneLoadFader.LoadScene(activeScene.name);
    }

    /// <summary>
    /// Selection state is polled every frame, starting a slot's particles while its Selectable is
    /// selected and stopping them otherwise.
    /// </summary>
    void Update() {
        for (var i = 0; i < gameSlots.Count; i++) {
            var gameSlot = gameSlots[i];

            if (gameSlot.GetComponent<Selectable>().IsSelected()) {
                if (!gameSlot.pS.isPlaying) {
                    gameSlot.pS.Play();
                }
            } else if (gameSlot.pS.isPlaying) {
                gameSlot.pS.Stop();
            }
        }
    }
}
