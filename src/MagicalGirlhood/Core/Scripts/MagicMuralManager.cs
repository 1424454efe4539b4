/*
 * Links every InteractableMagicMural under this object to a shared pool of decorations. A mural
 * that reports an interaction becomes the selected one. Later decoration choices, by identifier or
 * by asset, apply to that mural until OnMuralStoppedInteraction tells it to finish and clears the
 * selection. Update maps numpad keys to fixed identifiers and to stopping the interaction.
 */
using UnityEngine;

public class MagicMuralManager : MonoBehaviour
{
    public MagicMuralDecoration[] decorationsPool;
    private InteractableMagicMural[] magicMurals;

    [SerializeField] private InteractableMagicMural selectedMagicMural;
    private void Awake()
    {
        // Passing true includes inactive children, so murals inactive at startup still get
        // subscribed. Awake runs before OnEnable, so the array exists before the subscription
        // loop.
        magicMurals = GetComponentsInChildren<InteractableMagicMural>(true);
        SynchUnlockedDecoractions();
    }

    private void OnEnable()
    {
        foreach(var mural in magicMurals)
        {
            mural.OnInteract += OnMuralInteracted;
        }
    }

    private void OnDisable()
    {
        foreach (var mural in magicMurals)
        {
            mural.OnInteract -= OnMuralInteracted;
        }
    }

    private void SynchUnlockedDecoractions()
    {
    }

    private void OnMuralInteracted(InteractableMagicMural magicMural)
    {
        selectedMagicMural = magicMural;

        // Index 0 is the BACKGROUND layer in MuralLayer.
        OnLayerSelected(0);
    }

    /// <summary>
    /// Precondition: a mural must be selected, since this calls into selectedMagicMural before
    /// clearing it.
    /// </summary>
    public void OnMuralStoppedInteraction()
    {
        selectedMagicMural.OnInteractionFinished();
        selectedMagicMural = null;
    }

    public void OnLayerSelected(int layerIdx)
    {
        // A Unity object converts to bool as "assigned and not destroyed", so this tests whether
        // the layer slot holds a decoration.
        bool hasDecoration = selectedMagicMural.decorations[layerIdx];
    }

    public void OnDecorationSelected(string decorationId)
    {
        var decoration = GetDecorationByID(decorationId);

        if (decoration)
        {
            selectedMagicMural.ChangeSprite(decoration);
        }
    }

    public void OnDecorationSelected(MagicMuralDecoration decoration)
    {
        if (decoration)
        {
            selectedMagicMural.ChangeSprite(decoration);
        }
    }

    /// <summary>
    /// Linear scan with an ordinal, case-sensitive match that returns the first hit. It returns
    /// null if nothing matches, which callers treat as no change.
    /// </summary>
    private MagicMuralDecoration GetDecorationByID(string id)
    {
        foreach (var decoration in decorationsPool)
        {
            if (decoration.identifier.Equals(id, System.StringComparison.Ordinal))
            {
                return decoration;
            }
        }

        return null;
    }


    private void Update()
    {
        if (UnityEngine.InputSystem.Keyboard.current != null)
        {
            if (UnityEngine.InputSystem.Keyboard.current.numpad1Key.wasPressedThisFrame)
            {
                OnDecorationSelected("DefaultBackground");
            }
            // With left Shift held, the default and the test branches both run in the same frame,
            // the test one last, so the test decoration is the one left shown.
            if (UnityEngine.InputSystem.Keyboard.current.numpad1Key.wasPressedThisFrame && UnityEngine.InputSystem.Keyboard.current.leftShiftKey.isPressed)
            {
                OnDecorationSelected("TestBackground");
            }
            if (UnityEngine.InputSystem.Keyboard.current.numpad2Key.wasPressedThisFrame)
            {
                OnDecorationSelected("DefaultFrame");
            }
            if (UnityEngine.InputSystem.Keyboard.current.numpad2Key.wasPressedThisFrame && UnityEngine.InputSystem.Keyboard.current.leftShiftKey.isPressed)
            {
                OnDecorationSelected("TestFrame");
            }
            if (UnityEngine.InputSystem.Keyboard.current.numpad3Key.wasPressedThisFrame)
            {
                OnDecorationSelected("DefaultPony");
            }
            if (UnityEngine.InputSystem.Keyboard.current.numpad3Key.wasPressedThisFrame && UnityEngine.InputSystem.Keyboard.current.leftShiftKey.isPressed)
            {
                OnDecorationSelected("TestPony");
            }

            if (UnityEngine.InputSystem.Keyboard.current.numpad9Key.wasPressedThisFrame)
            {
                OnMuralStoppedInteraction();
            }
        }
    }

}
