// Stand-in for the Input System's Gamepad: buttons, triggers, d-pad and sticks the host presses, and the rumble speeds the game sets.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Gamepad : InputDevice
    {
        static readonly List<Gamepad> _gamepads = new List<Gamepad>();

        public static Gamepad current { get; private set; }

        public static ReadOnlyArray<Gamepad> all => new ReadOnlyArray<Gamepad>(_gamepads.ToArray());

        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }
        public DpadControl dpad { get; } = new DpadControl { name = "dpad" };
        public StickControl leftStick { get; } = new StickControl { name = "leftStick" };
        public StickControl rightStick { get; } = new StickControl { name = "rightStick" };

        public float lowFrequencyMotorSpeed { get; private set; }
        public float highFrequencyMotorSpeed { get; private set; }

        public Gamepad()
        {
            buttonSouth = Button("buttonSouth");
            buttonNorth = Button("buttonNorth");
            buttonEast = Button("buttonEast");
            buttonWest = Button("buttonWest");
            startButton = Button("start");
            selectButton = Button("select");
            leftShoulder = Button("leftShoulder");
            rightShoulder = Button("rightShoulder");
            leftTrigger = Button("leftTrigger");
            rightTrigger = Button("rightTrigger");
            leftStickButton = Button("leftStickPress");
            rightStickButton = Button("rightStickPress");
            dpad.Own(this);
            leftStick.Own(this);
            rightStick.Own(this);
        }

        ButtonControl Button(string controlName)
        {
            return new ButtonControl { name = controlName, owner = this };
        }

        /// <summary>
        /// This stub only stores the clamped speeds for the host to read back; the Input System's
        /// Gamepad sends a rumble command to the device and does not expose these speeds as public
        /// properties.
        /// </summary>
        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            lowFrequencyMotorSpeed = Mathf.Clamp01(lowFrequency);
            highFrequencyMotorSpeed = Mathf.Clamp01(highFrequency);
        }

        public override void MakeCurrent()
        {
            if (added)
            {
                current = this;
            }
        }

        protected override void OnAdded()
        {
            _gamepads.Add(this);
        }

        protected override void OnRemoved()
        {
            if (current == this)
            {
                current = null;
            }
            _gamepads.Remove(this);
        }
    }
}
