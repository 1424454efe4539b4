/*
 * Focusable menu that owns the current Selectable. SetSelection moves the highlight, confirm
 * presses run the current entry, and back and pause presses fire UnityEvents, with an optional
 * sound for back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;

public class Selectables : Focusable {
    public Selectable current;
    public float delay = 0.5f;

    public UnityEvent onBackClicked;
    public AudioClip backClip;

    public UnityEvent onPauseClicked;

    private AudioSource menuAudio;

    public void SetSelection( Selectable selection, bool preventSound=false, bool preventUnselect = false ) {
        // A null target, such as a missing neighbour link, leaves the selection unchanged.
        if (null != selection) {

            // With preventUnselect the old entry is selected again instead of unselected, so
            // re-selecting the same entry keeps it highlighted.
            if( null != current && !preventUnselect) {
                current.Unselect();
            } else if (null != current) {
                current.Select(false);
            }

            current = selection;
            current.Select( preventSound );
        }
    }

    protected override void OnSelect(bool down) {
        if (down) {
            current.Execute();
        }
    }

    protected override void OnBack(bool down) {
        if (down) {
            onBackClicked.Invoke();
            if (backClip != null) {
                GetAudioSource().PlayOneShot(backClip);
            }
        }
    }

    protected override void OnPause(bool down) {
        if (down) {
            onPauseClicked.Invoke();
        }
    }

    AudioSource GetAudioSource() {
        if(menuAudio == null) {
            menuAudio = gameObject.GetComponent<AudioSource>();
        }
        return menuAudio;
    }
}
