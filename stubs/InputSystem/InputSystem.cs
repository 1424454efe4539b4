// Stand-in for the Input System's InputSystem: the host adds and removes devices, as Unity does when they are plugged in or out.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly List<InputDevice> _devices = new List<InputDevice>();
        static int _nextDeviceId = 1;

        public static TDevice AddDevice<TDevice>() where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            device.deviceId = _nextDeviceId++;
            _devices.Add(device);
            device.NotifyAdded();
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            // A null device throws InvalidOperationException here; the Input System throws
            // ArgumentNullException.
            if (!_devices.Remove(device))
            {
                throw new InvalidOperationException("Device '" + device?.name + "' has not been added to the system");
            }
            device.NotifyRemoved();
        }
    }
}
