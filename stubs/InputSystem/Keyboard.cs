// Stand-in for the Input System's Keyboard and Key: a keyboard is there from the start, and its keys are pressed by the host.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None = 0,
        Space = 1,
        Enter = 2,
        A = 15,
        D = 18,
        E = 19,
        Q = 31,
        S = 33,
        U = 35,
        W = 37,
        X = 38,
        Y = 39,
        LeftShift = 51,
        Escape = 60,
        LeftArrow = 61,
        RightArrow = 62,
        UpArrow = 63,
        DownArrow = 64,
        Numpad1 = 85,
        Numpad2 = 86,
        Numpad3 = 87,
        Numpad9 = 93
    }

    public class Keyboard : InputDevice
    {
        readonly Dictionary<Key, KeyControl> _keys = new Dictionary<Key, KeyControl>();

        public static Keyboard current { get; private set; }

        /// <summary>
        /// This stub adds a keyboard the first time the type is used; in the Input System keyboards
        /// come from connected hardware, and there may be none.
        /// </summary>
        static Keyboard()
        {
            InputSystem.AddDevice<Keyboard>();
        }

        public Keyboard()
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key != Key.None)
                {
                    string keyName = key.ToString();
                    // Display names here come from the enum name, so LeftShift gives "Left Shift"
                    // and Numpad1 gives "Numpad 1"; the Input System takes key display names from
                    // the current keyboard layout.
                    _keys[key] = new KeyControl { name = char.ToLowerInvariant(keyName[0]) + keyName.Substring(1), displayName = Spaced(keyName), owner = this };
                }
            }
        }

        static string Spaced(string keyName)
        {
            var text = new StringBuilder();
            for (int i = 0; i < keyName.Length; i++)
            {
                char c = keyName[i];
                if (i > 0 && (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(keyName[i - 1]))))
                {
                    text.Append(' ');
                }
                text.Append(c);
            }
            return text.ToString();
        }

        public KeyControl this[Key key]
        {
            get
            {
                if (!_keys.TryGetValue(key, out KeyControl control))
                {
                    throw new ArgumentOutOfRangeException(nameof(key));
                }
                return control;
            }
        }

        public KeyControl spaceKey => this[Key.Space];
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl aKey => this[Key.A];
        public KeyControl dKey => this[Key.D];
        public KeyControl eKey => this[Key.E];
        public KeyControl qKey => this[Key.Q];
        public KeyControl sKey => this[Key.S];
        public KeyControl uKey => this[Key.U];
        public KeyControl wKey => this[Key.W];
        public KeyControl yKey => this[Key.Y];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl numpad1Key => this[Key.Numpad1];
        public KeyControl numpad2Key => this[Key.Numpad2];
        public KeyControl numpad3Key => this[Key.Numpad3];
        public KeyControl numpad9Key => this[Key.Numpad9];

        public override void MakeCurrent()
        {
            if (added)
            {
                current = this;
            }
        }

        protected override void OnRemoved()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
