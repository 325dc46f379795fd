using UnityEngine;

/// <summary>
/// Marks a button of a popup (an object with a ModularInputHandler) as a target that the gamepad
/// highlight of GamepadUIBaseInputHandler can move to. Buttons without it are left to touch and
/// mouse.
/// </summary>
public class UIInputModule : MonoBehaviour
{
}
