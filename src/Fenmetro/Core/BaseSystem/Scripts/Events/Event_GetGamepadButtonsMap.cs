/*
 * Event that carries two action-to-button dictionaries, primary and secondary, which a raiser
 * passes in for handlers to fill or read.
 */
using System.Collections.Generic;

  public class Event_GetGamepadButtonsMap: IEvent
    {
        public Dictionary<GamepadAction, GamepadButtons> primaryConfig;
        public Dictionary<GamepadAction, GamepadButtons> secondaryConfig;

        public Event_GetGamepadButtonsMap(Dictionary<GamepadAction, GamepadButtons> primaryConfig, Dictionary<GamepadAction, GamepadButtons> secondaryConfig)
        {
            this.primaryConfig = primaryConfig;
            this.secondaryConfig = secondaryConfig;
        }
    }
