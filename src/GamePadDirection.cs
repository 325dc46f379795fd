/// <summary>
/// Direction of a gamepad step between on-screen elements.
/// </summary>
public enum GamePadDirection
{
	Up,
	Down,
	Left,
	Right
}
