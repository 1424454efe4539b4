/*
 * Turns player button and stick input into hit or miss judgements on the signal that SignalCombo
 * currently exposes. It also re-raises SignalCombo's timeout, large-done and combo-finished events
 * with itself attached, so listeners know which FashionShowCombo they came from. Start wires the
 * input and SignalCombo handlers, and OnDestroy removes them. Single presses go through
 * CheckAction, while held presses on large signals are polled in Update. Judging happens only
 * while playerCombo.fashionShowMinigame.playing is true, and OnGameplayFinished hides every
 * launched signal and stops the listed effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class FashionShowCombo : MonoBehaviour
{
    /// <summary>
    /// Each event starts as an empty lambda, so it can be invoked without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public System.Action<FashionShowCombo, SignalCombo, Signal> onSignalTimedOut = (a, b, c) => { };
    public System.Action<FashionShowCombo, SignalCombo, Signal> onLargeDone = (a, b, c) => { };
    public System.Action<FashionShowCombo, SignalCombo, Signal> onSignalFailed = (a, b, c) => { };
    public System.Action<FashionShowCombo, SignalCombo, Signal> onSignalHit = (a, b, c) => { };
    public System.Action<FashionShowCombo, SignalCombo, Signal> onLargeSignalHit = (a, b, c) => { };
    public System.Action<FashionShowCombo, SignalCombo, Signal> onComboFinished = (a, b, c) => { };
    public PlayerCombo playerCombo;
    public PlayerInput input;
    public SignalCombo signalCombo;
    public Transform smsPivote;
    public Animator sms;
    public ParticleSystem[] good;
    public ParticleSystem[] super;
    public ParticleSystem repeat;
    public Animator fxOk;
    public ParticleSystem emojisLarge;
    public ParticleSystem emojisPerfect;
    public ParticleSystem emojisMedium;
    public AudioSource kids;

    /// <summary>
    /// axisPressed records that the stick is already past the threshold, so a held stick fires one
    /// direction per push; lastLargeHit is the Time.time of the last onLargeSignalHit and is used
    /// to rate-limit it.
    /// </summary>
    bool axisPressed;
    Vector3 axis;
    float lastLargeHit;

    void Start()
    {
        input.RegisterButtonEvent(MLPAction.INTERACT, OnInteract);
        input.RegisterButtonEvent(MLPAction.JUMP, OnJump);
        input.RegisterButtonEvent(MLPAction.EQUIPMENT, OnEquip);
        input.RegisterAxisEvent(OnAxis);
        signalCombo.onSignalTimedOut += OnSignalTimedout;
        signalCombo.onLargeDone += OnLargeDone;
        signalCombo.onComboFinished += OnComboFinished;
    }

    void OnDestroy()
    {
        // The null checks cover input or signalCombo being destroyed first during teardown, since
        // Unity's overloaded comparison treats a destroyed object as null.
        if (null != input)
        {
            input.UnregisterButtonEvent(MLPAction.INTERACT, OnInteract);
            input.UnregisterButtonEvent(MLPAction.JUMP, OnJump);
            input.UnregisterButtonEvent(MLPAction.EQUIPMENT, OnEquip);
            input.UnregisterAxisEvent(OnAxis);
        }

        if (null != signalCombo)
        {
            signalCombo.onSignalTimedOut -= OnSignalTimedout;
            signalCombo.onLargeDone -= OnLargeDone;
            signalCombo.onComboFinished -= OnComboFinished;
        }
    }

    void OnInteract(bool down)
    {
        if (down)
            CheckAction(MLPAction.INTERACT);
    }

    /// <summary>
    /// Jump here, like equipment in OnEquip below, is judged as INTERACT, so any of the three
    /// buttons answers an INTERACT signal.
    /// </summary>
    void OnJump(bool down)
    {
        if (down)
            CheckAction(MLPAction.INTERACT);
    }

    void OnEquip(bool down)
    {
        if (down)
            CheckAction(MLPAction.INTERACT);
    }

    void OnAxis(Vector3 axis)
    {
        this.axis = axis;

        // A stick counts only when pushed past 0.75, and only on the frame it crosses that line;
        // the larger of z and x picks the direction, and a tie goes to z. Example: (0.6, 0, -0.7)
        // has a magnitude of about 0.92, |z| wins and z is negative, so DOWN is checked once, and
        // not again until the stick drops back under 0.75.
        if (0.75f < this.axis.magnitude)
        {
            if (!axisPressed)
            {
                if (Mathf.Abs(axis.z) >= Mathf.Abs(axis.x))
                {
                    if (0 < axis.z)
                        CheckAction(MLPAction.UP);
                    else
                        CheckAction(MLPAction.DOWN);
                }
                else
                {
                    if (0 < axis.x)
                        CheckAction(MLPAction.RIGHT);
                    else
                        CheckAction(MLPAction.LEFT);
                }
            }

            axisPressed = true;
        }
        else
        {
            axisPressed = false;
        }
    }

    /// <summary>
    /// A press is judged only once the current signal has passed the hit area start, meaning its
    /// distance to finalPosition is no more than the hit area start's distance to finalPosition.
    /// For example, 2 against 3 is judged, while 4 against 3 is ignored.
    /// </summary>
    void CheckAction(MLPAction action)
    {
        if (playerCombo.fashionShowMinigame.playing)
        {
            Signal signal = signalCombo.GetCurrent();

            if (null != signal && signal.gameObject.activeSelf)
            {
                float distToFinal = Vector3.Distance(signal.finalPosition, signal.transform.position);
                float distToHit = Vector3.Distance(signal.finalPosition, signal.signalLauncher.hitAreaStart.position);

                if (distToFinal <= distToHit)
                {
                    // Presses do not judge large signals (action ANY); a press only starts the
                    // kids audio if it is not already playing, and large hits are scored in
                    // Update.
                    if (MLPAction.ANY != signal.action)
                    {
                        if (action == signal.action)
                        {
                            onSignalHit(this, signalCombo, signal);
                        }
                        else
                        {
                            StopEmojis();
                            onSignalFailed(this, signalCombo, signal);
                        }

                    }
                    else
                    {
                        if (!kids.isPlaying)
                            kids.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays one emoji effect chosen by the string; any other string plays nothing.
    /// </summary>
    public void ThrowEmojis(string type)
    {
        switch (type)
        {
            case "good":
                emojisLarge.Play();
                break;
            case "normal":
                emojisMedium.Play();
                break;
            case "medium":
                emojisPerfect.Play();
                break;
        }
    }

    public void StopEmojis()
    {
        emojisLarge.Stop();
        emojisMedium.Stop();
        emojisPerfect.Stop();
    }

    void Update()
    {
        if (playerCombo.fashionShowMinigame.playing)
        {
            Signal signal = signalCombo.GetCurrent();

            // A large signal counts as held while it is within 0.5 units of the launcher center
            // and the ANY button is down.
            if (null != signal && Vector3.Distance(signal.transform.position, signalCombo.signalLauncher.center.position) < .5f && MLPAction.ANY == signal.action && input.GetButton(MLPAction.ANY))
            {
                // Rate-limits onLargeSignalHit to once per quarter beat; with a beat of 0.5 it
                // fires at most every 0.125 seconds while the button is held.
                if ((Time.time - lastLargeHit) >= (signalCombo.configuration.beat / 4))
                {
                    lastLargeHit = Time.time;
                    onLargeSignalHit(this, signalCombo, signal);
                }

                if (!repeat.isPlaying)
                    repeat.Play();
            }

            // The repeat effect stops once half a beat passes with no large hit, so it lingers
            // briefly after the player lets go.
            if (repeat.isPlaying && (Time.time - lastLargeHit) >= (signalCombo.configuration.beat / 2))
                repeat.Stop();
        }
        else
        {
            if (repeat.isPlaying)
                repeat.Stop();
        }
    }

    /// <summary>
    /// Listeners run first, and then the repeat effect stops because the large signal is over.
    /// </summary>
    void OnLargeDone(SignalCombo signalCombo, Signal signal)
    {
        onLargeDone(this, signalCombo, signal);
        repeat.Stop();
    }

    /// <summary>
    /// Running emojis are cleared before a timed-out signal is reported, just as for a failed
    /// press.
    /// </summary>
    void OnSignalTimedout(SignalCombo signalCombo, Signal signal)
    {
        StopEmojis();
        onSignalTimedOut(this, signalCombo, signal);
    }

    void OnComboFinished(SignalCombo signalCombo, Signal signal)
    {
        onComboFinished(this, signalCombo, signal);
    }

    public void StartGame()
    {
    }

    public void StartCombo()
    {
        signalCombo.StartCombo();
    }

    internal void OnGameplayFinished()
    {
        signalCombo.OnGameplayFinished();

        // The loop runs over a copy, so it is unaffected if deactivating a signal changes the
        // launcher's list.
        foreach (Signal signal in new List<Signal>(signalCombo.signalLauncher.signals))
        {
            signal.gameObject.SetActive(false);
        }

        foreach (ParticleSystem particleSystem in good)
        {
            particleSystem.Stop();
        }

        foreach (ParticleSystem particleSystem in super)
        {
            particleSystem.Stop();
        }

        repeat.Stop();
        emojisLarge.Stop();
        emojisPerfect.Stop();
        emojisMedium.Stop();
    }
}
