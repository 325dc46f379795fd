using UnityEngine;

/// <summary>
/// A button of the gem shop's strip below the grid: "remove ads" with the store's price tag, or
/// "restore purchases". A tap asks the store through InAppPurchaseManager; remove-ads shows a spinner
/// until the store answers; once the ads are removed the remove-ads button shows the bought state and
/// takes no more taps.
/// </summary>
public class GemShopExtension : MonoBehaviour, IPurchaseObserver
{
	public InAppPurchaseData.Identifier identifier;

	private const float SPINNER_SPEED = -360f;

	private GameObject mSpinner;
	private StretchBox mBox;
	private CCText mText;
	private CCText mPriceText;
	private bool mWaiting;

	/// <summary>A hidden spinner in the middle of the button, shown while the store works.</summary>
	public void CreateSpinner(GameObject parent)
	{
		mSpinner = new GameObject("Spinner");
		mSpinner.layer = parent.layer;
		mSpinner.transform.parent = parent.transform;
		mSpinner.transform.localPosition = new Vector3(0f, 0f, -1.5f);
		mSpinner.transform.localScale = Vector3.one * 0.15f;
		SpriteRenderer spriteRenderer = mSpinner.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.CloudStorageSpinner();
		spriteRenderer.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
		mSpinner.SetActive(false);
	}

	/// <summary>
	/// The price tag of the item: a tag sprite on its background with the store's price text, as
	/// tall as half the button.
	/// </summary>
	public GameObject CreatePriceTag(GameObject parent, Vector2 size)
	{
		GameObject priceTag = new GameObject("PriceTag");
		priceTag.layer = parent.layer;
		priceTag.transform.parent = parent.transform;
		priceTag.transform.localScale = Vector3.one;

		float tagHeight = size.y * 0.5f;
		GameObject background = new GameObject("Background");
		background.layer = parent.layer;
		background.transform.parent = priceTag.transform;
		background.transform.localPosition = Vector3.zero;
		SpriteRenderer backgroundRenderer = background.AddComponent<SpriteRenderer>();
		backgroundRenderer.sprite = PopupConfiguration.ShopPriceTagBackground();
		backgroundRenderer.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
		ScaleToHeight(background, backgroundRenderer, tagHeight);

		GameObject tag = new GameObject("Tag");
		tag.layer = parent.layer;
		tag.transform.parent = priceTag.transform;
		tag.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		SpriteRenderer tagRenderer = tag.AddComponent<SpriteRenderer>();
		tagRenderer.sprite = PopupConfiguration.ShopPriceTag();
		tagRenderer.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
		ScaleToHeight(tag, tagRenderer, tagHeight);

		GameObject priceObject = new GameObject("Price");
		priceObject.layer = parent.layer;
		priceObject.transform.parent = priceTag.transform;
		priceObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		mPriceText = Helper.CreateText(priceObject, PopupConfiguration.ShopPriceMaterial(), GetPriceText());
		Popup.FitTextBoxInSpace(mPriceText, tagHeight * 1.6f, tagHeight * 0.5f, 1f);
		return priceTag;
	}

	private static void ScaleToHeight(GameObject target, SpriteRenderer spriteRenderer, float height)
	{
		float current = spriteRenderer.bounds.size.y;
		if (current > Mathf.Epsilon)
		{
			target.transform.localScale = Vector3.one * (height / current);
		}
	}

	/// <summary>Takes the button's box and label, listens to the store and shows the current state.</summary>
	public void InitModule(StretchBox box, CCText text)
	{
		mBox = box;
		mText = text;
		if (GlobalGameObjects.InAppPurchaseManager != null)
		{
			GlobalGameObjects.InAppPurchaseManager.AddObserver(this);
		}
		UpdateState();
	}

	public void OnRemoveAdsClicked()
	{
		if (mWaiting || !Config.HasAds || GlobalGameObjects.InAppPurchaseManager == null)
		{
			return;
		}
		SetWaiting(true);
		GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRemoveAds);
	}

	public void OnRestoreTransactionsClicked()
	{
		if (mWaiting || GlobalGameObjects.InAppPurchaseManager == null || !GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable())
		{
			return;
		}
		// No spinner, as the main menu's Restore: the store answers only for what was bought, so nothing ends it.
		GlobalGameObjects.InAppPurchaseManager.RestoreTransactions();
	}

	private void SetWaiting(bool waiting)
	{
		mWaiting = waiting;
		if (mSpinner != null)
		{
			mSpinner.SetActive(waiting);
		}
	}

	private void Update()
	{
		if (mWaiting && mSpinner != null)
		{
			mSpinner.transform.Rotate(Vector3.forward, SPINNER_SPEED * RealTimesystem.RealDeltaTime);
		}
	}

	private string GetPriceText()
	{
		if (GlobalGameObjects.InAppPurchaseManager == null)
		{
			return string.Empty;
		}
		return GlobalGameObjects.InAppPurchaseManager.GetPrice(identifier);
	}

	/// <summary>The bought remove-ads button turns grey and shows the bought icon.</summary>
	private void UpdateState()
	{
		if (mPriceText != null)
		{
			mPriceText.Text = GetPriceText();
		}
		if (identifier == InAppPurchaseData.Identifier.kRemoveAds && !Config.HasAds)
		{
			if (mBox != null)
			{
				mBox.SetColor(new Color(0.6f, 0.6f, 0.6f, 1f));
				SpriteRenderer icon = mBox.gameObject.GetComponentInChildren<SpriteRenderer>();
				if (icon != null)
				{
					icon.sprite = PopupConfiguration.RemovedAdsButton();
				}
			}
			Collider buttonCollider = GetComponent<Collider>();
			if (buttonCollider != null)
			{
				buttonCollider.enabled = false;
			}
		}
	}

	public void OnPurchaseSuccess()
	{
		SetWaiting(false);
		UpdateState();
	}

	public void OnPurchaseFailure()
	{
		SetWaiting(false);
	}

	public void OnItemInformationUpdated()
	{
		UpdateState();
	}

	private void OnDestroy()
	{
		if (GlobalGameObjects.InAppPurchaseManager != null)
		{
			GlobalGameObjects.InAppPurchaseManager.RemoveObserver(this);
		}
	}
}
