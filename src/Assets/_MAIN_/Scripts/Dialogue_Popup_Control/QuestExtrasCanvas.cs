/*
 * Holds scene references to a rewards pivot and a skip button.
 */
using UnityEngine;

public class QuestExtrasCanvas : MonoBehaviour
{
    public Transform rewardsPivot = null;
    public SkipButton skipButton = null;

}
