// Stand-in of the InControl gamepad device layer: one button or axis of a device. A plain stand-in
// written for this project from the game's calls. It reads what was fed to it through
// InputDevice.SetControl (stand-in only), as of the last InputManager.Update: Value is the value
// fed before that update, and HasChanged tells whether that update changed it.
namespace InControl
{
    public class InputControl
    {
        private float mPending;

        internal InputControl(InputControlType target)
        {
            Target = target;
        }

        /// <summary>Which control of the device this is.</summary>
        public InputControlType Target { get; private set; }

        /// <summary>The value as of the last InputManager.Update: 0 or 1 for a button, -1..1 for a stick axis, 0..1 for a trigger.</summary>
        public float Value { get; private set; }

        /// <summary>True when the last InputManager.Update changed Value.</summary>
        public bool HasChanged { get; private set; }

        public static implicit operator float(InputControl control)
        {
            return control == null ? 0f : control.Value;
        }

        /// <summary>Keeps a fed value until the next InputManager.Update takes it.</summary>
        internal void Feed(float value)
        {
            mPending = value;
        }

        /// <summary>Takes the fed value; run by InputManager.Update once for each attached device.</summary>
        internal void Commit()
        {
            HasChanged = mPending != Value;
            Value = mPending;
        }
    }
}
