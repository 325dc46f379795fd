// Stand-in of the InControl gamepad device layer: the names of a device's controls. A plain
// stand-in written for this project from the game's calls; it names the controls that
// InputDevice exposes, and is what InputDevice.SetControl (stand-in only) takes.
namespace InControl
{
    public enum InputControlType
    {
        Action1,
        Action2,
        Action3,
        Action4,
        LeftBumper,
        RightBumper,
        LeftTrigger,
        RightTrigger,
        LeftStickButton,
        RightStickButton,
        LeftStickX,
        LeftStickY,
        RightStickX,
        RightStickY,
        DPadX,
        DPadY
    }
}
