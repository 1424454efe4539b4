/*
 * Shows a point score as text, and fires the animator's "add" trigger only when the new value is
 * higher than the stored one.
 */
using TMPro;
using UnityEngine;

public class HerdingPoints : MonoBehaviour
{
    public TMP_Text pointsText;
    public Animator animator;

    private int points;

    public void SetPoints(int points)
    {
        // The animator is optional. Equal or lower scores update the text without playing the
        // trigger.
        if (animator && points > this.points)
        {
            animator.SetTrigger("add");
        }

        this.points = points;
        pointsText.text = points.ToString();
    }
}
