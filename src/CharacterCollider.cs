/*
 * Holds only an inspector-assigned reference to a character game object.
 */
using UnityEngine;

public class CharacterCollider : MonoBehaviour
{
    public GameObject character;
}
