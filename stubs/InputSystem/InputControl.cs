// Stand-in for the Input System's InputControl and InputControl<TValue>: a named control of a device whose value the host sets.
namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        string _displayName;

        internal InputDevice owner;

        public string name { get; internal set; }

        public string displayName
        {
            get => _displayName ?? name;
            internal set => _displayName = value;
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
    }
}
