/*
 * Character selection screen that shows a localized game description. Going back resets the input
 * system and session to single player before returning to the parent screen.
 */
using UnityEngine;
using Cinemachine;
using I2.Loc;
using Fenmetro;

public class PlayerSelection : MenuScreen
{
    public Localize descriptionGame;
    public override void SetAsCurrent()
    {
        base.SetAsCurrent();
    }

    public override void OnAnimationOut()
    {
        base.OnAnimationOut();
    }

    public override void Back()
    {
        NonPersistentSingleton<BaseSystem>.Get().mlpInputs.SetMultiplayerMode(false);
        NonPersistentSingleton<BaseSystem>.Get().gameSession.SetMinigameNumPlayers(1);
        SetCurrent(parent);
    }

    public override void Focus()
    {
        base.Focus();
    }
    
    public void SetDescription(string description)
    {
        descriptionGame.SetTerm(description);
    }

    /// <summary>
    /// After the controller applet closes, pads are checked against the current mode: 2 for
    /// multiplayer, 1 otherwise. A shortfall sends the screen back, which also resets to single
    /// player.
    /// </summary>
    void OnAppletClosed()
    {
        Debug.Log("OnAppletClosed from MLPInputs on PlayerSelection");
        if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode())
        {
            if(!NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(2))
            {
                Back();
            }
        }
        else
        {
            if (!NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(1))
            {
                Back();
            }
        }
	}
    private void OnDestroy()
    {
    }
}
