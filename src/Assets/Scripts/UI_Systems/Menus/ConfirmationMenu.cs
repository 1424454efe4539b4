/*
 * Runs a confirmation dialog on top of the menu base class. The select and back inputs fire the
 * two inspector events, and pause goes to the base pause handler. Each input acts only on press,
 * not on release. The dialog plays a sound when it animates in, and shows an optional info panel
 * again as it animates out.
 */
using Fenmetro;
using UnityEngine;
using UnityEngine.Events;

public class ConfirmationMenu : MenuScreen
{
    public UnityEvent onConfirmedClicked;
    public UnityEvent onBackClicked;
    public AudioSource audioSource;
    public GameObject infopanel;

    protected override void OnSelect(bool down)
    {
        if (down)
        {
            onConfirmedClicked.Invoke();
        }
    }

    protected override void OnPause(bool down)
    {
        if (down)
        {
            OnPauseClicked();
        }
    }
    protected override void OnBack(bool down)
    {
        if (down)
        {
            onBackClicked.Invoke();
        }
    }

    public override void OnAnimationIn()
    {
        base.OnAnimationIn();
        audioSource.Play();
    }

    public override void OnAnimationOut()
    {
        // The info panel is optional and is skipped when unassigned; it is shown before the base
        // out-animation handling runs.
        if (infopanel != null)
        {
            infopanel.SetActive(true);
        }
        base.OnAnimationOut();
    }
}
