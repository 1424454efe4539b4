/*
 * Opens or closes one exit by hiding or showing its entrance object and switching a collider's
 * layer.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;


public class ExitPosition : MonoBehaviour
{
    [SerializeField]
    HerdingMinigames_Positions position;
    public GameObject entrance;
    public Collider collider;

    public HerdingMinigames_Positions Position => position;

    public void SetOpen(bool open)
    {
        entrance.SetActive(!open);

        // When open, the collider moves onto the MinigameBarrier layer. When closed, it moves back
        // to Default.
        if (open)
        {
            collider.gameObject.layer = LayerMask.NameToLayer("MinigameBarrier");
        }
        else
        {
            collider.gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }
}
