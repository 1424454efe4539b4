/*
 * Forwards value-up and value-down input to whichever entry the Selectables group reports as
 * current.
 */
using UnityEngine;

public class SelectablesValues : MonoBehaviour
{
    public Selectables selectables;

    public void OnValueUp()
    {
        selectables.current.OnValueUp();
    }

    public void OnValueDown()
    {
        selectables.current.OnValueDown();
    }
}
