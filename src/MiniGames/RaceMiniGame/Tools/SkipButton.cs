/*
 * Fills an Image from 0 to 1 over duration seconds of unscaled time, so the fill keeps going when
 * time is scaled or paused, and invokes onAnimtionFinished once when full. ResetFill runs on
 * enable and disable and restarts the fill; fast mode shortens the fill to 0.1 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkipButton : MonoBehaviour
{
    public float duration = 3f;
    
    public Image fillingBackground;

    public System.Action onAnimtionFinished = () => { };

    private float startTime;
    private bool finished;
    private bool fastMode;

    private void OnEnable()
    {
        ResetFill();
    }

    private void OnDisable()
    {
        ResetFill();
    }

    private void Update()
    {
        float currentTime = Time.unscaledTime - startTime;
        if(!isActiveAndEnabled)
        {
            ResetFill();
            currentTime = 0;
        }

        float targetDuration = duration;
        if (fastMode)
        {
            targetDuration = 0.1f;
        }

        fillingBackground.fillAmount = Mathf.Clamp01(currentTime / targetDuration);

        // The finished flag stops the callback from repeating on later frames until ResetFill
        // clears it.
        if(currentTime >= targetDuration && !finished)
        {
            onAnimtionFinished.Invoke();
            finished = true;
        }
    }

    public void ResetFill()
    {
        finished = false;
        fillingBackground.fillAmount = 0;
        startTime = Time.unscaledTime;
    }

    public bool GetFastMode()
    {
        return fastMode;
    }

    public void SetFastMode(bool fM)
    {
        fastMode = fM;
    }
}
