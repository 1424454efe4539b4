/*
 * Schedules signals against the music. Each frame while the game is playing, it launches the next
 * punch from puncher early enough for it to reach the hit point on time. It re-raises the
 * launcher's timeout and large-done events with itself attached, and Remove reports the combo
 * finished once enough signals have been launched and none remain.
 */
using UnityEngine;

public class SignalCombo : MonoBehaviour
{
    /// <summary>
    /// total counts signals launched since StartCombo; nextPunch indexes the next punch to launch
    /// and is not reset by StartCombo.
    /// </summary>
    int total;
    public FashionShowCombo fashionShowCombo;
    public SignalLauncher signalLauncher;
    public Puncher puncher;
    int nextPunch;
    public AudioSource source;
    public FashionShowConfiguration configuration;
    public System.Action<SignalCombo, Signal> onComboFinished = (a, b) => { };
    public System.Action<SignalCombo, Signal> onSignalTimedOut = (a, b) => { };
    public System.Action<SignalCombo, Signal> onLargeDone = (a, b) => { };
    public ComboPack comboPack;

    void Start()
    {
        signalLauncher.onSignalTimedOut += OnSignalTimedOut;
        signalLauncher.onLargeDone += OnLargeDone;
    }

    void OnDestroy()
    {
        if (null != signalLauncher)
        {
            signalLauncher.onSignalTimedOut -= OnSignalTimedOut;
            signalLauncher.onLargeDone -= OnLargeDone;
        }
    }

    public void StartCombo()
    {
        total = 0;
    }

    void OnTimerFinished(GameNode questNode)
    {
    }

    void Update()
    {
        if (fashionShowCombo.playerCombo.fashionShowMinigame.playing)
        {
            if (0 < puncher.punches.Count)
            {
                float time = source.time;

                if (nextPunch < puncher.punches.Count)
                {
                    BeatType nextPunchLocal = puncher.punches[nextPunch];
                    float distance = Vector3.Distance(signalLauncher.hit.position, signalLauncher.start.position);
                    // Travel time from start to hit at the speed chosen by lifetimeIndex. Example:
                    // a distance of 10 at speed 5 gives 2, so a punch at 12 seconds launches once
                    // source.time reaches 10.
                    float advancedTime = distance / configuration.speeds[signalLauncher.lifetimeIndex];

                    // At most one punch is launched per frame, so punches closer together than a
                    // frame are spread over later frames.
                    if (nextPunchLocal.time <= (time + advancedTime))
                    {
                        total++;
                        PackData packData = comboPack.GetData(total);

                        if (nextPunchLocal.large)
                        {
                            packData.action = MLPAction.ANY;
                        }

                        nextPunch++;
                        Signal signal = signalLauncher.Launch(packData);

                        // Launch may return no signal, and the punch is still consumed in that
                        // case.
                        if (signal)
                        {
                            signal.traveling.startTime = source.time;
                            // The hit time is set 0.16 seconds before the punch time.
                            signal.traveling.hitTime = nextPunchLocal.time - 0.16f;
                        }
                    }
                }
            }
        }
    }

    void OnLargeDone(Signal signal)
    {
        onLargeDone(this, signal);
    }

    void OnSignalTimedOut(Signal signal)
    {
        onSignalTimedOut(this, signal);
    }

    public Signal GetCurrent()
    {
        return signalLauncher.GetCurrent();
    }

    public void OnRight(Signal signal)
    {
        signal.OnRight();
    }

    public void OnWrong(Signal signal)
    {
        signal.OnWrong();
    }

    public void Remove(Signal signal)
    {
        signalLauncher.Remove(signal);

        // Finishing needs both the pack's qty reached and an empty launcher, so it fires on the
        // last removal.
        if ((total >= comboPack.qty) && 0 == signalLauncher.signals.Count)
            onComboFinished(this, signal);
    }

    internal void OnGameplayFinished()
    {
        signalLauncher.OnGameplayFinished();
    }
}
