/*
 * On enable, sets the animator's NotCollected flag to the opposite of the table's collected state,
 * or to true when no table is assigned.
 */
using UnityEngine;

public class UnicyclingTableAwakingManager : MonoBehaviour
{

    public Animator animatorController;

    public UnicyclingTable tableController;

    public void OnEnable()
    {
        if (tableController != null)
        {
            animatorController.SetBool("NotCollected", !tableController.collected);
        }
        else
        {
            animatorController.SetBool("NotCollected", true);
        }
    }
}
