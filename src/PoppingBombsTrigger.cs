/*
 * Starts a PoppingBombs throw either when a character enters the trigger or when the U key is
 * pressed. In both cases it moves the thrower to the character, points it at the character's
 * rigidbody, arms it and plays the clip through the shared audio channel.
 */
using Fenmetro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

public class PoppingBombsTrigger : MonoBehaviour
{
	public PoppingBombs poppingBombs;
	public CharacterTrigger characterTrigger;
    public GameObject characterObject;
    public AudioClip clip;

    void OnEnable() 
    {
        // Paired with the removal in OnDisable so a disabled trigger stops reacting.
        characterTrigger.onCharacterEnter += OnCharacterEnter;
    }

    void OnDisable() 
    {
        characterTrigger.onCharacterEnter -= OnCharacterEnter;
    }

    void OnCharacterEnter(GameObject characterObject, GameObject other)
    {
        // Position and followingObject must be set before PopBombs, because PopBomb reads both on
        // later Update frames.
        poppingBombs.transform.position = characterObject.transform.position;

        poppingBombs.followingObject = characterObject.GetComponent<Rigidbody>();
        poppingBombs.PopBombs();

        // Play sound
        Fenmetro.NonPersistentSingleton<BaseSystem>.Get().audioClipChannel.Play(clip);
    }

    void Update() 
    {
        // Keyboard.current is null when no keyboard is present. The key path uses the assigned
        // characterObject field instead of a triggering object.
        if (Keyboard.current != null && Keyboard.current.uKey.wasPressedThisFrame)
        {
            poppingBombs.transform.position = characterObject.transform.position;

            poppingBombs.followingObject = characterObject.GetComponent<Rigidbody>();
            poppingBombs.PopBombs();

            // Play sound
            Fenmetro.NonPersistentSingleton<BaseSystem>.Get().audioClipChannel.Play(clip);
        }
    }
}
