/// <summary>
/// Receives the system back key (Escape or gamepad B) from InputMaster. Only the registered
/// receiver with the highest priority gets the press; destroyed receivers are skipped through
/// IsNull.
/// </summary>
public interface IBackButtonReceiver : INullableUnityObject
{
	void OnBackButtonPressed();

	int GetBackButtonPriority();
}
