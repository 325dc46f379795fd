// Stand-in of the InControl gamepad device layer: one gamepad. A plain stand-in written for this
// project from the game's calls. No real device is ever found; a test or the host makes one with
// `new InputDevice(name)`, attaches it with InputManager.AttachDevice and feeds its buttons and
// sticks with SetControl (both stand-in only). What was fed is read after the next
// InputManager.Update (see InputManager.cs).
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        private readonly Dictionary<InputControlType, InputControl> mControls = new Dictionary<InputControlType, InputControl>();

        /// <summary>Stand-in only: a device with the given name; isKnown false stands for a device with no known layout.</summary>
        public InputDevice(string name, bool isKnown = true)
        {
            Name = name;
            IsKnown = isKnown;
            foreach (InputControlType type in System.Enum.GetValues(typeof(InputControlType)))
            {
                mControls[type] = new InputControl(type);
            }
        }

        public string Name { get; private set; }

        /// <summary>Whether the device's layout is known (the game uses only known devices).</summary>
        public bool IsKnown { get; private set; }

        public InputControl Action1 { get { return mControls[InputControlType.Action1]; } }
        public InputControl Action2 { get { return mControls[InputControlType.Action2]; } }
        public InputControl Action3 { get { return mControls[InputControlType.Action3]; } }
        public InputControl Action4 { get { return mControls[InputControlType.Action4]; } }
        public InputControl LeftBumper { get { return mControls[InputControlType.LeftBumper]; } }
        public InputControl RightBumper { get { return mControls[InputControlType.RightBumper]; } }
        public InputControl LeftTrigger { get { return mControls[InputControlType.LeftTrigger]; } }
        public InputControl RightTrigger { get { return mControls[InputControlType.RightTrigger]; } }
        public InputControl LeftStickButton { get { return mControls[InputControlType.LeftStickButton]; } }
        public InputControl RightStickButton { get { return mControls[InputControlType.RightStickButton]; } }
        public InputControl LeftStickX { get { return mControls[InputControlType.LeftStickX]; } }
        public InputControl LeftStickY { get { return mControls[InputControlType.LeftStickY]; } }
        public InputControl RightStickX { get { return mControls[InputControlType.RightStickX]; } }
        public InputControl RightStickY { get { return mControls[InputControlType.RightStickY]; } }
        public InputControl DPadX { get { return mControls[InputControlType.DPadX]; } }
        public InputControl DPadY { get { return mControls[InputControlType.DPadY]; } }

        public Vector2 LeftStickVector { get { return new Vector2(LeftStickX.Value, LeftStickY.Value); } }
        public Vector2 RightStickVector { get { return new Vector2(RightStickX.Value, RightStickY.Value); } }
        public Vector2 DPadVector { get { return new Vector2(DPadX.Value, DPadY.Value); } }

        /// <summary>
        /// Stand-in only: feeds a control. A button takes 1 (pressed) or 0 (released), a stick or
        /// d-pad axis -1..1, a trigger 0..1. The value is read after the next InputManager.Update.
        /// </summary>
        public void SetControl(InputControlType control, float value)
        {
            mControls[control].Feed(value);
        }

        internal void Commit()
        {
            foreach (InputControl control in mControls.Values)
            {
                control.Commit();
            }
        }
    }
}
