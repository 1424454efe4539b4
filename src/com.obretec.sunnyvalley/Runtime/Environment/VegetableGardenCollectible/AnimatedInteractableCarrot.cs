/*
 * Carrot visuals driven by InteractableCarrot: a pickup-material swap and an item effect switch.
 */
using UnityEngine;

public class AnimatedInteractableCarrot : MonoBehaviour
{
    public Animator animator;
	public AudioSource audioSource;
	public FallingObject fallingObject;
    public GameObject uprootFX;
    [SerializeField] private MeshRenderer meshRenderer;
    [SerializeField] private Material pickupMaterial;
    [SerializeField] private GameObject itemFx;
  

    public void SwapMaterial()
    {
        meshRenderer.material = pickupMaterial;
    }

    /// <summary>
    /// The float parameter lets this method subscribe to the falling object's fall-start event.
    /// </summary>
    public void EnableItemFx(float t)
    {
        itemFx.SetActive(true);
    }

}
