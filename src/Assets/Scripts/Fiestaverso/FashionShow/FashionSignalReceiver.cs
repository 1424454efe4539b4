/*
 * Turns incoming signals into UnityEvents and calibrates the configured beat length: each
 * OnBeatSignal call after the first folds the time since the previous beat into a running average
 * stored in configuration.beat.
 */
using UnityEngine;
using UnityEngine.Events;

public class FashionSignalReceiver : MonoBehaviour
{
    public FashionShowConfiguration configuration;
    public UnityEvent onSignalReceived;
    public UnityEvent onEndSignalReceived;

    private float calibDone;
    private float lastBeat;

    public void OnFashionSignalReceived()
    {
        this.onSignalReceived.Invoke();
    }

    public void OnValuedSignal(int valor) 
    {
        this.onSignalReceived.Invoke();
    }

    public void OnBeatSignal()
    {
        if (0f < this.calibDone)
        {
            var dt = Time.time - this.lastBeat;
            Debug.Log("value: " + dt);

            // Running mean: intervals 0.5 then 0.6 give beat 0.5, then (1×0.5+0.6)/2 = 0.55.
            this.configuration.beat = ((this.calibDone - 1f) * this.configuration.beat + dt) / this.calibDone;

            Debug.Log("OnBeatSignal :::::::::::: " + this.configuration.beat);
        }

        this.lastBeat = Time.time;
        this.calibDone++;
    }

    public void OnEndSignal()
    {
        this.onEndSignalReceived.Invoke();
    }
}
