/*
 * Menu entry component. Selectable stores links to neighbouring entries for directional navigation
 * and applies its highlighted or plain look in Select and Unselect. It also forwards confirm and
 * value up or down input to UnityEvents. LanguageSprite pairs a language code with a sprite, and
 * SelectableNextConfig groups four neighbour links.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using I2.Loc;

[Serializable]
public class LanguageSprite {
    public string languageCode;
    public Sprite sprite;
}

[Serializable]
public class SelectableNextConfig {
    public Selectable nextUp;
    public Selectable nextDown;
    public Selectable nextLeft;
    public Selectable nextRight;
}

public class Selectable : MonoBehaviour {
    public Selectable nextUp;
    public Selectable nextDown;
    public Selectable nextLeft;
    public Selectable nextRight;

    public Animator selectAnimator;
    
    public Text text;
    public ParticleSystem particles;
    public AudioSource audioSource;
    public Image image;
    public Color selectedColor;

    public Color notSelectedColor;


    public UnityEvent onExecuted;
    public List<AudioClip> executedClips;

    public UnityEvent onValueUp;
    public UnityEvent onValueDown;



    /// <summary>
    /// Set only by Select and Unselect; SlotsMenu polls it through IsSelected.
    /// </summary>
    private bool selected;
    public void Select(bool preventSound = false) {
        // The double negation converts the UnityEngine.Object to bool, which is false for null or
        // destroyed objects.
        if(!!particles) {
            var partShape = particles.shape;
            var lenghtText = text.text.Length;
            // The emitter width follows the label length: 10 characters give 2 * 10 / 5 = 4.
            partShape.scale = new Vector3(2.0f * lenghtText / 5, 1, 1);
        }

        if (!!selectAnimator) {
            selectAnimator.SetBool("select", true);
        }
        if(!!particles && !particles.isPlaying) {
            particles.Play();
        }
        if(!preventSound && null != audioSource) {
            audioSource.Play();
        }
        if (!!image) {
            image.color = selectedColor;
        }
        selected = true;
    }

    

    public void Unselect() {
        if (!!selectAnimator && Fenmetro.ExtAnimator.ContainsParameter(selectAnimator, "select")) {//Comprobamos si tiene el parametro, si no salta excepcion
            selectAnimator.SetBool("select", false);
        }
        if (!!particles) {
            if (particles.isPlaying) {
                particles.Stop();
            }
            // Clear removes particles already emitted, so none linger after Stop.
            particles.Clear();
        }
        if(null != audioSource) {
            audioSource.Stop();
        }
        if (!!image) {
            image.color = notSelectedColor;
        }
        selected = false;
    }
    public void Execute() {
        Debug.Log("------------------------------BEFORE FIRST IF");
        if (onExecuted != null) {
            Debug.Log("------------------------------INSIDE FIRST IF");
            onExecuted?.Invoke();
            Debug.Log("------------------------------BEFORE SECOND IF");
            if (executedClips != null && executedClips.Count > 0) {
                Debug.Log("------------------------------INSIDE SECOND IF");
                // One clip is picked at random; integer Random.Range excludes the maximum, so any
                // index from 0 to Count-1 can come up.
                audioSource.PlayOneShot(executedClips[UnityEngine.Random.Range(0, executedClips.Count)]);
            }
        }
    }
    public void OnValueUp() {
        onValueUp.Invoke();
    }

    public void OnValueDown() {
        onValueDown.Invoke();
    }

    public void SetAction(UnityAction action ) {
        // Repeated calls add duplicate listeners, and every one of them runs on Execute.
        onExecuted.AddListener(action);
    }

    public bool IsSelected() {
        return selected;
    }
}
