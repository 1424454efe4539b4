/*
 * Starts the character's Alicorn body state in the configured mode and, once its callback sets a
 * flag, reports step completion from Update.
 */
using UnityEngine;

public class AlicorningNode : GameNode
{
    public Character.AlicorningMode mode;

    private bool done;

    private void OnEnable()
    {
        GetCharacter().bodyController.states.Alicorn(OnWaiting, mode);
    }

    private void OnDisable()
    {
        done = false;
    }

    private void OnWaiting()
    {
        done = true;
    }

    private void Update()
    {
        if (done)
        {
            onStepDone(this);
        }
    }
}
