/*
 * Fires a UnityEvent and an optional sound while the focused input holds an action. It repeats at
 * most once per delay seconds of unscaled time, which time scale does not affect.
 */
using UnityEngine;
using UnityEngine.Events;

public class FocusableAction : MonoBehaviour {
    public Focusable focusable;
    public AudioClip actionClip;
    public MLPAction action;
    public UnityEvent onAction;
    public float delay = 0.5f;

    private float last;

    private AudioSource menuAudio;

    // Update is called once per frame
    void Update() {
        if (null != focusable.input) {
            if (focusable.input.GetButton(action)) {
                if (Time.unscaledTime - last >= delay) {
                    last = Time.unscaledTime;
                    onAction.Invoke();
                    if (actionClip != null) {
                        GetAudioSource().PlayOneShot(actionClip);
                    }
                }
            } else if (focusable.input.GetButtonUp(action)) {
                // Releasing the button backdates the last fire by one delay, so the next press
                // fires at once instead of waiting out the rest.
                last = Time.unscaledTime - delay;
            }
        }
    }

    AudioSource GetAudioSource() {
        if (menuAudio == null) {
            menuAudio = gameObject.GetComponent<AudioSource>();
        }
        return menuAudio;
    }

}
