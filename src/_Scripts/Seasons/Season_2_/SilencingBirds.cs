/*
 * Stops the bird audio when a character whose MLPCharacter code is "SN" enters the trigger and
 * plays it again when that character leaves; other characters do not affect it.
 */
using UnityEngine;

public class SilencingBirds : MonoBehaviour
{
    public AudioSource audioSource;
    public CharacterTrigger trigger;

    private void Awake()
    {
        trigger.onCharacterEnter += DisablingSounds;
        trigger.onCharacterExit += EnablingSounds;
    }

    private void EnablingSounds(GameObject character, GameObject trigger)
    {
        // Any object reported by the trigger must carry an MLPCharacter component, because its
        // code is read without a check.
        if(character.GetComponent<MLPCharacter>().code == "SN")
        {
            audioSource.Play();
        }
    }

    private void DisablingSounds(GameObject character, GameObject trigger)
    {
        if (character.GetComponent<MLPCharacter>().code == "SN")
        {
            audioSource.Stop();
        }
    }


    private void OnDestroy()
    {
        trigger.onCharacterEnter -= DisablingSounds;
        trigger.onCharacterExit -= EnablingSounds;
    }
}
