/*
 * Runs the fashion show setup: EnterPhase starts camera and pony initialisation, then CoMovePhase
 * waits for addressables and either moves straight to the next phase when the previous scene was
 * MenuScene or opens the magic mirror, adding the tutorial sequences when the score data object
 * has no entries. Handlers attached in CoMovePhase and OnMirrorEnabled are detached in ExitPhase.
 * A finished countdown, or a skip that raises the countdown's onStepDone, runs CloseMirror, and
 * the mirror's OnMirrorDisabled event leads through FinishPhase to the next phase.
 */
using I2.Loc;
using Fenmetro;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FashionShowInitializationPhase : InitializationPhase
{
    [Header("FashionShow")]
    public DataObject scoreDataObject;
    public MagicMirror magicMirror;
    public GameNode countdownNode;

    public SkipButton skipButton;

    [Header("FashionTutorial")]
    public GameNode tutorialSequence;
    public GameNode introSequence;
    public GameNode firstItemSequence;
    public GameNode changeCategorySequence;

    /// <summary>
    /// Seconds of countdown time gathered before the skip button switches to fast mode; compared
    /// with skipButtonTimeToSpeedUp in Update.
    /// </summary>
    private float speedUpSkip;
    public float skipButtonTimeToSpeedUp = 30f;

    public override void EnterPhase()
    {
        minigame.InitializeCameras();

        StartCoroutine(minigame.InitializePonies(minigameBase.playableScene.inputs,
            delegate
            {
                minigameBase.Instantiate(minigame.GetMinigamePlayersType(), minigame.Characters);
            }));

        StartCoroutine(CoMovePhase());
    }

    IEnumerator CoMovePhase()
    {
        yield return new WaitUntil(() => minigame.AdressablesLoaded());

        // Coming from MenuScene skips the mirror entirely, so no handlers are subscribed on that
        // path.
        if(NonPersistentSingleton<BaseSystem>.Get().gameSession.previousScene.Equals("MenuScene"))
        {
            minigame.MoveToNextPhase();
            yield break;
        }

        countdownNode.onStepDone += CloseMirror;
        skipButton.onAnimtionFinished += this.OnSkip;
        magicMirror.OnMirrorDisabled += FinishPhase;

        magicMirror.OnMirrorActivated += OnMirrorEnabled;
        magicMirror.OnMirrorEntered += OnMirrorFinishedEntering;

        // Entries already in the score data skip the tutorial; otherwise the tutorial handlers are
        // subscribed and tutorialSequence is activated before the mirror opens, so handlers that
        // test tutorialSequence.isActiveAndEnabled see the tutorial.
        if(scoreDataObject.GetObject().Count > 0)
        {
            magicMirror.ActivateMirror();
            magicMirror.animator.Play("GUIScreenIn");
            magicMirror.OnMirrorEntered?.Invoke();
        }
        else
        {
            firstItemSequence.onStepDone += OnSelectedFirstItem;
            introSequence.onStepDone += OnIntroFinished;
            magicMirror.categoriesSelector.onCategoryChanged += OnChangeCategory;
            tutorialSequence.gameObject.SetActive(true);
            magicMirror.ActivateMirror();
            magicMirror.animator.Play("GUIScreenIn");
            magicMirror.OnMirrorEntered?.Invoke();
        }
    }

    public override void ExitPhase()
    {
        base.ExitPhase();
        
        // Removing a handler that was never added has no effect on a C# delegate, so this works
        // whether or not the tutorial path ran.
        countdownNode.onStepDone -= CloseMirror;
        skipButton.onAnimtionFinished -= this.OnSkip;
        magicMirror.OnMirrorDisabled -= FinishPhase;

        magicMirror.OnMirrorActivated -= OnMirrorEnabled;
        magicMirror.OnMirrorEntered -= OnMirrorFinishedEntering;

        firstItemSequence.onStepDone -= OnSelectedFirstItem;
        introSequence.onStepDone -= OnIntroFinished;
        magicMirror.categoriesSelector.onCategoryChanged -= OnChangeCategory;

        this.countdownNode.GetResource<PauseScreen>("").onPauseToggled -= PauseToggled;
    }

    void FinishPhase()
    {
        minigame.MoveToNextPhase();
    }

    void OnMirrorEnabled()
    {
        this.countdownNode.GetResource<PauseScreen>("").onPauseToggled += PauseToggled;

        if (!tutorialSequence.isActiveAndEnabled)
            return;
            
        // During the tutorial category 2 is preselected and its item list disabled;
        // OnIntroFinished later enables whichever category is selected.
        magicMirror.categoriesSelector.defaultCategory = 2;
        magicMirror.categoriesSelector.itemCategories[2].enabled = false;
    }

    void OnMirrorFinishedEntering()
    {
        // Without the tutorial the countdown starts as soon as the mirror has entered; with it,
        // mirror input stays off until the tutorial steps enable it.
        if(!tutorialSequence.isActiveAndEnabled)
        {
            magicMirror.SetInputAllowed(true);
            magicMirror.inputAllowed = false;
            countdownNode.gameObject.SetActive(true);
            return;
        }

        magicMirror.SetInputAllowed(false);
    }

    void OnIntroFinished(GameNode node)
    {
        magicMirror.categoriesSelector.selectedCategory.enabled = true;
        magicMirror.categoriesSelector.selectedCategory.inputAllowed = true;
    }

    void OnSelectedFirstItem(GameNode node)
    {
        magicMirror.categoriesSelector.inputAllowed = true;
    }

    void OnChangeCategory(SelectableItems selectableItems)
    {
        if (!changeCategorySequence.gameObject.activeInHierarchy)
            return;

        // Calling the sequence's onStepDone directly advances the change-category tutorial step
        // once the player switches category while it is shown.
        changeCategorySequence.onStepDone(changeCategorySequence);
        magicMirror.SetInputAllowed(true);
        magicMirror.inputAllowed = false;
    }

    void CloseMirror(GameNode gameNode)
    {
        // Reached when the countdown finishes or OnSkip raises its step, then closes the mirror as
        // if its close button were clicked.
        countdownNode.gameObject.SetActive(false);
        magicMirror.inputAllowed = true;
        magicMirror.OnCloseButtonClicked();
    }

    public override void UpdatePhase()
    {
    }

    void PauseToggled(bool paused)
    {
        magicMirror.SetInputAllowed(!paused);
        magicMirror.inputAllowed = false;
    }

    public void OnSkip()
    {
        // Raising the countdown's step-done event runs CloseMirror the same way a finished
        // countdown does.
        this.countdownNode.onStepDone(this.countdownNode);
    }

    void Update()
    {
        // Skip handling only runs while the countdown is visible and the selected category takes
        // input; holding BACK on the first input enables the skip button and releasing it disables
        // it.
        if(this.countdownNode.isActiveAndEnabled && magicMirror.categoriesSelector.selectedCategory.inputAllowed)
        {
            var playerInput = NonPersistentSingleton<BaseSystem>.Get().inputs[0];

            if(playerInput.GetButtonDown(MLPAction.BACK))
            {
                skipButton.enabled = true;
            }
            else if(playerInput.GetButtonUp(MLPAction.BACK))
            {
                skipButton.enabled = false;
            }

            if(!skipButton.GetFastMode())
            {
                speedUpSkip += Time.deltaTime;

                if(speedUpSkip >= skipButtonTimeToSpeedUp)
                {
                    skipButton.SetFastMode(true);
                }
            }
        }
    }
}
