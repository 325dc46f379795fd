using UnityEngine;

/// <summary>
/// A shop entry that stands for a category (a category tab or a subcategory tile). It carries the
/// "new" badge of the shop while an item of its category is unlocked but not seen yet, where
/// IsAllowedToDisplayUnlock allows it.
/// </summary>
public class HighlightableCategory : HighlightableShopObject
{
	public ShopItem.ShopItemCategory category = ShopItem.ShopItemCategory.kNone;

	private GameObject mUnlockBadge;

	/// <summary>
	/// A category shows the badge while it is not the one shown: there the items carry their own
	/// badges.
	/// </summary>
	protected virtual bool IsAllowedToDisplayUnlock()
	{
		ShopHud shopHud = GlobalGameObjects.ShopHud;
		return shopHud == null || shopHud.GetCurrentlyShownCategory() != category;
	}

	/// <summary>
	/// True if an item of the category (or of one of its subcategories) is unlocked and not seen.
	/// </summary>
	public bool HasUnseenUnlock()
	{
		ShopItemHolder holder = GlobalGameObjects.ShopItemHolder;
		if (holder == null || category == ShopItem.ShopItemCategory.kNone)
		{
			return false;
		}
		ShopItem[] items = holder.GetAllShopItems();
		if (items == null)
		{
			return false;
		}
		for (int i = 0; i < items.Length; i++)
		{
			ShopItem item = items[i];
			if (item == null || !item.hasUnseenUnlock || item.isLocked)
			{
				continue;
			}
			ShopItem.ShopItemCategory itemCategory = item.category;
			while (itemCategory != ShopItem.ShopItemCategory.kNone)
			{
				if (itemCategory == category)
				{
					return true;
				}
				itemCategory = ShopItemCategoryRelations.GetParentCategoryFor(itemCategory);
			}
		}
		return false;
	}

	protected override void Update()
	{
		base.Update();

		bool show = IsAllowedToDisplayUnlock() && HasUnseenUnlock();
		if (show && mUnlockBadge == null)
		{
			CreateUnlockBadge();
		}
		if (mUnlockBadge != null && mUnlockBadge.activeSelf != show)
		{
			mUnlockBadge.SetActive(show);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (mUnlockBadge != null)
		{
			Destroy(mUnlockBadge);
		}
	}

	/// <summary>
	/// The badge sits at the upper left corner, half as big as the entry.
	/// </summary>
	private void CreateUnlockBadge()
	{
		ShopHud shopHud = GlobalGameObjects.ShopHud;
		Sprite badge = shopHud != null ? shopHud.shopItemUnlockIcon : null;

		mUnlockBadge = new GameObject("recentlyUnlocked");
		mUnlockBadge.layer = gameObject.layer;
		mUnlockBadge.transform.parent = transform;
		Vector3 size = GetAbsoluteSize();
		mUnlockBadge.transform.localPosition = new Vector3(-size.x * 0.5f, size.y * 0.45f, -0.001f);
		SpriteRenderer spriteRenderer = mUnlockBadge.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = badge;
		float scale = 1.0f;
		if (badge != null && badge.bounds.size.x > 0.0f && badge.bounds.size.y > 0.0f)
		{
			scale = Mathf.Min(size.x / badge.bounds.size.x, size.y / badge.bounds.size.y) * 0.5f;
		}
		mUnlockBadge.transform.localScale = Vector3.one * scale;
	}
}
