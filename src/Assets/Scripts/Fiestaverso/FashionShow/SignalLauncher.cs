/*
 * Launches signals along a path from start to end: Launch takes a pooled signal or instantiates
 * the prefab under this transform, initialises it at start with its path, hit-area start, speed
 * and action, forwards its timeout and large-done callbacks to this launcher's Actions, and
 * appends it to signals. The list stays in launch order, so GetCurrent returns the oldest tracked
 * signal, or null when none remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SignalLauncher : MonoBehaviour
{
    public FashionShowConfiguration configuration;
    public int lifetimeIndex;
    public GameObject signalPrefab;
    public Transform start;
    public Transform hit;
    public Transform center;
    public Transform end;
    public Transform hitAreaStart;
    public float speed = 1;
    public SignalCombo signalCombo;

    public List<Signal> signals = new List<Signal>();
    public Action<Signal> onSignalTimedOut = (Signal a) => { };
    public Action<Signal> onLargeDone = (Signal a) => { };
    public List<Signal> pool = new List<Signal>();

    public Signal Launch(PackData packData)
    {
        Signal signal = null;

        var distance = Vector3.Distance(this.hit.position, this.start.position);
        var minimumDistance = configuration.speeds[this.lifetimeIndex];

        // Launches only if the signal can reach hit in the time left: distance 6 at speed 3 needs
        // 2, so when gameTime minus GetTime() is 1 nothing launches and Launch returns null.
        if (configuration.gameTime - configuration.GetTime() >= distance / minimumDistance)
        {
            this.speed = configuration.speeds[this.lifetimeIndex];

            if (0 < pool.Count)
            {
                // Reuses the first pooled signal, reactivating it, before falling back to
                // instantiating the prefab.
                signal = pool[0];
                signal.gameObject.SetActive(true);
                pool.RemoveAt(0);
            } 
            else
            {
                signal = Instantiate(
                    this.signalPrefab,
                    this.transform).GetComponent<Signal>();
            }

            signal.transform.position = this.start.position;

            var position = this.start.position;
            var finalPosition = this.end.position;
            signal.Initialize(
                this,
                position,
                finalPosition,
                hitAreaStart.position,
                speed,
                packData.action);
            signal.onTimedOut += this.OnSignalTimedOut;
            signal.onLargeDone += this.OnLargeDone;

            // Signals share the combo's audio source, which Traveling reads to place them by
            // playback time.
            signal.source = this.signalCombo.source;

            this.signals.Add(signal);
        }
        
        return signal;
    }

    void OnLargeDone(Signal signal)
    {
        this.onLargeDone(signal);
    }

    void OnSignalTimedOut(Signal signal)
    {
        this.onSignalTimedOut(signal);
    }

    public Signal GetCurrent()
    {
        Signal signal = null;

        if (0 < this.signals.Count)
        {
            signal = this.signals[0];
        }

        return signal;
    }

    public void Remove(Signal signal)
    {
        this.signals.Remove(signal);
    }

    internal void OnGameplayFinished()
    {
        foreach (var signal in this.signals)
        {
        }
    }
}
