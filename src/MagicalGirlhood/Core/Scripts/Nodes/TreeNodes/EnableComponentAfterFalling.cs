/*
 * Once the linked FallingObject finishes falling, sets enabled to value on every listed behaviour,
 * so the same component can switch things on or off.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnableComponentAfterFalling : MonoBehaviour
{
    public FallingObject fallingObject;
    public List<MonoBehaviour> components = new List<MonoBehaviour>();
    public bool value = true;

    private void OnEnable()
    {
        fallingObject.onFinishFalling += ActivateObjects;
    }

    private void OnDisable()
    {
        fallingObject.onFinishFalling -= ActivateObjects;
    }

    private void ActivateObjects()
    {
        foreach(MonoBehaviour component in components)
        {
            component.enabled = value;
        }
    }
}
