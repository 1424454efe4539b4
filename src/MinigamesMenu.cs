/*
 * Coordinates the minigame flow from the list to character selection. It stores the chosen player
 * count, writes it to the input system and game session, and moves on to PlayerSelection only when
 * enough pads are connected; otherwise it opens the controller applet. A flag records that this
 * menu opened the applet, so OnAppletClosed retries the check once and falls back to one player if
 * two pads are still missing. Scene loading uses the sceneName of the element at the list's
 * current index, and the per-character methods record player 1's choice in the session.
 */
using UnityEngine;
using Cinemachine;
using I2.Loc;
using Fenmetro;

public class MinigamesMenu : MenuScreen
{
    public MinigamesList minigamesList;
	public PlayersReady playersReady;
    public PlayerSelection playerSelection;
    public OneTwoPlayersMenu oneTwoPlayers;

    void Start()
    {
    }

    public override void Focus()
    {
        minigamesList.Focus();
    }

    public void OnPlayerSelected()
    {
        var item = minigamesList.pivote.elements[minigamesList.index];
        // An element with an empty scene name does nothing: no blur and no load.
        if (!string.IsNullOrEmpty(item.sceneName))
        {
            Focusable.Blur();

            NonPersistentSingleton<BaseSystem>.Get().sceneLoadFader.LoadScene(item.sceneName);
        }
    }

    /// <summary>
    /// Starts at 1, so GoToPlayersReady assumes single player if SetNPlayers was never called.
    /// </summary>
    int nPlayersSet = 1;

    public void SetNPlayers(int nPlayers)
    {
        nPlayersSet = nPlayers;
    }

    /// <summary>
    /// Mode and session count are written before the pad check, so they hold even when the applet
    /// opens instead of advancing. The branch then asks for 2 connected pads in multiplayer mode, 1
    /// otherwise.
    /// </summary>
    public void GoToPlayersReady()
    {
        NonPersistentSingleton<BaseSystem>.Get().mlpInputs.SetMultiplayerMode(nPlayersSet == 2);
        NonPersistentSingleton<BaseSystem>.Get().gameSession.SetMinigameNumPlayers(nPlayersSet);

        if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode())
        {
            if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(2))
            {
                minigamesList.oneTwoPlayers.GetComponent<Animator>().SetBool("in", false);
                Focusable.Blur();
                playerSelection.SetAsCurrent();
            }
            else
            {
				appletOpened = true;
                NonPersistentSingleton<BaseSystem>.Get().mlpInputs.callControllerApplet();
            }
        }
        else
        {
            if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(1))
            {
                minigamesList.oneTwoPlayers.GetComponent<Animator>().SetBool("in", false);
                Focusable.Blur();
                playerSelection.SetAsCurrent();
            }
            else
            {
				appletOpened = true;
                NonPersistentSingleton<BaseSystem>.Get().mlpInputs.callControllerApplet();
            }
        }
    }
    /// <summary>
    /// Set only when this menu opened the applet, so a close it did not trigger does not advance
    /// it; cleared after every close.
    /// </summary>
    bool appletOpened;
    void OnAppletClosed()
    {
        Debug.Log("OnAppletClosed from MLPInputs on MinigamesMenu");
        if (appletOpened)
        {
            ContinueToPlayerSelection();
        }
		appletOpened = false;
	}

    /// <summary>
    /// Repeats the GoToPlayersReady check once the applet closes. If two players were wanted but
    /// two pads still aren't connected, it falls back to single player in both the input system and
    /// the session and stays on the list. In single-player mode a missing pad leaves everything
    /// unchanged.
    /// </summary>
    void ContinueToPlayerSelection()
    {
		NonPersistentSingleton<BaseSystem>.Get().mlpInputs.SetMultiplayerMode(nPlayersSet == 2);
		NonPersistentSingleton<BaseSystem>.Get().gameSession.SetMinigameNumPlayers(nPlayersSet);

		if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode())
        {
            if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(2))
            {
                minigamesList.oneTwoPlayers.GetComponent<Animator>().SetBool("in", false);
                Focusable.Blur();
                playerSelection.SetAsCurrent();
            }
            else
            {
                nPlayersSet = 1;
				NonPersistentSingleton<BaseSystem>.Get().mlpInputs.SetMultiplayerMode(false);
				NonPersistentSingleton<BaseSystem>.Get().gameSession.SetMinigameNumPlayers(1);
			}
        }
        else
        {
            if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(1))
            {
                minigamesList.oneTwoPlayers.GetComponent<Animator>().SetBool("in", false);
                Focusable.Blur();
                playerSelection.SetAsCurrent();
            }
        }
    }

    void GoToPlayerSelectionAction()
    {
        playerSelection.SetAsCurrent();
    }

    /// <summary>
    /// Each wrapper fixes one character and always writes player slot 1.
    /// </summary>
    void SunnySelected1()
    {
        SetPlayerSelected1(MinigamePJ.Sunny);
    }
    void HitchSelected1()
    {
        SetPlayerSelected1(MinigamePJ.Hitch);
    }
    void IzzySelected1()
    {
        SetPlayerSelected1(MinigamePJ.Izzy);
    }
    void PippSelected1()
    {
        SetPlayerSelected1(MinigamePJ.Pipp);
    }
    void ZippSelected1()
    {
        SetPlayerSelected1(MinigamePJ.Zipp);
    }
    void SproutSelected1()
    {
        SetPlayerSelected1(MinigamePJ.Sprout);
    }

    public void SetPlayerSelected1(MinigamePJ pj)
    {
        NonPersistentSingleton<BaseSystem>.Get().gameSession.SetMinigamePlayer(1, pj);
    }
    public void SetMinigameSelectedInfo()
    {
        // Copies the sprite and title of the element at the current index into the one/two players
        // panel.
        var item = minigamesList.pivote.elements[minigamesList.index];
        oneTwoPlayers.SetMinigameInfo(item.image.sprite, item.title.text);
    }

    public override void Back()
    {
        base.Back();
    }
    private void OnDestroy()
    {
    }
}
