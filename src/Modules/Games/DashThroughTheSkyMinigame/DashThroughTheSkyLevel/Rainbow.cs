/*
 * Starts its animation at a random point so that rainbows animate out of step, and plays a collect
 * trigger on request.
 */
using UnityEngine;

public class Rainbow : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private void Start()
    {
        animator.Play(0, 0, Random.Range(0.0f, animator.GetCurrentAnimatorStateInfo(0).length));
    }

    public void Collect()
    {
        animator.SetTrigger("collect");
    }
}
