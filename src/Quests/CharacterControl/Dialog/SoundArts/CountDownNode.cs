/*
 * Counts down from total seconds on a text label, showing whole seconds rounded up, and completes
 * once that time has passed.
 */
using UnityEngine;
using TMPro;

public class CountDownNode: GameNode
{
    public float total = 3;
    public TextMeshProUGUI text;

    private float startTime;

    private void OnEnable()
    {
        startTime = Time.time;
        text.text = total.ToString();
    }

    private void Update()
    {
        float timePassed = Time.time - startTime;
        // Ceil rounds up: with a total of 3, the label shows 3 after 0.4 s and 1 after 2.1 s.
        float showingValue = Mathf.Ceil(total - timePassed);
        text.SetText(showingValue.ToString(), true);
        
        if(Time.time >= startTime + total)
        {
            onStepDone.Invoke(this);
        }
    }
}
