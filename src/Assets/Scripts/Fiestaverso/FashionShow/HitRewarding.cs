/*
 * Moves the reward animator's parent to the hit position, then triggers "in" on both the reward
 * and feedback-text animators.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HitRewarding : MonoBehaviour
{
    public Animator rewardAnimator;
    public Animator feedbackTextAnimator;

    public void Play(Vector3 position)
    {
        this.rewardAnimator.transform.parent.position = position;
        this.rewardAnimator.SetTrigger("in");
        this.feedbackTextAnimator.SetTrigger("in");
    }
}
