/*
 * A character entering plays the sound, sets the animator's "open" bool to false, shows
 * enableOnceOpen and disables this collider, so the box reacts once. Each enable hides
 * enableOnceOpen again.
 */
using UnityEngine;

public class TriggerBoxAnimation : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject enableOnceOpen;
    [SerializeField] private AudioSource audioSource;

    private void OnEnable()
    {
        enableOnceOpen.gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        var charCol = other.GetComponent<CharacterCollider>();
        if (charCol != null)
        {
            CloseBox();
        }
    }

    public void CloseBox()
    {
        audioSource.Play();
        animator.SetBool("open", false);
        enableOnceOpen.gameObject.SetActive(true);
        DisableBox();
    }

    public void DisableBox()
    {
        // Nothing in this class re-enables the collider, including OnEnable.
        GetComponent<Collider>().enabled = false;
    }
}
