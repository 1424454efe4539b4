/*
 * Shows a numbered countdown on a canvas. BeginCountdown starts an async loop that animates each
 * tick, from countdownTicks down to 1, with a DOTween scale-and-fade and plays a localized voice
 * line and optional FX for it. The loop then hides the canvas, plays the final GO line and raises
 * OnCountdownFinished. The CancellationTokenSource doubles as the running flag: it is non-null
 * only while a countdown runs. OnDestroy cancels it, so a pending loop exits without raising the
 * event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GoCountDown : MonoBehaviour
{
    #region Inspector Fields

    [Header("References")]
    [SerializeField] private Canvas canvas;
    [SerializeField] private TMP_Text text;
    [SerializeField] private AudioSource audioSource;

    [Header("Configuration")]
    [SerializeField] private int countdownTicks = 3;
    [SerializeField] private float timeToEnter = 0.5f;
    [SerializeField] private float timeIn = 0.25f;
    [SerializeField] private float timeToExit = 0.25f;
    [SerializeField] private Ease ease = Ease.InOutElastic;

    [SerializeField] private SpeakerTitle speaker = SpeakerTitle.IZZY;

    [SerializeField] private List<FXPlayer> fxPlayerList = new List<FXPlayer>();

    #endregion

    /// <summary>
    /// Starts as an empty delegate, so listeners can be added with += and invoking it needs none.
    /// </summary>
    public Action OnCountdownFinished = () => { };

    /// <summary>
    /// Set in Awake only when audioSource has a Localize component; while it is null no tick audio
    /// plays.
    /// </summary>
    I2.Loc.Localize audioLocalization = null;
    private CancellationTokenSource cts;

    #region Unity functions

    private void Awake()
    {
        if(audioSource != null)
        {
            audioLocalization = audioSource.GetComponent<I2.Loc.Localize>();
        }
        // When a CameraSet exists, the canvas renders with its UI orthographic camera; the canvas
        // stays hidden until BeginCountdown.
        var cameraset = FindObjectOfType<CameraSet>();
        if(cameraset != null)
        {
            canvas.worldCamera = cameraset.UIOrthographicCamera;
        }

        canvas.enabled = false;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Starts the countdown
    /// </summary>
    public void BeginCountdown()
    {
        // Calls made while a countdown is running are ignored.
        if(cts == null)
        {
            canvas.enabled = true;
            cts = new CancellationTokenSource();
            // Not awaited: the async void method runs to its first await and returns, so
            // BeginCountdown returns at once.
            CountdownTicks(cts.Token);
        }
    }

    private async void CountdownTicks(CancellationToken token)
    {
        for(int iTick = countdownTicks; iTick > 0; --iTick)
        {
            await TickCountdown(iTick, token);

            // Cancellation is checked after each tick. Clearing cts lets BeginCountdown run again,
            // and OnCountdownFinished is not raised.
            if (token.IsCancellationRequested)
            {
                cts = null;
                return;
            }
        }

        cts = null;
        canvas.enabled = false;
        // Tick 0 maps to the GO audio key; the number text is not updated for it.
        PlayTickLocalizedAudio(0);
        OnCountdownFinished?.Invoke();
    }

    private void  OnDestroy()
    {
        if(cts != null) cts.Cancel();
    }

    /// <summary>
    /// Animation of a countdown tick
    /// </summary>
    /// <param name="tick">Number of tick</param>
    /// <param name="token"> cancellation token </param>
    /// <returns>Task</returns>
    public async Task TickCountdown(int tick, CancellationToken token)
    {
        text.text = tick.ToString();
        PlayTickLocalizedAudio(tick);
        
        //Play FX
        if(tick < fxPlayerList.Count)
        {
            // Tick values index the list directly, so entry 0 is never played by a tick. With
            // countdownTicks 3 and four players, ticks 3, 2 and 1 play entries 3, 2 and 1.
            fxPlayerList[tick].Play();
        }
        //Animate
        var tickSequence = DOTween.Sequence();
        tickSequence.Append(text.transform.DOScale(1f, timeToEnter).SetEase(ease));
        tickSequence.Join(text.DOFade(1f, timeToEnter).SetEase(ease));
        tickSequence.AppendInterval(timeIn);
        tickSequence.Append(text.transform.DOScale(0f, timeToExit).SetEase(ease));
        tickSequence.Join(text.DOFade(0f, timeToExit).SetEase(ease));
        // Each tick waits at most one second of Time.time. The default timings (0.5 + 0.25 + 0.25)
        // add up to that same second.
        float endTime = Time.time + 1;
        bool tickCompleted = false;
        bool audioComplete = true;
        while(Time.time < endTime && !tickCompleted)
        {
            if(token.IsCancellationRequested)
            {
                return;
            }
            
            if(audioSource)
            {
                // For tick 0, or with no audio source, only the tween decides; for positive ticks
                // audioComplete takes the value of audioSource.isPlaying.
                audioComplete = tick > 0 ? audioSource.isPlaying: true;
            }
            tickCompleted = tickSequence.IsComplete() && audioComplete;
            // Task.Yield resumes on Unity's synchronization context, so the loop rechecks about
            // once per frame.
            await Task.Yield();
        }
    }
    #endregion

    #region Private methods

    private void PlayTickLocalizedAudio(int tick)
    {
        if(!audioLocalization) return;
        string AudioKey = GetLocalizationKey(tick);
        audioLocalization.SetTerm(AudioKey);
        audioSource.Play();
    }

    private string GetLocalizationKey(int n)
    {
        // NEUTRAL and SUNNY fall back to IZZY, and the field keeps the replaced value for later
        // ticks.
        if(speaker == SpeakerTitle.NEUTRAL || speaker == SpeakerTitle.SUNNY)
        {
            speaker = SpeakerTitle.IZZY;
        }
        string n_str = "";
        switch(n)
        {
            case 3: n_str = "THREE";
                break;
            case 2: n_str = "TWO";
                break;
            case 1: n_str = "ONE";
                break;
            case 0: n_str = "GO";
                break;
        }
        // For example, speaker IZZY and n 2 give "Audio/IZZY_TWO"; values above 3 get no number
        // word.
        return $"Audio/{speaker.ToString()}_{n_str}";
    }
    #endregion
}
