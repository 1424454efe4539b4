/*
 * Lets the player toggle rollerblades with the equipment button and mirrors the rollerblade state
 * on a wheel animator. Awake subscribes to the character's OnRollersEnabled event and OnDestroy
 * removes the handler.
 */
using Fenmetro;
using UnityEngine;

public class RollersUI : GameNode
{
    public Animator animatorController;
    public Animator wheelAnimatorController;
    public Animator buttonAnimatorController;
    public float equipCoolDown = 1.5f;
    private float lastEquipedTime;

    private void Awake() {
        var character = GetCharacter();
        character.builtinProps.OnRollersEnabled += OnRollersEnabled;
    }

    void OnDestroy()
    {
        var character = GetCharacter();
        character.builtinProps.OnRollersEnabled -= OnRollersEnabled;
    }

    void Update()
    {
        var character = GetCharacter();
        if (character.input.GetButtonDown(MLPAction.EQUIPMENT))
        {
            // The cast assumes the body controller currently holds exploration states.
            var explorationState = (Character.ExplorationStates)character.bodyController.states;
            var currentState = explorationState.current;
            var idleState = explorationState.idling;
            var walkState = explorationState.walking;
			
            // A toggle needs the character to be idling, or walking while the animator's "in" flag
            // is set, and at least equipCoolDown seconds since the last toggle. For example, after
            // a toggle at 10.0 with a cooldown of 1.5, the next is allowed at 11.5.
            if ((currentState == idleState || (currentState == walkState && animatorController.GetBool("in"))) && equipCoolDown <= Time.time - lastEquipedTime) {
                lastEquipedTime = Time.time;
                character.builtinProps.ToggleRollerblades();
                buttonAnimatorController.SetTrigger("press");
            }
        }
    }

    private void OnRollersEnabled(bool enabled)
    {
        wheelAnimatorController.SetBool("rollerblades", enabled);
    }
}
