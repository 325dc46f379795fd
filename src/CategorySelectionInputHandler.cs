using System;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The column of category tabs beside the shop list. It shows the categories that share a parent
/// with the shown one, top to bottom in the order of ShopItemCategory, and above them a back tab
/// while a subcategory is shown. A tap on a tab shows its category (the background tab opens the
/// environment selection instead, the back tab goes to the parent); the shop's gamepad handler
/// walks the tabs through GetCategoryInDirection and presses them with A.
/// </summary>
public class CategorySelectionInputHandler : InputHandler
{
	/// <summary>
	/// Side of a tab as a part of the shop width.
	/// </summary>
	public const float TAB_SIZE_FACTOR = 0.4f;
	public const float TAP_MAX_MOVEMENT = 20.0f;

	public Sprite categoryBgBig;
	public Sprite categoryBgBigForeground;
	public Sprite categoryBgSmall;

	private ShopHud mShopHud;
	private Dictionary<ShopItem.ShopItemCategory, CategoryTab> mCategoryTabs = new Dictionary<ShopItem.ShopItemCategory, CategoryTab>();
	private CategoryTab mBackTab;
	private List<ShopItem.ShopItemCategory> mShownCategories = new List<ShopItem.ShopItemCategory>();
	private ShopItem.ShopItemCategory mCurrentCategory = ShopItem.ShopItemCategory.kNone;
	private ShopItem.ShopItemCategory mHighlightedCategory = ShopItem.ShopItemCategory.kNone;
	private Vector3 mTabSize = Vector3.one;
	private BoxCollider mCollider;
	private bool mInitialized = false;

	private Vector3 mInputStart;
	private float mInputMovement;

	//===================================================================================
	//SETUP
	//===================================================================================
	/// <summary>
	/// Builds one tab per category and the back tab; called by the shop once the sprites are set.
	/// </summary>
	public void Init()
	{
		if (mInitialized)
		{
			return;
		}
		mInitialized = true;

		mPriority = PRIORITY_HUD_SHOP;
		gameObject.layer = LayerMask.NameToLayer("UI");

		mShopHud = GetComponentInParent<ShopHud>();
		if (mShopHud == null)
		{
			mShopHud = GlobalGameObjects.ShopHud;
		}

		float shopWidth = mShopHud != null ? mShopHud.GetShopWidth() : 1.0f;
		mTabSize = new Vector3(shopWidth * TAB_SIZE_FACTOR, shopWidth * TAB_SIZE_FACTOR, 1.0f);

		mCollider = gameObject.GetComponent<BoxCollider>();
		if (mCollider == null)
		{
			mCollider = gameObject.AddComponent<BoxCollider>();
		}

		foreach (ShopItem.ShopItemCategory category in Enum.GetValues(typeof(ShopItem.ShopItemCategory)))
		{
			if (category == ShopItem.ShopItemCategory.kNone || mCategoryTabs.ContainsKey(category))
			{
				continue;
			}
			mCategoryTabs.Add(category, CreateTab(category.ToString(), category, false));
		}
		mBackTab = CreateTab("back", ShopItem.ShopItemCategory.kNone, true);

		if (mShopHud != null)
		{
			mShopHud.onCategoryChanged += OnCategoryChanged;
		}

		UpdateTabs();
	}

	private CategoryTab CreateTab(string name, ShopItem.ShopItemCategory category, bool isBackButton)
	{
		GameObject tabObject = new GameObject("category_tab_" + name);
		tabObject.layer = gameObject.layer;
		tabObject.transform.parent = transform;
		tabObject.transform.localPosition = Vector3.zero;
		tabObject.transform.localScale = Vector3.one;
		// Inactive until shown.
		tabObject.SetActive(false);

		CategoryTab tab = tabObject.AddComponent<CategoryTab>();
		tab.category = category;
		tab.isBackButton = isBackButton;
		tab.categorySmall = categoryBgSmall;
		tab.categoryBigBackground = categoryBgBig;
		tab.categoryBigForeground = categoryBgBigForeground;
		tab.categoryTabSize = mTabSize;
		// Built now (GetSize builds a tab not built yet), not first when shown: a discount reads
		// the size of a subcategory's tab (ShopHud.OnDiscountChanged) before its list was opened.
		if (!isBackButton)
		{
			tab.GetSize();
		}
		return tab;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (mShopHud != null)
		{
			mShopHud.onCategoryChanged -= OnCategoryChanged;
		}
	}

	//===================================================================================
	//CATEGORIES
	//===================================================================================
	/// <summary>
	/// The shown category, or the first tab before any was shown.
	/// </summary>
	private ShopItem.ShopItemCategory GetCurrentCategory()
	{
		if (mShopHud != null)
		{
			ShopItem.ShopItemCategory shown = mShopHud.GetCurrentlyShownCategory();
			if (mCategoryTabs.ContainsKey(shown))
			{
				mCurrentCategory = shown;
			}
		}
		if (!mCategoryTabs.ContainsKey(mCurrentCategory))
		{
			foreach (ShopItem.ShopItemCategory category in mCategoryTabs.Keys)
			{
				if (ShopItemCategoryRelations.GetParentCategoryFor(category) == ShopItem.ShopItemCategory.kNone)
				{
					mCurrentCategory = category;
					break;
				}
			}
		}
		return mCurrentCategory;
	}

	/// <summary>
	/// The category of the tab direction steps away from the shown one among the tabs shown
	/// (1 = the next one down, -1 = the one above, 0 = the shown one), as the shop's gamepad handler
	/// steps its rows; it stops at the first and the last tab.
	/// </summary>
	public ShopItem.ShopItemCategory GetCategoryInDirection(int direction)
	{
		ShopItem.ShopItemCategory current = GetCurrentCategory();
		List<ShopItem.ShopItemCategory> siblings = GetSiblings(current);
		int index = siblings.IndexOf(current);
		if (index < 0)
		{
			return current;
		}
		index = Mathf.Clamp(index + direction, 0, siblings.Count - 1);
		return siblings[index];
	}

	/// <summary>
	/// The categories with the same parent as category, in their order.
	/// </summary>
	private List<ShopItem.ShopItemCategory> GetSiblings(ShopItem.ShopItemCategory category)
	{
		ShopItem.ShopItemCategory parent = ShopItemCategoryRelations.GetParentCategoryFor(category);
		List<ShopItem.ShopItemCategory> siblings = new List<ShopItem.ShopItemCategory>();
		foreach (ShopItem.ShopItemCategory candidate in mCategoryTabs.Keys)
		{
			if (ShopItemCategoryRelations.GetParentCategoryFor(candidate) == parent)
			{
				siblings.Add(candidate);
			}
		}
		siblings.Sort((a, b) => ((int)a).CompareTo((int)b));
		return siblings;
	}

	public CategoryTab GetCategoryTabForCategory(ShopItem.ShopItemCategory category)
	{
		CategoryTab tab;
		return mCategoryTabs.TryGetValue(category, out tab) ? tab : null;
	}

	public CategoryTab GetCurrentCategoryTab()
	{
		return GetCategoryTabForCategory(GetCategoryInDirection(0));
	}

	//===================================================================================
	//HIGHLIGHT
	//===================================================================================
	public void AddHighlightToCategory(ShopItem.ShopItemCategory category)
	{
		foreach (CategoryTab tab in mCategoryTabs.Values)
		{
			tab.RemoveHighlight();
		}
		if (mBackTab != null)
		{
			mBackTab.RemoveHighlight();
		}

		mHighlightedCategory = category;
		CategoryTab highlighted = GetCategoryTabForCategory(category);
		if (highlighted != null)
		{
			highlighted.AddHighlight();
		}
	}

	/// <summary>
	/// Puts the gamepad highlight back on the shown category's tab, e.g. when the environment
	/// selection closes.
	/// </summary>
	public void AddHighlightToCurrentCategory()
	{
		AddHighlightToCategory(GetCategoryInDirection(0));
	}

	public ShopItem.ShopItemCategory GetHighlightedCategory()
	{
		return mHighlightedCategory;
	}

	//===================================================================================
	//LAYOUT
	//===================================================================================
	private void OnCategoryChanged()
	{
		UpdateTabs();
	}

	/// <summary>
	/// Shows the tabs of the shown category's level, selects its tab and fits the collider.
	/// </summary>
	private void UpdateTabs()
	{
		ShopItem.ShopItemCategory current = GetCurrentCategory();
		ShopItem.ShopItemCategory parent = ShopItemCategoryRelations.GetParentCategoryFor(current);
		mShownCategories = GetSiblings(current);

		int row = 0;
		int rows = mShownCategories.Count + (parent != ShopItem.ShopItemCategory.kNone ? 1 : 0);

		if (mBackTab != null)
		{
			bool showBack = parent != ShopItem.ShopItemCategory.kNone;
			mBackTab.category = parent;
			if (showBack)
			{
				mBackTab.backIcon = GlobalGameObjects.ShopItemHolder.GetBackIcon(parent);
				PlaceTab(mBackTab, row, rows);
				row++;
			}
			mBackTab.gameObject.SetActive(showBack);
		}

		foreach (KeyValuePair<ShopItem.ShopItemCategory, CategoryTab> pair in mCategoryTabs)
		{
			bool shown = mShownCategories.Contains(pair.Key);
			if (shown)
			{
				PlaceTab(pair.Value, row + mShownCategories.IndexOf(pair.Key), rows);
			}
			pair.Value.gameObject.SetActive(shown);
			if (shown)
			{
				if (pair.Key == current)
				{
					pair.Value.Select();
				}
				else
				{
					pair.Value.UnSelect();
				}
			}
		}

		if (mCollider != null)
		{
			mCollider.center = new Vector3(0.0f, -rows * mTabSize.y * 0.5f, 0.0f);
			mCollider.size = new Vector3(mTabSize.x, rows * mTabSize.y, 0.1f);
		}
	}

	private void PlaceTab(CategoryTab tab, int row, int rows)
	{
		tab.transform.localPosition = new Vector3(0.0f, -(row + 0.5f) * mTabSize.y, 0.0f);
		tab.MoveShadowToIndex(row, Mathf.Max(rows, 1));
	}

	/// <summary>
	/// The tab under a screen position; null if none.
	/// </summary>
	public CategoryTab GetTabAtScreenPosition(Vector3 screenPosition)
	{
		Camera camera = GetReferenceCamera();
		if (camera == null)
		{
			return null;
		}
		screenPosition.z = camera.WorldToScreenPoint(transform.position).z;
		Vector3 local = transform.InverseTransformPoint(camera.ScreenToWorldPoint(screenPosition));
		if (Mathf.Abs(local.x) > mTabSize.x * 0.5f || local.y > 0.0f)
		{
			return null;
		}
		int row = Mathf.FloorToInt(-local.y / mTabSize.y);

		ShopItem.ShopItemCategory parent = ShopItemCategoryRelations.GetParentCategoryFor(GetCurrentCategory());
		if (parent != ShopItem.ShopItemCategory.kNone)
		{
			if (row == 0)
			{
				return mBackTab;
			}
			row--;
		}
		if (row < 0 || row >= mShownCategories.Count)
		{
			return null;
		}
		return GetCategoryTabForCategory(mShownCategories[row]);
	}

	/// <summary>
	/// Presses a tab: the back tab shows the parent, the background tab opens the environment
	/// selection, any other tab shows its category.
	/// </summary>
	public void PressTab(CategoryTab tab)
	{
		if (tab == null || mShopHud == null)
		{
			return;
		}
		MasterAudio.PlaySound("Button");

		if (tab.isBackButton)
		{
			mShopHud.ChangeCategory(tab.category);
		}
		else if (tab.category == ShopItem.ShopItemCategory.kBackground)
		{
			GlobalGameObjects.EnvironmentsManager.ShowEnvironmentSelectionPopup(AddHighlightToCurrentCategory);
		}
		else
		{
			mShopHud.ChangeCategory(tab.category);
		}
	}

	//===================================================================================
	//INPUT
	//===================================================================================
	public override bool WantsToClaim()
	{
		return isActiveAndEnabled && (mShopHud == null || mShopHud.IsShopOnScreen());
	}

	public override bool ContinueOnPause()
	{
		return true;
	}

	private void InputBegin(Vector3 screenPosition)
	{
		mInputStart = screenPosition;
		mInputMovement = 0.0f;
		CategoryTab tab = GetTabAtScreenPosition(screenPosition);
		if (tab != null)
		{
			tab.BounceUp();
		}
	}

	private void InputUpdate(Vector3 screenPosition)
	{
		mInputMovement = Mathf.Max(mInputMovement, Vector2.Distance(new Vector2(screenPosition.x, screenPosition.y), new Vector2(mInputStart.x, mInputStart.y)));
	}

	private void InputEnd(Vector3 screenPosition)
	{
		CategoryTab startTab = GetTabAtScreenPosition(mInputStart);
		if (startTab != null)
		{
			startTab.BounceDown();
		}
		if (mInputMovement > TAP_MAX_MOVEMENT)
		{
			return;
		}
		CategoryTab tab = GetTabAtScreenPosition(screenPosition);
		if (tab != null && tab == startTab)
		{
			PressTab(tab);
		}
	}

	protected override void TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			InputBegin(touch.position);
		}
	}

	protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		InputUpdate(touch.position);
	}

	protected override void TouchEnded(int fingerId, Touch t)
	{
		InputEnd(t.position);
	}

	protected override void MouseBegin(int mouseBtn)
	{
		InputBegin(Input.mousePosition);
	}

	protected override void MouseUpdate(int btnId, Vector3 movement)
	{
		InputUpdate(Input.mousePosition);
	}

	protected override void MouseEnded(int mouseBtn)
	{
		InputEnd(Input.mousePosition);
	}

	/// <summary>
	/// A on the highlighted tab (InputMaster hands the pad over) presses it when A is released;
	/// the pad then goes back to the shop's gamepad handler.
	/// </summary>
	protected override void GamePadBegin(int index)
	{
		InputBegin(GetHighlightedScreenPosition());
	}

	protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		if (gamePad.GetButton(GamePadButton.kButtonA))
		{
			return;
		}

		Vector3 position = GetHighlightedScreenPosition();
		if (mShopHud != null && mShopHud.GetGamePadInputHandler() != null)
		{
			GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
		}
		else
		{
			ReleaseControllerInput(gamePad.GetIndex());
		}
		InputEnd(position);
	}

	private Vector3 GetHighlightedScreenPosition()
	{
		if (mShopHud != null && mShopHud.GetGamePadInputHandler() != null)
		{
			return mShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition();
		}
		CategoryTab tab = GetCurrentCategoryTab();
		Camera camera = GetReferenceCamera();
		return (tab != null && camera != null) ? camera.WorldToScreenPoint(tab.transform.position) : Vector3.zero;
	}
}
