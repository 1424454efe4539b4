/*
 * Runs the pause menu. For the screens listed in menuScreensToDontShowBack, the menu hides itself
 * as they open and plays its in-animation again when control comes back to it. The animator flag
 * "outAvailable" and the fromDontBack field together carry that state across SetCurrent calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PauseMenu : MenuScreen
{
    public Selectables selectables;
    public UnityEvent onExitConfirmed;
    public List<MenuScreen> menuScreensToDontShowBack;
    bool fromDontBack = false;
    public override void Focus()
    {
        selectables.Focus();
        // Focus goes to the selectables group, and its current item is selected again.
        selectables.SetSelection(selectables.current, false, false);
    }

    public void OnExitConfirmed()
    {
        // This calls MenuScreen's Focus, not the override above, before the exit event fires.
        base.Focus();
        onExitConfirmed.Invoke();
    }

    public override void SetCurrent(MenuScreen next)
    {
        base.SetCurrent(next);
        // When a listed screen opens, the out-animation is blocked and the menu is hidden
        // directly, and the flag records that it must come back in.
        if (menuScreensToDontShowBack.Contains(next))
        {
            this.animator.SetBool("outAvailable", false);
            if (menuScreensToDontShowBack.Contains(next))
            {
                OnAnimationOut();
                fromDontBack = true;
            }
        }
        else
        {
            // The menu animates back in only when control returns to it after a listed screen, and
            // the flag is then cleared.
            if (fromDontBack && next == this)
            {
                this.animator.SetBool("outAvailable", false);
                OnAnimationIn();
                fromDontBack = false;
            }
            else
            {
                this.animator.SetBool("outAvailable", true);
            }
        }
    }

    public void BackPauseMenu()
    {
        this.animator.SetBool("outAvailable", true);
    }
}
