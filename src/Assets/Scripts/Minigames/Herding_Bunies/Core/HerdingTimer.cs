/*
 * Shows whole seconds as text and can also show them as an image fill ratio of the total. Pause
 * and Resume freeze and restart the animator by changing its speed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HerdingTimer : MonoBehaviour
{
    public TMP_Text timeText;
    public Image fillImage;
    public Animator animator;

    private int time;
    private int totalTime;
    private bool fill;

    /// <summary>
    /// Call this before SetTime: fill starts false, so without it the image never tracks the time.
    /// </summary>
    public void InitializeTimerAnimation(int total, bool fill = false)
    {
        totalTime = total;
        this.fill = fill;
        if (fillImage)
        {
            fillImage.fillAmount = 1f;
        }
    }

    public void SetTime(int seconds)
    {
        time = seconds;
        timeText.text = seconds.ToString();
        // A totalTime of zero skips the division. For example, total 60 and seconds 15 gives a
        // fillAmount of 0.25.
        if (fill && fillImage && totalTime > 0)
        {
            fillImage.fillAmount = (float)seconds / totalTime;
        }
    }

    public int GetTime()
    {
        return time;
    }

    public void Pause()
    {
        if (animator)
        {
            animator.speed = 0f;
        }
    }

    public void Resume()
    {
        if (animator)
        {
            animator.speed = 1f;
        }
    }
}
