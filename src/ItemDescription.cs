using UnityEngine;

/// <summary>
/// Description of a shop entry (a subcategory, or an item through ShopItemDescription) that the
/// shop's ItemDescriptionManager shows while the entry is long-pressed. It stays at least
/// mDescriptionMinTimer seconds (real time) after it appeared, even if the press ends earlier.
/// </summary>
public class ItemDescription : MonoBehaviour
{
	public const float DEFAULT_MIN_TIME = 1.5f;

	/// <summary>
	/// Layer the description is shown on, that of the shop list.
	/// </summary>
	public int layer;
	public string headline = string.Empty;
	public string description = string.Empty;

	protected float mDescriptionMinTimer = DEFAULT_MIN_TIME;

	private bool mIsShown = false;
	private bool mIsPressed = false;
	private float mShownTime = 0.0f;

	/// <summary>
	/// Shows the description.
	/// </summary>
	public void OnLongPress()
	{
		ItemDescriptionManager manager = GetManager();
		if (manager == null)
		{
			return;
		}

		mDescriptionMinTimer = DEFAULT_MIN_TIME;
		// Read the texts first: they may change the minimum time.
		string name = GetName();
		string text = GetDescription();

		manager.Show(this, name, text, layer);
		mIsShown = true;
		mIsPressed = true;
		mShownTime = 0.0f;
	}

	/// <summary>
	/// The press is over; the description goes once it has been shown long enough.
	/// </summary>
	public void OnLongPressEnded()
	{
		mIsPressed = false;
		if (mIsShown && mShownTime >= mDescriptionMinTimer)
		{
			Hide();
		}
	}

	public bool IsShown()
	{
		return mIsShown;
	}

	protected virtual string GetDescription()
	{
		return description;
	}

	protected virtual string GetName()
	{
		return headline;
	}

	void Update()
	{
		if (!mIsShown)
		{
			return;
		}
		mShownTime += RealTimesystem.RealDeltaTime;
		if (!mIsPressed && mShownTime >= mDescriptionMinTimer)
		{
			Hide();
		}
	}

	void OnDisable()
	{
		if (mIsShown)
		{
			Hide();
		}
	}

	private void Hide()
	{
		mIsShown = false;
		mIsPressed = false;
		ItemDescriptionManager manager = GetManager();
		if (manager != null)
		{
			manager.Hide(this);
		}
	}

	private ItemDescriptionManager GetManager()
	{
		ItemDescriptionManager manager = GetComponentInParent<ItemDescriptionManager>();
		if (manager == null)
		{
			ShopHud shopHud = GlobalGameObjects.ShopHud;
			if (shopHud != null)
			{
				manager = shopHud.shopItemDescriptionmanager;
			}
		}
		return manager;
	}
}
