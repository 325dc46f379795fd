using System;

/// <summary>
/// One item of the store as the game knows it: which item it is for the game and the product id
/// the store sells it under. The list is set in the scene on the InAppPurchaseManager.
/// </summary>
[Serializable]
public class InAppPurchaseData
{
	public enum Identifier
	{
		kRemoveAds,
		kRestoreTransactions
	}

	public Identifier identifier;

	/// <summary>The store's product id of the item.</summary>
	public string productId = string.Empty;
}
