/*
 * Completes the step when CheckHole is called with the configured bunnyHole object.
 */
using UnityEngine;

public class BunnyUsesHoleNode : GameNode
{
    [SerializeField] private GameObject bunnyHole;

    public void CheckHole(GameObject hole)
    {
        if(hole == bunnyHole)
        {
            onStepDone(this);
        }
    }
}
