/*
 * Settings screen that, when a listed sub-screen opens, turns the animator's outAvailable flag off
 * and runs its out handling. On the return to itself it replays its in handling, and other screens
 * leave outAvailable on. It also offers a debug unlock and quitting the application.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenmetro;
using Fenmetro.sceneManagement;

public class SettingsMenu : OptionsMenu
{
    public List<MenuScreen> menuScreensToDontShowBack;
    public List<MenuScreen> menuScreensToDontShowBackStadia;
    private bool fromDontBack = false;

    public override void SetCurrent(MenuScreen next)
    {
        base.SetCurrent(next);

        if (menuScreensToDontShowBack.Contains(next)) {
            animator.SetBool("outAvailable", false);
            if (menuScreensToDontShowBack.Contains(next)) {//enable out animation on back
                OnAnimationOut();
                // This flag marks that the next return to this screen must replay the in
                // animation.
                fromDontBack = true;
            }
        } else {
            if (fromDontBack && next == this)
            {
                animator.SetBool("outAvailable", false);
                OnAnimationIn();//enable in animation on back
                fromDontBack = false;
            }
            else
            {
                animator.SetBool("outAvailable", true);
            }
        }
    }

    public void UnlockAllDBG() {
        var baseSystem = BaseSystem.Get();
        baseSystem.saveDataHandler.UnlockAllDBG();
    }

    public void ExitGame()
    {
        Application.Quit();        
    }

    public override void Focus()
    {
        base.Focus();
    }


}
