/*
 * Bundles a character's component references and tracks where it is steered. Start subscribes to
 * the input's axis event, each event converts the axis through the input converter into
 * inputDirection, and OnDestroy unsubscribes the same handler.
 */
using UnityEngine;

public class MLPCharacter : MonoBehaviour
{
    public BodyController bodyController;
    public BuiltinProps builtinProps;
    public MLPCustomization customization;
    public PlayerInput input;
    public InputConverter inputConverter;
    public Transform cameraTarget;
    public Transform shimmerwingSpawn;
    public CharacterVSFX characterVSFX;
    public SpeakerCharacter speakerCharacter;
    public string code = "SN";
    public Vector3 inputDirection;
    public Vector3 lastDirection; // Last input != Vector.zero

    private void Start()
    {
        // Without an input component, no axis events arrive and both directions keep their default
        // values.
        if (null != input)
        {
            input.RegisterAxisEvent(OnAxisEvent);
        }
    }

    private void OnDestroy()
    {
        if (null != input)
        {
            input.UnregisterAxisEvent(OnAxisEvent);
        }
    }

    private void OnAxisEvent(Vector3 axis)
    {
        inputDirection = inputConverter.Convert(axis);

        // lastDirection follows only nonzero input, and only in these five states, so in any other
        // state it keeps its earlier value.
        if (bodyController.states.current is Character.Walking || bodyController.states.current is Character.Flying || bodyController.states.current is Character.TakingOff || bodyController.states.current is Character.Jumping || bodyController.states.current is Character.Idling)
        {
            if (0.0f < inputDirection.magnitude)
            {
                lastDirection = inputDirection;
            }
        }
    }
}
