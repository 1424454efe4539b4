/*
 * Menu screen that acts on back and pause presses, and re-shows an optional info panel when its
 * out animation runs, before the base handling.
 */
using UnityEngine;

public class ControlsMenu : MenuScreen {

    public GameObject infopanel;

    protected override void OnPause(bool down) {
        if (down) {
            OnPauseClicked();
        }
    }

    public override void SetAsCurrent() {
        base.SetAsCurrent();
    }

    protected override void OnBack(bool down) {
        if (down) {
            Back();
        }
    }

    public override void OnAnimationOut() {
        if (infopanel != null) {
            infopanel.SetActive(true);
        }
        base.OnAnimationOut();
    }
}
