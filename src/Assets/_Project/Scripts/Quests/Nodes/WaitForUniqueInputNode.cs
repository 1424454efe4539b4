/*
 * Restricts one player's input to the required actions and completes once any of them is pressed.
 * With an empty list, input is disabled entirely and no press can end the step. Restrictions are
 * lifted both on the press and in OnDisable.
 */
using Fenmetro;
using System.Collections.Generic;

public class WaitForUniqueInputNode : GameNode
{
    public List<MLPAction> requiredInput;
    public int playerIndex = 0;
    private PlayerInput input;
    private bool done = false;
    private bool reported;

    private void OnEnable()
    {
        BaseSystem baseSystem = NonPersistentSingleton<BaseSystem>.Get();
        input = baseSystem.inputs[playerIndex];
        done = false;
        reported = false;

        if (requiredInput.Count > 0)
        {
            input.SetAllowedActions(requiredInput);
        }
        else
        {
            input.EnableInput(false);
        }
    }

    private void OnDisable()
    {
        input.ClearAllowedActions();
        input.EnableInput();
    }

    private void Update()
    {
        if(done)
        {
            // The reported flag keeps completion from being signalled more than once per enable.
            if (!reported)
            {
                reported = true;
                onStepDone(this);
            }
        }
        else
        {
            foreach (MLPAction action in requiredInput)
            {
                if (input.GetButtonDown(action))
                {
                    input.ClearAllowedActions();
                    input.EnableInput();
                    done = true;
                    break;
                }
            }
        }
    }
}
