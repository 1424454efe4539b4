// Stand-in for the Input System's InputDevice: a device with an id given when InputSystem.AddDevice adds it.
namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        internal bool added;

        public int deviceId { get; internal set; }

        public InputDevice()
        {
            name = GetType().Name;
        }

        public virtual void MakeCurrent()
        {
        }

        protected virtual void OnAdded()
        {
        }

        protected virtual void OnRemoved()
        {
        }

        internal void NotifyAdded()
        {
            added = true;
            OnAdded();
            MakeCurrent();
        }

        internal void NotifyRemoved()
        {
            added = false;
            OnRemoved();
        }
    }
}
