/*
 * Breaks the assigned pinata whenever the kicking node reports a kick, passing the kicking
 * character's body; it listens only while this component is enabled.
 */
using UnityEngine;

public class InteractableKickingPinata : MonoBehaviour
{
    public KickingNode kickingNode;
    public Transform spawnPoint;
    public Pinata pinata;
    public AudioSource audioSource;

    private void OnEnable()
    {
        kickingNode.onKick += OnKick;
    }

    private void OnDisable()
    {
        kickingNode.onKick -= OnKick;
    }

    private void OnKick()
    {
        MLPCharacter sunny = kickingNode.GetCharacter();
        pinata.BreakPinata(sunny.bodyController.body);
    }

}
