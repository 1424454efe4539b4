/*
 * Ready screen where each player presses SELECT to mark ready before moving to player selection.
 * SetAsCurrent shows the one-player or two-player widgets by multiplayer mode and resets
 * readiness. OnAnimationIn enables input polling and opens the controller applet if too few pads
 * are connected, and OnAnimationOut disables polling again. Update reads the inputs of each
 * session player and sets the ready flags. It refreshes the button labels and calls Continue once
 * everyone is ready. Continue moves on only when the needed number of pads is connected and
 * otherwise opens the applet again.
 */
using UnityEngine;
using I2.Loc;
using Fenmetro;

public class PlayersReady : MenuScreen
{
    public PlayerSelection playerSelection;
    public OneTwoPlayersMenu oneTwoPlayers;
    public GameObject multiplayerText;
    public Animator player1Rdy;
    public Animator player21Rdy;
    public Animator player22Rdy;
    public Localize localizeAcceptButton1;
    public Localize localizeAcceptButton21;
    public Localize localizeAcceptButton22;
    [TermsPopup("")]
    public string readyText;
    [TermsPopup("")]
    public string continueText;
    private bool p1Rdy;
    private bool p2Rdy;
    /// <summary>
    /// Set only between OnAnimationIn and OnAnimationOut, so input is ignored while the screen
    /// animates.
    /// </summary>
    private bool canUpdate;
    public override void SetAsCurrent()
    {
        base.SetAsCurrent();

        multiplayerText.SetActive(NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode());
        player1Rdy.gameObject.SetActive(!NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode());
        player21Rdy.gameObject.SetActive(NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode());
        player22Rdy.gameObject.SetActive(NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode());
        localizeAcceptButton1.gameObject.SetActive(!NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode());
        localizeAcceptButton21.gameObject.SetActive(NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode());
        localizeAcceptButton22.gameObject.SetActive(NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode());

        // Flags are cleared here, but the animators' "Selected" bools are not reset by this
        // method.
        p1Rdy = false;
        p2Rdy = false;

        localizeAcceptButton1.Term = readyText;
        localizeAcceptButton21.Term = readyText;
        localizeAcceptButton22.Term = readyText;
    }

    public override void OnAnimationIn()
    {
        base.OnAnimationIn();
        canUpdate = true;
        // Needs two pads in multiplayer and one otherwise.
        if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode())
        {
            if (!NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(2))
                NonPersistentSingleton<BaseSystem>.Get().mlpInputs.callControllerApplet();
        }
        else
        {
            if (!NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(1))
                NonPersistentSingleton<BaseSystem>.Get().mlpInputs.callControllerApplet();
        }
    }
    public override void OnAnimationOut()
    {
        base.OnAnimationOut();

        canUpdate = false;
    }

    /// <summary>
    /// Reached from Update once readiness is complete; if a pad has dropped since then, the applet
    /// opens and the screen stays.
    /// </summary>
    public void Continue()
    {
        if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode())
        {
            if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(2))
                this.GoToPlayerSelection();
            else
                NonPersistentSingleton<BaseSystem>.Get().mlpInputs.callControllerApplet();
        }
        else
        {
            if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.ArePadsConnected(1))
                this.GoToPlayerSelection();
            else
                NonPersistentSingleton<BaseSystem>.Get().mlpInputs.callControllerApplet();
        }
    }

    public override void Back()
    {
        //nothing
    }

    void GoToPlayerSelection()
    {
        playerSelection.SetAsCurrent();
    }

    void Update()
    {
        void CheckContinue()
        {
            // Multiplayer needs both flags; single player needs only p1Rdy.
            if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode())
            {
                if (p1Rdy && p2Rdy)
                {
                    Continue();
                }
            }
            else
            {
                if (p1Rdy)
                    Continue();
            }
        }

        void CheckRdy()
        {
            bool rdyResult = false;
            if (NonPersistentSingleton<BaseSystem>.Get().mlpInputs.GetMultiplayerMode())
            {
                rdyResult = p1Rdy && p2Rdy;
            }
            else
            {
                rdyResult = p1Rdy;
            }

            // Example in multiplayer: after player 1 alone presses SELECT, rdyResult is false and
            // every label reads readyText; once player 2 also does, all three switch to
            // continueText.
            localizeAcceptButton1.Term = rdyResult && p1Rdy ? continueText : readyText;
            localizeAcceptButton21.Term = rdyResult && p1Rdy ? continueText : readyText;
            localizeAcceptButton22.Term = rdyResult && p2Rdy ? continueText : readyText;
        }

        if (!canUpdate)
            return;

        BaseSystem bs = NonPersistentSingleton<BaseSystem>.Get();

        for (int i = 0; i < bs.gameSession.GetNumPlayers(); i++)
        {
            PlayerInput inputs = bs.inputs[i];

            if (inputs.GetButtonDown(MLPAction.SELECT))
            {
                // Player 0 drives both the solo animator and the first multiplayer one, as only
                // one of them is visible.
                if (i == 0)
                {
                    player1Rdy.SetBool("Selected", true);
                    player21Rdy.SetBool("Selected", true);
                    p1Rdy = true;
                }
                else
                {
                    player22Rdy.SetBool("Selected", true);
                    p2Rdy = true;
                }

                CheckRdy();
                CheckContinue();
            }
            else if (inputs.GetButtonDown(MLPAction.BACK))
            {
                if (i == 0)
                {

                    player1Rdy.SetBool("Selected", false);
                    player21Rdy.SetBool("Selected", false);
                    p1Rdy = false;
                }
                else
                {

                    player22Rdy.SetBool("Selected", false);
                    p2Rdy = false;
                }
                // Back does nothing here, so BACK only clears that player's ready state.
                this.Back();
            }
        }

    }
}
