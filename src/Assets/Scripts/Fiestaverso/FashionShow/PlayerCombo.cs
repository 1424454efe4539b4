/*
 * Runs one player's side of the rhythm minigame. StartGame resets counters and starts the
 * character, background timeline and FashionShowCombo; UpdateGame compares song beats with the
 * audio time and starts a combo on the first beat after the previous combo finished.
 * FashionShowCombo reports each signal outcome through events wired in Start, and the handlers
 * update points and the correct-hit streak, play feedback, record a hit-quality sample and
 * re-raise the outcome through this class's Action fields. OnGameplayFinished and FinishGame wind
 * down the GUI, cameras and animations.
 */
using System.Collections.Generic;
using System;
using Fenmetro;
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;
using UnityEngine.Playables;

public class PlayerCombo : MonoBehaviour
{
    public FashionShowMinigame fashionShowMinigame;
    public FashionCharacter fashionCharacter;
    public FashionShowCombo fashionShowCombo;
    public GameObject gui;
    public FashionShowConfiguration configuration;
    public Transform areaSeparator_0;
    public Transform areaSeparator_1;
    public GameObject hitRewardingPrefab;
    public FashionBackgroundAnimations fashionBackgroundAnimations;
    public HerdingPoints fashionPoints;
    public GameObject[] backgrounds;

    private int backgroundIndex;
    public int points;
    public int correct;
    /// <summary>
    /// Set by the first inner-circle hit and not cleared in this class; after that, any outer hit
    /// resets the streak.
    /// </summary>
    private bool insideCombo;

    public Animator panelGameplayAnimator;
    public GameObject virtualCameraEnd;

    /// <summary>
    /// Each Action starts as an empty lambda so it can be invoked with no subscribers; the null
    /// checks before invoking cover a listener assigning null.
    /// </summary>
    public Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onSignalHit = (PlayerCombo a, FashionShowCombo b, SignalCombo c, Signal d) => { };
    public Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onLargeSignalHit = (PlayerCombo a, FashionShowCombo b, SignalCombo c, Signal d) => { };
    public Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onSignalFailed = (PlayerCombo a, FashionShowCombo b, SignalCombo c, Signal d) => { };
    public Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onSignalTimedOut = (PlayerCombo a, FashionShowCombo b, SignalCombo c, Signal d) => { };
    public Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onFinished= (PlayerCombo a, FashionShowCombo b, SignalCombo c, Signal d) => { };

    /// <summary>
    /// Size of the sliding window of hit-quality samples; must be at least 1, since with 0
    /// RemoveAt(0) runs on an empty list and throws.
    /// </summary>
    public int speedSamplesTotal = 5;
    private List<float> speedSamples = new List<float>();
    /// <summary>
    /// Count of song beats already passed, used as an index into beater.beats.
    /// </summary>
    private int elapsedBeats;
    /// <summary>
    /// True when a combo may start on the next beat; set at game start and when a combo finishes,
    /// cleared when one starts.
    /// </summary>
    private bool waitingForBeat;

    // Start is called before the first frame update
    void Start()
    {
        this.fashionShowCombo.onSignalHit +=
            this.OnSignalHit;

        // A finished long signal is scored through OnSignalHit, the same as a tap hit.
        this.fashionShowCombo.onLargeDone +=
            this.OnSignalHit;

        this.fashionShowCombo.onLargeSignalHit +=
            this.OnLargeSignalHit;

        this.fashionShowCombo.onSignalFailed +=
            this.OnSignalFailed;

        this.fashionShowCombo.onSignalTimedOut +=
            this.OnSignalTimedOut;

        this.fashionShowCombo.onComboFinished +=
            this.OnComboFinished;
    }

    void OnDestroy() {
        if (null != this.fashionShowCombo) {
            this.fashionShowCombo.onSignalHit -=
                this.OnSignalHit;

            this.fashionShowCombo.onLargeDone -=
                this.OnSignalHit;

            this.fashionShowCombo.onLargeSignalHit -=
                this.OnLargeSignalHit;

            this.fashionShowCombo.onSignalFailed -=
                this.OnSignalFailed;

            this.fashionShowCombo.onSignalTimedOut -=
                this.OnSignalTimedOut;

            this.fashionShowCombo.onComboFinished -=
                this.OnComboFinished;
        }
    }

    public void StartGame()
    {
        this.speedSamples.Clear();
        this.gui.SetActive(true);

        this.fashionCharacter.playableDirector.Play();

        this.fashionCharacter.animator.SetBool("Expectant", true);

        var bottomCamera = this.fashionBackgroundAnimations.backgroundCanvas.GetComponent<PlayableDirector>();

        if (bottomCamera)
        {
            bottomCamera.Play();
        }

        this.fashionShowCombo.StartGame();

        // Score counters are zeroed after the combo's StartGame call; the beat counter restarts so
        // UpdateGame begins from the first beat.
        this.points = 0;
        this.correct = 0;
        this.elapsedBeats = 0;


        this.waitingForBeat = true;
        this.panelGameplayAnimator.SetBool("in", true);
    }

    public void StartCombo()
    {
        // Fraction of game time elapsed: started at 10, now 40, gameTime 60 gives 0.5; GetQty's
        // result is truncated, so 3.7 becomes 3.
        var normalizedTime = (Time.time - this.fashionShowMinigame.startTime) / this.configuration.gameTime;
        this.fashionShowCombo.signalCombo.comboPack.qty = (int)this.configuration.GetQty(normalizedTime);
        this.fashionShowCombo.StartCombo();
    }

    void OnSignalHit(
        FashionShowCombo fashionShowCombo,
        SignalCombo signalCombo,
        Signal signal)
    {
        signal.hit = true;

        // GetHitEvaluation returns only 1 or 0.5, so exactly one branch below runs and
        // hitProgression is never null when its term is read.
        var evaluation = this.GetHitEvaluation(signal.transform.position);

        FashionShowHitProgression hitProgression = null;

        if (0.5f < evaluation)
        {
            // Inner hit: the streak grows and points add the progression's insideMultiplier for
            // the new streak length.
            this.insideCombo = true;

            this.correct++;

            hitProgression = this.configuration.GeHitProgression(this.correct);
            this.points += hitProgression.insideMultiplier;

            foreach (var particle in fashionShowCombo.super)
            {
                particle.transform.position = signal.transform.position;
                particle.Play();

                // A signal within 0.3 of the launcher center is snapped onto it; the check sits
                // inside the loop, so particles after the first are placed at the snapped
                // position.
                var separation = this.fashionShowCombo.signalCombo.signalLauncher.center.position - signal.transform.position;

                if (0.3f >= separation.magnitude)
                {
                    signal.transform.position = this.fashionShowCombo.signalCombo.signalLauncher.center.position;
                }
            }
            fashionShowCombo.fxOk.SetTrigger("in");

        }
        else if (0f < evaluation && evaluation <= 0.5f)
        {
            // Outer hit: the streak resets to 0 once any inner hit has occurred, otherwise it
            // grows; points then add outsideMultiplier.
            if (this.insideCombo)
            {
                this.correct = 0;
            }
            else
            {
                this.correct++;
            }

            hitProgression = this.configuration.GeHitProgression(this.correct);

            this.points += hitProgression.outsideMultiplier;

            fashionShowCombo.smsPivote.position = signal.transform.position;
            foreach (var particle in fashionShowCombo.good)
            {
                particle.transform.position = signal.transform.position;
                particle.Play();
            }

        }

        var localize = fashionShowCombo.sms.GetComponent<Localize>();
        localize.Term = hitProgression.term;

        fashionShowCombo.sms.SetTrigger("in");


        // Three or more consecutive correct hits switch emoji feedback to "medium".
        if (3 <= this.correct)
        {
            fashionShowCombo.ThrowEmojis("medium");
        }
        else
        {
            fashionShowCombo.ThrowEmojis("normal");
        }

        this.fashionPoints.SetPoints(this.points);

        if (null != onSignalHit)
        {
            onSignalHit(
                this,
                fashionShowCombo,
                signalCombo,
                signal);
        }
        // The sample stores the hit's 1 or 0.5 evaluation; misses store 0.
        this.AddSpeedSample(signal.transform.position, true);

        // Random.Range with ints excludes its maximum, so with two or more backgrounds the offset
        // is 1 to Length−1 and never zero; the loop then shows only the background at
        // backgroundIndex.
        var index = UnityEngine.Random.Range(1, this.backgrounds.Length);
        this.backgroundIndex = Math3d.Mod(this.backgroundIndex + index, this.backgrounds.Length);

        for (int i = 0; i < this.backgrounds.Length; ++i)
        {
            this.backgrounds[i].SetActive(i == this.backgroundIndex);
        }

        return;
    }

    public void Initialize(
        FashionCharacter fashionCharacter)
    {
        this.fashionCharacter = fashionCharacter;

        this.fashionBackgroundAnimations.Initialize();
    }

    void OnLargeSignalHit(
        FashionShowCombo fashionShowCombo,
        SignalCombo signalCombo,
        Signal signal)
    {
        // Large hits add a flat point and extend the streak without any position evaluation or
        // speed sample.
        this.correct++;
        this.points++;

        fashionShowCombo.ThrowEmojis("good");

        this.fashionPoints.SetPoints(this.points);

        if (null != onLargeSignalHit)
        {
            onLargeSignalHit(
                this,
                fashionShowCombo,
                signalCombo,
                signal);
        }

        return;
    }

    void OnSignalFailed(
        FashionShowCombo fashionShowCombo,
        SignalCombo signalCombo,
        Signal signal)
    {
        // A miss clears the streak and records a 0 quality sample.
        signal.hit = false;

        this.correct = 0;

        if (null != onSignalFailed)
        {
            onSignalFailed(
                this,
                fashionShowCombo,
                signalCombo,
                signal);
        }
        this.AddSpeedSample(signal.transform.position, false);

        return;
    }

    void OnSignalTimedOut(
        FashionShowCombo fashionShowCombo,
        SignalCombo signalCombo,
        Signal signal)
    {
        signal.hit = false;

        this.correct = 0;

        if (null != onSignalTimedOut)
        {
            onSignalTimedOut(
                this,
                fashionShowCombo,
                signalCombo,
                signal);
        }
        this.AddSpeedSample(signal.transform.position, false);

        return;
    }

    void AddSpeedSample(Vector3 position, bool hit)
    {
        var evaluation = 0f;

        if (hit)
        {
            evaluation = this.GetHitEvaluation(position);
        }

        // The oldest sample is dropped first, so with the default 5 the list keeps the latest five
        // evaluations.
        if (this.speedSamplesTotal <= this.speedSamples.Count)
        {
            this.speedSamples.RemoveAt(0);
        }

        this.speedSamples.Add(evaluation);
    }

    float GetHitEvaluation(Vector3 position)
    {
        // The hit area is the circle spanning the two separators: at x=0 and x=2 the center is
        // x=1, radius 1.
        var center = (this.areaSeparator_0.position + this.areaSeparator_1.position) / 2f;
        var radius = (this.areaSeparator_0.position - this.areaSeparator_1.position).magnitude / 2f;

        var centerS = center - this.fashionShowCombo.signalCombo.signalLauncher.start.position;
        var direction = position - this.fashionShowCombo.signalCombo.signalLauncher.start.position;

        // Launcher start cancels out, leaving center − position; a signal at x=2.5 is 1.5 away,
        // beyond radius 1, so it scores 0.5.
        var dir = centerS - direction;

        var evaluation = 1f;

        if (radius < dir.magnitude)
        {
            evaluation = 0.5f;
        }

        return evaluation;
    }

    internal void OnGameplayFinished()
    {
        this.fashionShowCombo.OnGameplayFinished();

        this.panelGameplayAnimator.SetBool("in", false);

        for (var i = 0; i < this.fashionBackgroundAnimations.cameras.Length; ++i)
        {
            var el = this.fashionBackgroundAnimations.cameras[i];

            if (null != el)
            {
                el.SetActive(false);
            }
        }

        this.virtualCameraEnd.SetActive(true);
    }

    public void FinishGame()
    {
        this.gui.SetActive(false);

        this.fashionCharacter.animator.SetBool("DanceLoop", false);

        return;
    }

    void OnComboFinished(
        FashionShowCombo fashionShowCombo,
        SignalCombo signalCombo,
        Signal signal)
    {
        if (null != onFinished)
        {
            onFinished(
                this,
                fashionShowCombo,
                signalCombo,
                signal);
        }

        this.waitingForBeat = true;
        return;
    }

    public void UpdateGame()
    {
        var time = (Time.time - this.fashionShowMinigame.startTime);
        var audioTime = this.fashionShowMinigame.audioSource.time;
        // Clamped to the last beat; once every beat has passed, that last entry stays at or below
        // audio time, so each later call counts another beat. beats must not be empty, or index -1
        // throws.
        var index = Mathf.Min(this.elapsedBeats, this.fashionShowMinigame.beater.beats.Count - 1);

        // Example: beats 0.5, 1.0, 1.5 with audio time 1.2 and elapsedBeats 1 compares 1.0 ≤ 1.2
        // and advances to 2.
        if (this.fashionShowMinigame.beater.beats[index] <= audioTime)
        {
            ++this.elapsedBeats;

            if (this.waitingForBeat)
            {
                // A combo starts only on a beat while waitingForBeat is set and the game time has
                // not run out.
                if (time < this.configuration.gameTime)
                {
                    this.waitingForBeat = false;

                    this.StartCombo();
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        // Draws the same circle GetHitEvaluation uses, for placing the separators in the editor.
        var center = (this.areaSeparator_0.position + this.areaSeparator_1.position) / 2f;
        var radius = (this.areaSeparator_0.position - this.areaSeparator_1.position).magnitude / 2f;

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(center, radius);
    }
}
