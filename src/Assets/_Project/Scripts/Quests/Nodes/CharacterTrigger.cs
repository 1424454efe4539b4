/*
 * Relays trigger enter and exit events only for colliders carrying a CharacterCollider, passing
 * that collider's character and this trigger's own GameObject.
 */
using UnityEngine;

public class CharacterTrigger : MonoBehaviour
{
    /// <summary>
    /// Empty lambdas as defaults let both events be invoked without null checks when nobody has
    /// subscribed.
    /// </summary>
    public System.Action<GameObject, GameObject> onCharacterEnter = (a, b) => {};
    public System.Action<GameObject, GameObject> onCharacterExit = (a, b) => {};

    private void OnTriggerEnter(Collider other)
    {
        CharacterCollider characterCollider = other.GetComponent<CharacterCollider>();
        if(characterCollider)
        {
            onCharacterEnter(characterCollider.character, gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        CharacterCollider characterCollider = other.GetComponent<CharacterCollider>();
        if (characterCollider)
        {
            onCharacterExit(characterCollider.character, gameObject);
        }
    }
}
