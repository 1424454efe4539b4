/*
 * Tracks whether interaction input is accepted and shows or hides a world-space indicator with an
 * optional quest icon. The input flag and the visibility change independently; Hide clears both.
 */
using UnityEngine;

public class InteractableIndicator : MonoBehaviour
{
    public GameObject gui3DParentA;
    public GameObject questIcon;

    private bool inputEnabled;

    public void EnableInput()
    {
        inputEnabled = true;
    }

    public void DisableInput()
    {
        inputEnabled = false;
    }

    public bool IsInputEnabled()
    {
        return inputEnabled;
    }

    public void EnableVisible(bool questInteraction)
    {
        gui3DParentA.SetActive(true);
        // The quest icon may be unassigned. When it is present, it is shown only for quest
        // interactions.
        if (questIcon)
        {
            questIcon.SetActive(questInteraction);
        }
    }

    public void DisableVisible()
    {
        gui3DParentA.SetActive(false);
    }

    public void Hide()
    {
        DisableInput();
        DisableVisible();
    }
}
