/*
 * Options screen for gamepad remapping. It raises a save event whenever it is left through Back,
 * and re-shows an optional info panel on its out animation.
 */
using Fenmetro;
using UnityEngine;

public class RemapControlsMenu : OptionsMenu {

    public GameObject infopanel;

    public override void Focus() {
        selectables.Focus();
        // Passing preventUnselect keeps the current entry highlighted while it is selected again.
        selectables.SetSelection(selectables.current, false, true);
    }

    public override void SetAsCurrent() {

    }

    public override void OnAnimationOut() {

        if (infopanel != null) {
            infopanel.SetActive(true);
        }
        base.OnAnimationOut();
    }
    public override void Back() {
        SaveRemap();
        base.Back();
    }
    public void SaveRemap()
    {
        BaseSystem baseSystem = BaseSystem.Get();
        baseSystem.eventManager.Raise(new Event_SaveGamepadControls());
    }
}
