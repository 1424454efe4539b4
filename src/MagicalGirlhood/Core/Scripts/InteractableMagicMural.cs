/*
 * Forwards completion of the interaction sequence to OnInteract listeners. The interaction and
 * closing sequences each reset the other, so the mural can be used again. ChangeSprite shows a
 * decoration on its layer's renderer, tinting locked ones black, and records it for that layer.
 */
using System;
using UnityEngine;

public class InteractableMagicMural : MonoBehaviour
{
    [SerializeField] private SequenceNode interactionSequence;
    [SerializeField] private SequenceNode closingSequence;
    public Action<InteractableMagicMural> OnInteract = a => { };


    /// <summary>
    /// Indexed by the MuralLayer value; an out-of-range index or empty slot makes ChangeSprite do
    /// nothing.
    /// </summary>
    [SerializeField] private SpriteRenderer[] spriteRenderers = new SpriteRenderer[3];

    /// <summary>
    /// One slot per MuralLayer value, sized from PONY being the last, which gives three slots.
    /// </summary>
    public MagicMuralDecoration[] decorations = new MagicMuralDecoration[(int)(MagicMuralDecoration.MuralLayer.PONY + 1)];

    private void OnEnable ()
    {
        interactionSequence.onStepDone += Interact;
        closingSequence.onStepDone += RestartMuralInteraction;
    }

    private void OnDisable()
    {
        interactionSequence.onStepDone -= Interact;
        closingSequence.onStepDone -= RestartMuralInteraction;
    }

    private void Interact(GameNode questNode)
    {
        OnInteract(this);
    }

    public void OnInteractionFinished()
    {
        closingSequence.ResetNode();
    }

    private void RestartMuralInteraction(GameNode questNode)
    {
        interactionSequence.ResetNode();
    }

    public void ChangeSprite(MagicMuralDecoration decoration)
    {
        var intLayer = (int)decoration.layer;

        // decorations is updated only when a renderer actually received the sprite.
        if (intLayer < spriteRenderers.Length && spriteRenderers[intLayer])
        {
            spriteRenderers[intLayer].sprite = decoration.sprite;
            spriteRenderers[intLayer].color = decoration.unlocked ? Color.white : Color.black;

            decorations[intLayer] = decoration;
        }
    }
}
