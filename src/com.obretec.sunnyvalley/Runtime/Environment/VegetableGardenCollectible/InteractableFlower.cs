/*
 * Grows a flower's mesh with a DOTween scale after interaction, and shows its particles only while
 * interaction is enabled. When growth finishes, a variant with fallingObject set falls and
 * deactivates its collider's object. OnData sets the grown scale directly when the data holds a
 * completed key.
 */
using DG.Tweening;
using UnityEngine;

public class InteractableFlower : MonoBehaviour
{
    [Header("Grow Tween")]
    [SerializeField] private Ease easeType = Ease.OutBack;
    [SerializeField] private float animationTime = 1.5f;
    [SerializeField] private float delay = .85f;
    [SerializeField] private float growSize = 2f;
    [SerializeField] private GameObject flowerMeshObject;
    [SerializeField] private InteractableQuestNode interactionNode;
    [SerializeField] private GameObject interactableParticles;
    [SerializeField] private DataObject dataObject;

    [Header("FallingVariant")]
    [SerializeField] private FallingObject fallingObject;
    [SerializeField] private Collider flowerCollider;

    private void OnEnable()
    {
        interactionNode.OnInteractionEnabled += OnInteractionEnabled;
        interactionNode.onStepDone += OnInteracted;
    }

    private void OnDisable()
    {
        interactionNode.OnInteractionEnabled -= OnInteractionEnabled;
        interactionNode.onStepDone -= OnInteracted;
    }

    private void OnInteracted(GameNode node)
    {
        // Scales uniformly to growSize over animationTime after delay: the defaults reach scale 2
        // in 1.5 s, starting 0.85 s after the interaction.
        flowerMeshObject.transform.DOScale(growSize, animationTime)
            .SetEase(easeType)
            .SetDelay(delay)
            .OnComplete(OnFinishedGrowing);
    }

    private void OnInteractionEnabled(bool active)
    {
        interactableParticles.gameObject.SetActive(active);
    }

    public void OnFinishedGrowing()
    {
        // Without a falling object the flower simply stays grown.
        if (fallingObject != null)
        {
            fallingObject.Fall();
            flowerCollider.gameObject.SetActive(false);
        }
    }
    
    public void OnData()
    {
        if (dataObject.data.ContainsKey("completed"))
        {
            flowerMeshObject.transform.localScale = new Vector3(growSize,growSize,growSize);
        }
    }

}
