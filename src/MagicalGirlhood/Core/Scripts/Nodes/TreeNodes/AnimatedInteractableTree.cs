/*
 * Holds the animator, audio source and effect objects that InteractableTree triggers on a kick.
 */
using UnityEngine;

public class AnimatedInteractableTree : MonoBehaviour
{
    public Animator animator;
    public AudioSource audioSource;
    public GameObject treeLeafsFx;
    public GameObject kickImpactFx;

}
