// Stand-in of the InControl gamepad device layer: the list of attached devices and its update. A
// plain stand-in written for this project from the game's calls. No device is ever found on the
// machine; a test or the host attaches one with AttachDevice and removes it with DetachDevice
// (stand-in only), which raise OnDeviceAttached / OnDeviceDetached at once.
//
// When values change: InputDevice.SetControl only keeps a fed value. InputManager.Update (which
// the game calls once a frame, before it reads the pads) makes the values fed since the previous
// Update current, and marks HasChanged on each control whose value that Update changed. So a
// button fed 1 reads pressed with HasChanged true after the next Update, and HasChanged false
// after the one after it, until it is fed another value.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public static class InputManager
    {
        private static readonly List<InputDevice> sDevices = new List<InputDevice>();
        private static readonly ReadOnlyCollection<InputDevice> sReadOnlyDevices = sDevices.AsReadOnly();

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        /// <summary>The attached devices, in the order they were attached.</summary>
        public static ReadOnlyCollection<InputDevice> Devices
        {
            get { return sReadOnlyDevices; }
        }

        /// <summary>Nothing to prepare: there are no drivers, and devices attached before stay attached.</summary>
        public static void Setup()
        {
        }

        /// <summary>Makes the values fed to each attached device current (see the top of this file).</summary>
        public static void Update()
        {
            foreach (InputDevice device in sDevices.ToArray())
            {
                device.Commit();
            }
        }

        /// <summary>Stand-in only: attaches a device and raises OnDeviceAttached. A device already attached is left as it is.</summary>
        public static void AttachDevice(InputDevice device)
        {
            if (device == null || sDevices.Contains(device))
            {
                return;
            }
            sDevices.Add(device);
            Action<InputDevice> handler = OnDeviceAttached;
            if (handler != null)
            {
                handler(device);
            }
        }

        /// <summary>Stand-in only: detaches a device and raises OnDeviceDetached. A device not attached is ignored.</summary>
        public static void DetachDevice(InputDevice device)
        {
            if (!sDevices.Remove(device))
            {
                return;
            }
            Action<InputDevice> handler = OnDeviceDetached;
            if (handler != null)
            {
                handler(device);
            }
        }

        /// <summary>Stand-in only: forgets every device and every event handler, without raising events (for a fresh test).</summary>
        public static void ResetStandIn()
        {
            sDevices.Clear();
            OnDeviceAttached = null;
            OnDeviceDetached = null;
        }
    }
}
