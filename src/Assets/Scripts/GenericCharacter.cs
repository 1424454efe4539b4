/*
 * Defines an empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class GenericCharacter : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
