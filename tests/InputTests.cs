/*
 * Feeds the Input System's keyboard and virtual gamepads and checks how player input, configurable
 * gamepad mapping, vibration, the keyboard tutorial and key-name prompts respond. AddPad records
 * every pad it creates, so Dispose can remove them. Dispose also releases the keys the tests press
 * and runs one frame, so the release is processed before the base teardown. Remaps go through the
 * private RemapAction method by reflection. PrimaryMap reads the current primary mapping by
 * raising an event that fills the dictionary it carries.
 */
using System.Collections.Generic;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class InputTests : GameTest
    {
        readonly List<Gamepad> pads = new List<Gamepad>();

        Gamepad AddPad()
        {
            Gamepad pad = InputSystem.AddDevice<Gamepad>();
            pads.Add(pad);
            return pad;
        }

        /// <summary>
        /// Presses, runs one frame so the press is read, then releases without another frame. Right
        /// after Tap, queries still see the press frame's down state.
        /// </summary>
        static void Tap(UnityEngine.InputSystem.Controls.ButtonControl button)
        {
            button.Press();
            Frames(1);
            button.Release();
        }

        public override void Dispose()
        {
            pads.ForEach(InputSystem.RemoveDevice);
            // Keyboard.current is shared, so keys held by any test are released here.
            foreach (Key key in new[] { Key.W, Key.D, Key.Space, Key.Enter })
            {
                Keyboard.current[key].Release();
            }
            Frames(1);
            base.Dispose();
        }

        /// <summary>
        /// Creates the "gamepad" data object inactive, with no stored values and an empty onData
        /// event, and activates it once configured. It then adds the gamepad input that reads it.
        /// Calling it again after destroying the first builds input from the same saved data.
        /// </summary>
        static ConfigurableGamepadInput AddConfigurablePad(GameObject parent)
        {
            RootDataObject data = Scenes.Add<RootDataObject>(parent, "GamepadData", false);
            data.key = "gamepad";
            data.keyValues = new DataKeyValue[0];
            data.onData = new UnityEngine.Events.UnityEvent();
            data.gameObject.SetActive(true);
            ConfigurableGamepadInput input = Scenes.Add<ConfigurableGamepadInput>(parent, "ConfigurableGamepadInput");
            input.rootDataObject = data;
            return input;
        }

        static void Remap(ConfigurableGamepadInput input, GamepadAction action, GamepadButtons button)
        {
            // Calls the private remap on the primary map, passing the action, the button and two
            // flags set to true and false.
            typeof(ConfigurableGamepadInput).GetMethod("RemapAction", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(input, new object[] { ConfigurationControlMap.Primary, action, button, true, false });
        }

        static Dictionary<GamepadAction, GamepadButtons> PrimaryMap()
        {
            var primary = new Dictionary<GamepadAction, GamepadButtons>();
            // Only the primary dictionary is returned; the secondary one the event also fills is
            // discarded.
            BaseSystem.Get().eventManager.Raise(new Event_GetGamepadButtonsMap(primary, new Dictionary<GamepadAction, GamepadButtons>()));
            return primary;
        }

        [Fact]
        public void KeyboardKeysReachThePlayersActionsAxisAndEvents()
        {
            PlayerInput input = Scenes.Boot().inputs[0];
            var jumps = new List<bool>();
            Vector3 axis = Vector3.zero;
            input.RegisterButtonEvent(MLPAction.JUMP, down => jumps.Add(down));
            input.RegisterAxisEvent(value => axis = value);

            Keyboard.current.spaceKey.Press();
            Frames(1);
            // Space maps to JUMP. Down holds only on the press frame, the button stays held on
            // later frames, and Up holds on the release frame. The button event fires true and
            // then false.
            Assert.True(input.GetButtonDown(MLPAction.JUMP));
            Assert.True(input.GetButton(MLPAction.JUMP));
            Frames(1);
            Assert.False(input.GetButtonDown(MLPAction.JUMP));
            Assert.True(input.GetButton(MLPAction.JUMP));
            Keyboard.current.spaceKey.Release();
            Frames(1);
            Assert.True(input.GetButtonUp(MLPAction.JUMP));
            Assert.False(input.GetButton(MLPAction.JUMP));
            Assert.Equal(new[] { true, false }, jumps);

            Keyboard.current.wKey.Press();
            Keyboard.current.dKey.Press();
            Frames(1);
            // W plus D gives a diagonal normalized to unit length, (0.7071, 0, 0.7071), compared
            // with a 0.001 tolerance.
            Assert.Equal(new Vector3(0.7071f, 0f, 0.7071f), axis, new Vector3Comparer());
        }

        [Fact]
        public void AllowedActionsAndEnableInputLimitWhatGetsThrough()
        {
            PlayerInput input = Scenes.Boot().inputs[0];
            var interacts = new List<bool>();
            Vector3 axis = Vector3.zero;
            input.RegisterButtonEvent(MLPAction.INTERACT, down => interacts.Add(down));
            input.RegisterAxisEvent(value => axis = value);

            // With only JUMP allowed, Enter (INTERACT) and W must be filtered out, while Space
            // still comes through.
            input.SetAllowedActions(new List<MLPAction> { MLPAction.JUMP });
            Keyboard.current.enterKey.Press();
            Keyboard.current.spaceKey.Press();
            Keyboard.current.wKey.Press();
            Frames(1);
            Assert.False(input.GetButtonDown(MLPAction.INTERACT));
            Assert.True(input.GetButtonDown(MLPAction.JUMP));
            Assert.Equal(Vector3.zero, axis);

            input.ClearAllowedActions();
            // Disabling input must take effect at once, with no frame in between.
            input.EnableInput(false);
            Assert.False(input.GetButton(MLPAction.JUMP));
            input.EnableInput();
            Frames(1);
            // Once re-enabled, the keys still held come through as INTERACT held and a forward
            // axis. No INTERACT event must fire for them.
            Assert.True(input.GetButton(MLPAction.INTERACT));
            Assert.Equal(Vector3.forward, axis);
            Assert.Empty(interacts);
        }

        [Fact]
        public void GamepadButtonsSticksAndDpadReachEachPlayerAndVibrationSetsTheMotors()
        {
            Gamepad pad1 = AddPad();
            Gamepad pad2 = AddPad();
            BaseSystem baseSystem = Scenes.Boot();
            PlayerInput player1 = baseSystem.inputs[0];
            PlayerInput player2 = baseSystem.inputs[1];

            pad2.buttonSouth.Press();
            pad1.dpad.left.Press();
            pad1.rightStick.Set(new Vector2(0f, -1f));
            Frames(1);
            // Pads are added before Boot, and pad2's south button must reach player 2 only.
            Assert.True(player2.GetButtonDown(MLPAction.JUMP));
            Assert.False(player1.GetButton(MLPAction.JUMP));
            Assert.True(player1.GetButtonDown(MLPAction.LEFT));
            // Right stick down maps to Vector3.back. Left stick y = 0.5 maps to z = 0.5 on player
            // 1's inputs[1].
            Assert.Equal(Vector3.back, player1.GetRightAxis());
            pad1.dpad.left.Release();
            pad1.leftStick.Set(new Vector2(0f, 0.5f));
            Frames(1);
            Assert.True(player1.GetButtonUp(MLPAction.LEFT));
            Assert.Equal(new Vector3(0f, 0f, 0.5f), player1.inputs[1].GetAxis());

            // The test expects this call to drive only pad2's low-frequency motor after two
            // frames. Both of pad2's motors must be back at 0 after 0.6 s.
            baseSystem.vibrationHandler.Vibrate(0f, 0.5f, 1, VibrationType.hit);
            Frames(2);
            Assert.True(pad2.lowFrequencyMotorSpeed > 0f);
            Assert.Equal(0f, pad1.lowFrequencyMotorSpeed);
            Seconds(0.6f);
            Assert.Equal(0f, pad2.lowFrequencyMotorSpeed);
            Assert.Equal(0f, pad2.highFrequencyMotorSpeed);
        }

        [Fact]
        public void RemappingSwapsButtonsSavesAndIsLoadedOnANewStart()
        {
            Gamepad pad = AddPad();
            // Seeds the first save slot with a scene and no gamepad settings, so the primary map
            // must start at the ButtonConfiguration defaults.
            PlayerPrefs.SetString("data_0", "{\"mlp\":{\"pscene\":\"TownPark\"}}");
            Scenes.Boot();
            var root = new GameObject("Inputs");
            ConfigurableGamepadInput input = AddConfigurablePad(root);
            var finished = new List<Event_GamepadRemapFinished>();
            BaseSystem.Get().eventManager.Register<Event_GamepadRemapFinished>(finished.Add);
            Assert.Equal(new ButtonConfiguration().currentConfig, PrimaryMap());
            InputSystem.RemoveDevice(pad);
            pads.Remove(pad);
            pad = AddPad();
            Tap(pad.buttonSouth);
            Assert.True(input.GetButtonDown(MLPAction.JUMP));

            // Remapping swaps buttons. Jump takes west, and changeAccount is expected on south,
            // jump's old button. The last finished event must carry the new jump button.
            Remap(input, GamepadAction.jump, GamepadButtons.BUTTONWEST);
            Assert.Equal(GamepadButtons.BUTTONWEST, PrimaryMap()[GamepadAction.jump]);
            Assert.Equal(GamepadButtons.BUTTONSOUTH, PrimaryMap()[GamepadAction.changeAccount]);
            Assert.Equal(GamepadButtons.BUTTONWEST, finished[finished.Count - 1].primaryConfig[GamepadAction.jump]);
            Tap(pad.buttonWest);
            Assert.True(input.GetButtonDown(MLPAction.JUMP));
            Assert.False(input.GetButtonDown(MLPAction.CHANGE_ACCOUNT));

            BaseSystem.Get().eventManager.Raise(new Event_SaveGamepadControls());
            // Saving writes the primary map into the slot's JSON, where jump appears as
            // BUTTONWEST.
            Assert.Contains("\"jump\":\"BUTTONWEST\"", PlayerPrefs.GetString("data_0"));

            Object.Destroy(root);
            Frames(1);
            // A new input built after the old one is destroyed must load jump = west from the
            // saved data.
            ConfigurableGamepadInput restarted = AddConfigurablePad(new GameObject("Inputs"));
            Tap(pad.buttonWest);
            Assert.True(restarted.GetButtonDown(MLPAction.JUMP));
            Assert.Equal(GamepadButtons.BUTTONWEST, PrimaryMap()[GamepadAction.jump]);

            // Reset restores the defaults and raises a finished event with jump back on south.
            BaseSystem.Get().eventManager.Raise(new Event_ResetDefaultGamepadControls());
            Assert.Equal(new ButtonConfiguration().currentConfig, PrimaryMap());
            Assert.Equal(GamepadButtons.BUTTONSOUTH, finished[finished.Count - 1].primaryConfig[GamepadAction.jump]);
        }

        [Fact]
        public void RemappingToAnUnusedButtonLeavesTheOtherActions()
        {
            AddPad();
            Scenes.Boot();
            ConfigurableGamepadInput input = AddConfigurablePad(new GameObject("Inputs"));
            PrimaryMap();

            // The test expects this remap to change only jump, with up keeping J_UP.
            Remap(input, GamepadAction.jump, GamepadButtons.TRIGGERLEFT);

            Dictionary<GamepadAction, GamepadButtons> primary = PrimaryMap();
            Assert.Equal(GamepadButtons.TRIGGERLEFT, primary[GamepadAction.jump]);
            Assert.Equal(GamepadButtons.J_UP, primary[GamepadAction.up]);
        }

        [Fact]
        public void TheKeyboardTutorialShowsTheKeyOfTheAction()
        {
            Scenes.Boot();
            Frames(1);
            StadiaKeyboardTutorialController tutorial = new GameObject("KeyboardTutorial").AddComponent<StadiaKeyboardTutorialController>();
            tutorial.key = new GameObject("Key");
            tutorial.keyText = tutorial.key.AddComponent<UnityEngine.UI.Text>();
            tutorial.enter = new GameObject("Enter");
            tutorial.space = new GameObject("Space");
            tutorial.spaceText = tutorial.space.AddComponent<UnityEngine.UI.Text>();
            tutorial.arrowButton = new GameObject("Arrows");
            tutorial.multiButton = new GameObject("Multi");

            // Jump must show the space-key graphic. Rollerblades must show the single-key graphic
            // labelled "Y".
            tutorial.ShowAnimation((int)StadiaTutorialController.StadiaControllersAnimationTable.jump);
            Assert.True(tutorial.space.activeSelf);
            Assert.False(tutorial.key.activeSelf);

            tutorial.ShowAnimation((int)StadiaTutorialController.StadiaControllersAnimationTable.rollerblades);
            Assert.False(tutorial.space.activeSelf);
            Assert.True(tutorial.key.activeSelf);
            Assert.Equal("Y", tutorial.keyText.text);
        }

        [Fact]
        public void KeyPromptsShowEachKeysOwnName()
        {
            // Key names come back in readable form, so LeftArrow becomes "Left Arrow".
            Assert.Equal("Escape", ConfigurableKeyboardInput.GetCorrectKey(Key.Escape));
            Assert.Equal("Left Arrow", ConfigurableKeyboardInput.GetCorrectKey(Key.LeftArrow));
            Assert.Equal("Space", ConfigurableKeyboardInput.GetCorrectKey(Key.Space));
        }

        /// <summary>
        /// Compares vectors within 0.001. GetHashCode returns 0 so that vectors counted equal
        /// within the tolerance never hash apart and Equals alone decides.
        /// </summary>
        class Vector3Comparer : IEqualityComparer<Vector3>
        {
            public bool Equals(Vector3 a, Vector3 b) => (a - b).magnitude < 0.001f;

            public int GetHashCode(Vector3 v) => 0;
        }
    }
}
