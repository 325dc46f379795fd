/// <summary>
/// Analog inputs of a gamepad, read with GamePad.GetAxis. Sticks and d-pad give -1 to 1, the
/// shoulder triggers 0 to 1.
/// </summary>
public enum GamePadAxis
{
	kAxisLeftAnalogX,
	kAxisLeftAnalogY,
	kAxisRightAnalogX,
	kAxisRightAnalogY,
	kAxisDPadX,
	kAxisDPadY,
	kAxisShoulderLeft,
	kAxisShoulderRight
}
