/*
 * Runs a full-screen transition with callback queues. GoIn shows the panel, picks the images for a
 * speaker, and queues a callback until the screen is in. GoOut starts the out-animation and queues
 * a callback until the screen is out. OnScreenShotIn and OnScreenShotOut drain those queues, and
 * isIn tracks whether the in state has been reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetShotScreen : MonoBehaviour
{
    public GameObject activationPanel;

    public AnimationEventCallbacks animationEventCallbacks;

    public SetShotImagesGroup maskGroup;

    public SetShotImagesGroup patternGroup;

    public SetShotImagesGroup logoGroup;

    bool isIn = false;

    List<System.Action> fadeInActions = new List<System.Action>();

    List<System.Action> fadeOutActions = new List<System.Action>();

    PauseScreen pauseScreen;

    void Start()
    {
        pauseScreen = FindObjectOfType<PauseScreen>();
    }

    private void OnEnable()
    {
    }

    void OnDisable()
    {
        // Clearing isIn here means the next GoIn after re-enabling plays the in-animation again
        // instead of firing its callbacks at once.
        isIn = false;
    }

    public void OnScreenShotIn()
    {
        isIn = true;
        // The queue is copied and cleared before it runs. A callback that calls GoIn can then add
        // to the queue safely, and its new entry waits for the next in event.
        List<System.Action> temp = new List<System.Action>(fadeInActions);
        fadeInActions.Clear();
        foreach (System.Action fade in temp)
        {
            fade();
        }
    }

    public void OnScreenShotOut()
    {
        // Before the out-actions run, focus goes back to the pause screen, if one was found in
        // Start.
        if (pauseScreen)
        {
            pauseScreen.Focus();
        }
        isIn = false;
        List<System.Action> temp = new List<System.Action>(fadeOutActions);
        fadeOutActions.Clear();
        foreach (System.Action fade in temp)
        {
            fade();
        }
        activationPanel.SetActive(false);
    }

    public void GoIn(System.Action action = null, SpeakerTitle speakerTitle = SpeakerTitle.NONE)
    {
        Focusable.Blur();
        activationPanel.SetActive(true);
        // Out-callbacks still pending from an earlier GoOut run here, so they are not lost when
        // the screen turns around and comes back in.
        foreach (System.Action fade in fadeOutActions)
        {
            fade();
        }
        fadeOutActions.Clear();
        if (action != null)
        {
            // The same delegate is queued only once, so repeated GoIn calls with the same callback
            // fire it a single time.
            if (-1 == fadeInActions.IndexOf(action))
            {
                fadeInActions.Add(action);
            }
        }
        maskGroup.Show(speakerTitle);
        patternGroup.Show(speakerTitle);
        logoGroup.Show(speakerTitle);
        // If the screen is already in, no animation plays and the callbacks run at once.
        if (isIn)
        {
            OnScreenShotIn();
        }
        else
        {
            animationEventCallbacks.animator.SetBool("in", true);
        }

    }

    public void GoOut(System.Action action = null)
    {
        // Pending out-callbacks from an earlier GoOut run before the new one is queued, so at most
        // the latest callback waits for the out event.
        List<System.Action> temp = new List<System.Action>(fadeOutActions);
        fadeOutActions.Clear();
        foreach (System.Action fade in temp)
        {
            fade();
        }
        if (action != null)
        {
            if (-1 == fadeOutActions.IndexOf(action))
            {
                fadeOutActions.Add(action);
            }
        }
        animationEventCallbacks.animator.SetBool("in", false);
        isIn = false;
    }


}
