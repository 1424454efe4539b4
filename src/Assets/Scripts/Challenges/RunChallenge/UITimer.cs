/*
 * Counts down from startAt seconds since the last enable or reset and writes the whole seconds
 * left to the text on each frame.
 */
using System;
using TMPro;
using UnityEngine;

public class UITimer : MonoBehaviour
{
    public TextMeshProUGUI text;
    public float step = -1f;
    public float startAt = 40f;

    private float startTime;

    private void OnEnable()
    {
        ResetTimer();
    }

    void Update()
    {
        float elapsedTime = Time.time - startTime;

        // With startAt 40 and 3.7 seconds elapsed, the floor gives 3 and the text shows 37.
        int remainingTime = (int)(startAt - Mathf.Floor(elapsedTime));
        text.text = remainingTime.ToString();

        if (Time.time >= startTime + startAt)
        {
            onTimeout();
        }
    }


    public void ResetTimer()
    {
        startTime = Time.time;
        gameObject.SetActive(true);
    }

    public Action onTimeout = () => { };

}
