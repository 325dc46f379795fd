/// <summary>
/// Registered with InAppPurchaseManager to hear how a store purchase ended and when the item
/// information (names, prices) was refreshed.
/// </summary>
public interface IPurchaseObserver
{
	void OnPurchaseSuccess();

	void OnPurchaseFailure();

	void OnItemInformationUpdated();
}
