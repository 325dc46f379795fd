/// <summary>
/// Buttons of a gamepad. Each value is its own bit, so pressed buttons can be combined into one
/// mask (GamePadController.GetPressedButtons) and listed in RegisterButtonCombination as ints.
/// </summary>
[System.Flags]
public enum GamePadButton
{
	kButtonA = 1 << 0,
	kButtonB = 1 << 1,
	kButtonX = 1 << 2,
	kButtonY = 1 << 3,
	kButtonLeftShoulderUpper = 1 << 4,
	kButtonRightShoulderUpper = 1 << 5,
	kButtonStart = 1 << 6,
	kButtonSelect = 1 << 7,
	kButtonPushAnalogLeft = 1 << 8,
	kButtonPushAnalogRight = 1 << 9
}
