using System.Collections.Generic;
using galrerel;
using UnityEngine;

/// <summary>
/// The game's side of the store: asks the billing backend for purchases and restores, and turns
/// its answers (through InAppPurchaseDelegate) into the game's results: removing the ads, a thank
/// you or failure banner, and the calls to its observers.
/// </summary>
public class InAppPurchaseManager : MonoBehaviour
{
	/// <summary>The store items the game sells, with their product ids.</summary>
	public InAppPurchaseData[] items = new InAppPurchaseData[0];

	private readonly List<IPurchaseObserver> mObservers = new List<IPurchaseObserver>();
	private bool mInAppPurchaseAvailable = false;

	private void Start()
	{
		BillingManager.Instance.RequestInAppPurchaseAvailable();
		BillingManager.Instance.RequestItemInformation();
	}

	public void AddObserver(IPurchaseObserver observer)
	{
		if (observer != null && !mObservers.Contains(observer))
		{
			mObservers.Add(observer);
		}
	}

	public void RemoveObserver(IPurchaseObserver observer)
	{
		mObservers.Remove(observer);
	}

	/// <summary>
	/// Restoring only makes sense while the store works and the one restorable item, the removal of
	/// the ads, has not been bought.
	/// </summary>
	public bool IsRestoreTransactionAvailable()
	{
		return mInAppPurchaseAvailable && Config.HasAds;
	}

	public void RestoreTransactions()
	{
		BillingManager.Instance.RequestRestoreTransactions();
	}

	/// <summary>Asks the store for the item; the answer arrives through the delegate.</summary>
	public void RequestPurchase(InAppPurchaseData.Identifier identifier)
	{
		InAppPurchaseData data = GetData(identifier);
		if (data == null || string.IsNullOrEmpty(data.productId))
		{
			Debug.LogWarning("InAppPurchaseManager: no product for " + identifier);
			OnPurchaseFailure(null, BillingManager.Error.ERROR_UNKNOWN);
			return;
		}
		BillingManager.Instance.RequestPurchase(data.productId);
	}

	/// <summary>The store's price text of the item, empty while the store has not told it.</summary>
	public string GetPrice(InAppPurchaseData.Identifier identifier)
	{
		InAppPurchaseData data = GetData(identifier);
		if (data == null)
		{
			return string.Empty;
		}
		Dictionary<string, BillingManager.PurchaseItem> available = BillingManager.Instance.GetAvailableItems();
		BillingManager.PurchaseItem item;
		if (available != null && available.TryGetValue(data.productId, out item) && item != null)
		{
			return item.getItemPrice();
		}
		return string.Empty;
	}

	public InAppPurchaseData GetData(InAppPurchaseData.Identifier identifier)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] != null && items[i].identifier == identifier)
			{
				return items[i];
			}
		}
		return null;
	}

	private InAppPurchaseData GetDataForProduct(string productId)
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] != null && items[i].productId == productId)
			{
				return items[i];
			}
		}
		return null;
	}

	//===================================================================================
	//ANSWERS OF THE STORE (InAppPurchaseDelegate)
	//===================================================================================
	public void OnInAppPurchaseAvailable(bool available)
	{
		mInAppPurchaseAvailable = available;
		NotifyItemInformationUpdated();
	}

	public void OnPurchaseSuccess(string itemIdentifier)
	{
		Deliver(itemIdentifier);
		MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(true, 0, string.Empty, Language.Get("T_INAPP_THANKS"));
		for (int i = mObservers.Count - 1; i >= 0; i--)
		{
			mObservers[i].OnPurchaseSuccess();
		}
	}

	public void OnPurchaseRestored(string itemIdentifier)
	{
		Deliver(itemIdentifier);
		MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(true, 0, string.Empty, Language.Get("T_INAPP_PURCHASES_FINISHED"));
		for (int i = mObservers.Count - 1; i >= 0; i--)
		{
			mObservers[i].OnPurchaseSuccess();
		}
	}

	public void OnPurchaseFailure(string itemIdentifier, BillingManager.Error errorCode)
	{
		Debug.Log("InAppPurchaseManager: purchase of " + itemIdentifier + " failed: " + errorCode);
		MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(false, 0, string.Empty, Language.Get("T_INAPP_FAILED"));
		for (int i = mObservers.Count - 1; i >= 0; i--)
		{
			mObservers[i].OnPurchaseFailure();
		}
	}

	public void OnReceivedProductInformation()
	{
		NotifyItemInformationUpdated();
	}

	private void NotifyItemInformationUpdated()
	{
		for (int i = mObservers.Count - 1; i >= 0; i--)
		{
			mObservers[i].OnItemInformationUpdated();
		}
	}

	/// <summary>Gives the player what the item stands for.</summary>
	private void Deliver(string productId)
	{
		InAppPurchaseData data = GetDataForProduct(productId);
		if (data != null && data.identifier == InAppPurchaseData.Identifier.kRemoveAds)
		{
			Config.OnRemoveAdsSucceeded();
		}
	}
}
