/*
 * Starts its animation at a random point so that balloons animate out of step, and plays an
 * explode trigger on request.
 */
using UnityEngine;

public class HotAirBalloon : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private void Start()
    {
        animator.Play(0, 0, Random.Range(0.0f, animator.GetCurrentAnimatorStateInfo(0).length));
    }

    public void Explode()
    {
        animator.SetTrigger("explode");
    }

}
