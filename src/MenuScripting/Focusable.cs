using Fenmetro;
using UnityEngine;

/// <summary>
/// Base for menu screens; the static field tracks the one instance receiving button events.
/// </summary>
public class Focusable : MonoBehaviour
{
    //---STATICS
    public static Focusable focusable;

    //---ATTRIBUTES
    public PlayerInput input;

    //---METHODS
    //Starts a focused mode
    public virtual void Focus()
    {

        Blur(); //We make sure we remove the focusable class of the last screen

        //We create a delay of 1 frame to ensure the class is focused correctly
        BaseSystem.Get().asyncUtils.DoNextFrame(() => {

            //We register the buttons on the first input
            BaseSystem baseSystem = BaseSystem.Get();
            // Always the first input; Blur reads inputs[0] too, so both must use the same index or
            // handlers stay registered.
            input = baseSystem.inputs[0];
            input.RegisterButtonEvent(MLPAction.UP, OnUp);
            input.RegisterButtonEvent(MLPAction.DOWN, OnDown);
            input.RegisterButtonEvent(MLPAction.LEFT, OnLeft);
            input.RegisterButtonEvent(MLPAction.RIGHT, OnRight);
            input.RegisterButtonEvent(MLPAction.SELECT, OnSelect);
            input.RegisterButtonEvent(MLPAction.BACK, OnBack);
            input.RegisterButtonEvent(MLPAction.PAUSE, OnPause);
            input.RegisterButtonEvent(MLPAction.DELETE_ITEM, OnDelete);
            // Set only after registering, so a Blur before the next frame leaves this instance
            // untouched.
            focusable = this;
        });
    }

    //Removes the focused mode
    public static void Blur()
    {
        // Casting to object skips Unity's overloaded null check, so a focusable whose object was
        // destroyed still gets its handlers removed.
        if (null != (object)focusable)
        {
            //We unregister all events to clear the managment of the buttons
            PlayerInput input = BaseSystem.Get().inputs[0];
            // Each delegate is built from the same instance and method used at registration, so it
            // compares equal to the registered one.
            input.UnregisterButtonEvent(MLPAction.UP, focusable.OnUp);
            input.UnregisterButtonEvent(MLPAction.DOWN, focusable.OnDown);
            input.UnregisterButtonEvent(MLPAction.LEFT, focusable.OnLeft);
            input.UnregisterButtonEvent(MLPAction.RIGHT, focusable.OnRight);
            input.UnregisterButtonEvent(MLPAction.SELECT, focusable.OnSelect);
            input.UnregisterButtonEvent(MLPAction.BACK, focusable.OnBack);
            input.UnregisterButtonEvent(MLPAction.PAUSE, focusable.OnPause);
            input.UnregisterButtonEvent(MLPAction.DELETE_ITEM, focusable.OnDelete);
            focusable.input = null;
        }
    }

    //---CALLBACKS
    //Reacts to the action OnUp
    protected virtual void OnUp(bool down)
    {

    }

    //Reacts to the action OnDown
    protected virtual void OnDown(bool down)
    {

    }


    //Reacts to the action OnLeft
    protected virtual void OnLeft(bool down)
    {

    }

    //Reacts to the action OnRight
    protected virtual void OnRight(bool down)
    {

    }

    //Reacts to the action OnSelect
    protected virtual void OnSelect(bool down)
    {

    }


    //Reacts to the action OnBack
    protected virtual void OnBack(bool down)
    {

    }

    //Reacts to the action OnPause
    protected virtual void OnPause(bool down)
    {

    }

    //Reacts to the action OnDelete
    protected virtual void OnDelete(bool down)
    {

    }
}
