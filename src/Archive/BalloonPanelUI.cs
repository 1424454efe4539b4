/*
 * Drives a world-space panel that opens when a character enters the linked trigger and closes when
 * one leaves. Finish plays a last animation, and the next OnHideFinished then switches off the
 * whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalloonPanelUI : MonoBehaviour
{
    [SerializeField]
    private Animator panelAnimator;
    [SerializeField]
    private Canvas panel;
    [SerializeField]
    private CharacterTrigger characterTrigger;

    /// <summary>
    /// Set only by Finish. While true, OnHideFinished also deactivates this GameObject.
    /// </summary>
    private bool disableOnHide;

    void OnEnable()
    {
        characterTrigger.onCharacterEnter += OnCharacterEnter;
        characterTrigger.onCharacterExit += OnCharacterExit;

        // The panel opens on enable even if no character is inside the trigger yet.
        Show();
    }

    void OnDisable()
    {
        // Unity's overloaded null check also treats a trigger destroyed during teardown as null.
        if (characterTrigger != null)
        {
            characterTrigger.onCharacterEnter -= OnCharacterEnter;
            characterTrigger.onCharacterExit -= OnCharacterExit;
        }

        OnHideFinished();
    }
    public void Hide()
    {
        // Only starts the closing animation. The canvas and animator stay active until
        // OnHideFinished runs.
        panelAnimator.SetTrigger("out");
    }

    public void Show()
    {
        panel.gameObject.SetActive(true);
        panelAnimator.enabled = true;

        panelAnimator.SetBool("in", true);
    }
    public void Finish()
    {
        disableOnHide = true;
        panelAnimator.SetBool("in", false);
        panelAnimator.SetTrigger("finish");

        // After this, a character entering during the finish animation cannot call Show again.
        characterTrigger.onCharacterEnter -= OnCharacterEnter;
        characterTrigger.onCharacterExit -= OnCharacterExit;
    }

    public void OnHideFinished()
    {
        panel.gameObject.SetActive(false);
        panelAnimator.enabled = false;

        if (disableOnHide)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnCharacterEnter(GameObject arg1, GameObject arg2)
    {
        Show();
    }

    private void OnCharacterExit(GameObject arg1, GameObject arg2)
    {
        Hide();
    }

}
