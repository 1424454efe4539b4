/*
 * Moves the selection along the current entry's neighbour links. A missing link makes SetSelection
 * ignore the move, and each move plays the select sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;

public class SelectablesNavigation : MonoBehaviour
{
    public Selectables selectables;

    public void SelectUp() {
        selectables.SetSelection(selectables.current.nextUp, false, false);
    }
    public void SelectDown() {
        selectables.SetSelection(selectables.current.nextDown, false, false);
    }
    public void SelectLeft() {
        selectables.SetSelection(selectables.current.nextLeft, false, false);
    }
    public void SelectRight() {
        selectables.SetSelection(selectables.current.nextRight, false, false);
    }
}
