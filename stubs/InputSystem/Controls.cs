// Stand-in for the Input System's controls (buttons, keys, sticks, d-pad): the host sets their values, which the game reads from the next frame on.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        const float PressPoint = 0.5f;

        float _value;
        float _previous;
        int _changedFrame = -1;
        float _pending;
        int _pendingFrame = -1;

        public bool isPressed => ReadValue() >= PressPoint;

        public bool wasPressedThisFrame => ChangedThisFrame() && _value >= PressPoint && _previous < PressPoint;

        public bool wasReleasedThisFrame => ChangedThisFrame() && _value < PressPoint && _previous >= PressPoint;

        public override float ReadValue()
        {
            Sync();
            return _value;
        }

        public void Press()
        {
            Set(1f);
        }

        public void Release()
        {
            Set(0f);
        }

        /// <summary>
        /// The Input System's ButtonControl has no Set, Press or Release methods; its state changes
        /// only through input events.
        /// </summary>
        public void Set(float value)
        {
            Sync();
            _pending = value;
            _pendingFrame = Time.frameCount + 1;
            owner?.MakeCurrent();
        }

        bool ChangedThisFrame()
        {
            Sync();
            return _changedFrame == Time.frameCount;
        }

        void Sync()
        {
            int frame = Time.frameCount;
            if (_changedFrame > frame)
            {
                _changedFrame = -1;
            }
            if (_pendingFrame > frame + 1)
            {
                _pendingFrame = frame + 1;
            }
            if (_pendingFrame >= 0 && _pendingFrame <= frame)
            {
                _previous = _value;
                _value = _pending;
                _changedFrame = _pendingFrame;
                _pendingFrame = -1;
            }
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class StickControl : InputControl<Vector2>
    {
        public ButtonControl up { get; } = new ButtonControl { name = "up" };
        public ButtonControl down { get; } = new ButtonControl { name = "down" };
        public ButtonControl left { get; } = new ButtonControl { name = "left" };
        public ButtonControl right { get; } = new ButtonControl { name = "right" };

        internal void Own(InputDevice device)
        {
            owner = up.owner = down.owner = left.owner = right.owner = device;
        }

        public override Vector2 ReadValue()
        {
            // The value is built from four clamped direction buttons with no deadzone processing,
            // unlike the Input System's gamepad sticks, which apply a stick deadzone by default.
            return new Vector2(right.ReadValue() - left.ReadValue(), up.ReadValue() - down.ReadValue());
        }

        public void Set(Vector2 value)
        {
            up.Set(Mathf.Clamp01(value.y));
            down.Set(Mathf.Clamp01(-value.y));
            left.Set(Mathf.Clamp01(-value.x));
            right.Set(Mathf.Clamp01(value.x));
        }
    }

    public class DpadControl : InputControl<Vector2>
    {
        public ButtonControl up { get; } = new ButtonControl { name = "up" };
        public ButtonControl down { get; } = new ButtonControl { name = "down" };
        public ButtonControl left { get; } = new ButtonControl { name = "left" };
        public ButtonControl right { get; } = new ButtonControl { name = "right" };

        internal void Own(InputDevice device)
        {
            owner = up.owner = down.owner = left.owner = right.owner = device;
        }

        public override Vector2 ReadValue()
        {
            var value = new Vector2((right.isPressed ? 1f : 0f) - (left.isPressed ? 1f : 0f), (up.isPressed ? 1f : 0f) - (down.isPressed ? 1f : 0f));
            return value.x != 0f && value.y != 0f ? value.normalized : value;
        }
    }
}
