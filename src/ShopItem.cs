using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One article of the shop: a component on each shop item prefab, instantiated by
/// ShopItemHolder. It knows how the item looks in the shop, what it costs, when it is unlocked
/// and how long it cools down after a use. Buying goes through BuyItem: a free use (isForFree or
/// a charge), the player's own resources, or - when they fall short - gems for the shortfall.
/// Subclasses carry out the effect in ActivateItem.
///
/// Lock state, the "new" marker, charges, the use count and the cooldown are saved with the
/// game (the holder adds a SaveGameObjectItem to every item).
/// </summary>
public class ShopItem : MonoBehaviour, ISavegameSerializeable, IIconSupplier, IComparable<ShopItem>
{
	/// <summary>
	/// Shop tabs. The real categories run from 0 without gaps (the shop keeps one list per
	/// category, indexed by the value); kNone, -1, stands for "no category" and ends the parent
	/// chain of ShopItemCategoryRelations.
	/// </summary>
	public enum ShopItemCategory
	{
		kNone = -1,
		kSheepItem = 0,
		kSheepColor,
		kSheepHat,
		kDecoObjects,
		kBackground,
	}

	public enum ShopItemType
	{
		/// <summary>
		/// Used on something in the world, e.g. fed to a sheep.
		/// </summary>
		kTypeConsumableItem,

		/// <summary>
		/// Placed into the world as a new object.
		/// </summary>
		kTypePlaceableItem,
	}

	/// <summary>
	/// One line of a price: amount of resource.
	/// </summary>
	[Serializable]
	public class CurrencyPrices
	{
		public Resource resource;
		public int amount;

		public CurrencyPrices(Resource resource, int amount)
		{
			this.resource = resource;
			this.amount = amount;
		}
	}

	/// <summary>
	/// Carries out a bought item; returns how many times it took effect (0 = nothing happened,
	/// e.g. no free spot for a seedling).
	/// </summary>
	public delegate int ShopItemSuccess();

	[Header("Identity")]
	public ItemEnum itemIdentifier = ItemEnum.PlaceHolder;
	public ShopItemCategory category = ShopItemCategory.kNone;
	public ShopItemType itemType = ShopItemType.kTypeConsumableItem;
	public int sortingOrder;

	/// <summary>
	/// Translation keys of the name and the description.
	/// </summary>
	public string displayName = string.Empty;
	public string description = string.Empty;

	[Header("Look")]
	public Sprite icon;
	public bool hasOverlay;
	public Sprite overlayImage;
	public Color overlayColor = Color.white;
	public Color backgroundColor = Color.white;

	[Header("Price")]
	public List<CurrencyPrices> itemPrice = new List<CurrencyPrices>();
	public bool allowDiscount = true;

	/// <summary>
	/// Seconds the item cannot be used again after a use.
	/// </summary>
	public float cooldownDuration = 0f;

	[Header("Placement")]
	public ObjectPool.ObjectType poolType = ObjectPool.ObjectType.kNone;
	public int poolVariation;

	public Action OnItemUnlocked;
	public Action OnItemUsed;
	public Action OnChargesAdded;
	public Action OnPriceChanged;

	private Requirement[] mRequirements;
	private bool mIsLocked;
	private bool mLockInitialized = false;
	private bool mHasUnseenUnlock;
	private int mCharges;
	private long mUses;
	private DateTime mCooldownEnd = DateTime.MinValue;
	private FlockManager mFlockManager;

	#region Saved values

	/// <summary>
	/// Locked until its requirements are met (or a tutorial unlocks it). An item without
	/// requirements is open from the start.
	/// </summary>
	[SaveGameValue]
	public bool isLocked
	{
		get { InitLock(); return mIsLocked; }
		set { mLockInitialized = true; mIsLocked = value; }
	}

	/// <summary>
	/// Unlocked but not yet looked at in the shop.
	/// </summary>
	[SaveGameValue]
	public bool hasUnseenUnlock
	{
		get { return mHasUnseenUnlock; }
		set { mHasUnseenUnlock = value; }
	}

	/// <summary>
	/// How often the item took effect so far.
	/// </summary>
	[SaveGameValue]
	public long uses
	{
		get { return mUses; }
		set { mUses = Math.Max(0, value); }
	}

	/// <summary>
	/// Free uses collected in the world (see AddCharges).
	/// </summary>
	[SaveGameValue]
	public int charges
	{
		get { return mCharges; }
		set { mCharges = Mathf.Max(0, value); }
	}

	/// <summary>
	/// When the current cooldown ends (real time, so it also runs while the game is closed).
	/// </summary>
	[SaveGameValue]
	public DateTime cooldownEnd
	{
		get { return mCooldownEnd; }
		set { mCooldownEnd = value; }
	}

	#endregion

	/// <summary>
	/// All unlock rules of this item (tutorial, level, environment, pasture size).
	/// </summary>
	public Requirement[] Requirements
	{
		get
		{
			if (mRequirements == null)
			{
				mRequirements = Requirement.GetRequirements(itemIdentifier);
			}
			return mRequirements;
		}
	}

	protected virtual void Awake()
	{
		InitLock();
	}

	private void InitLock()
	{
		if (!mLockInitialized)
		{
			mLockInitialized = true;
			mIsLocked = Requirements.Length > 0;
		}
	}

	/// <summary>
	/// Prices that follow the flock (OnRefresh) are set now and again whenever the flock changes.
	/// </summary>
	protected virtual void Start()
	{
		mFlockManager = GlobalGameObjects.FlockManager;
		if (mFlockManager != null)
		{
			mFlockManager.OnSheepAmountChanged += OnRefresh;
		}
		OnRefresh();
	}

	protected virtual void OnDestroy()
	{
		if (mFlockManager != null)
		{
			mFlockManager.OnSheepAmountChanged -= OnRefresh;
		}
	}

	public virtual void OnLoad(List<Type> attributes)
	{
		InitLock();
	}

	#region Using the item

	/// <summary>
	/// Uses the item on target (a sheep, a spot on the pasture ...). Each kind of item does its
	/// own effect here, normally through BuyItem.
	/// </summary>
	public virtual void ActivateItem(InputHandler target, bool isForFree = false)
	{
	}

	/// <summary>
	/// Highlight flags (HighlightProperties.HIGHLIGHT_*) of the objects the item can be used on
	/// while it is dragged; none by default.
	/// </summary>
	public virtual int GetHighlightBitMask()
	{
		return 0;
	}

	/// <summary>
	/// Whether the item may be taken out of the shop now: unlocked, usable in this environment and
	/// not cooling down. A missing resource does not stop it; that is offered for gems.
	/// </summary>
	public virtual bool CanBeBought()
	{
		return !IsLocked() && !IsLockedByEnvironment() && !IsInCooldown();
	}

	/// <summary>
	/// Locked items and items of another environment are shown in grey.
	/// </summary>
	public virtual bool ShowGreyscaledInShop()
	{
		return IsLocked() || IsLockedByEnvironment();
	}

	/// <summary>
	/// Recomputes what depends on the game state, e.g. prices that follow the flock size. Called
	/// at Start, after every use and when the flock changes.
	/// </summary>
	public virtual void OnRefresh()
	{
	}

	/// <summary>
	/// Pays the price from the player's resources: every line up to what the player owns (when a
	/// shortfall was paid in gems, the rest is covered). Returns the units spent.
	/// </summary>
	protected virtual int PayForItem()
	{
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		int spentTotal = 0;
		for (int i = 0; i < itemPrice.Count; i++)
		{
			CurrencyPrices price = itemPrice[i];
			if (price == null || price.amount <= 0)
			{
				continue;
			}

			int amount = Mathf.Min(price.amount, resourceManager.ResourceAmounts[price.resource]);
			if (amount > 0 && resourceManager.UseResource(price.resource, amount, true))
			{
				spentTotal += amount;
				GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + price.resource.ToString().ToUpper(), "shop item " + itemIdentifier, amount);
			}
		}
		return spentTotal;
	}

	/// <summary>
	/// Buys the item and then runs onSuccess. Free when isForFree or when a charge is left;
	/// otherwise the price is paid, and a shortfall is offered for gems (onFail runs when the
	/// player declines). After onSuccess took effect the use is counted and the cooldown starts.
	/// target is what the item is used on.
	/// </summary>
	protected void BuyItem(ShopItemSuccess onSuccess, Action onFail, bool isForFree, GameObject target)
	{
		if (!isForFree && IsInCooldown())
		{
			if (onFail != null)
			{
				onFail();
			}
			return;
		}

		if (isForFree)
		{
			CompletePurchase(onSuccess, target);
			return;
		}

		if (mCharges > 0)
		{
			mCharges--;
			CompletePurchase(onSuccess, target);
			return;
		}

		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		bool affordable = true;
		for (int i = 0; i < itemPrice.Count && affordable; i++)
		{
			if (itemPrice[i] != null && !resourceManager.HasResource(itemPrice[i].resource, itemPrice[i].amount))
			{
				affordable = false;
			}
		}

		if (affordable)
		{
			PayForItem();
			CompletePurchase(onSuccess, target);
			return;
		}

		CurrencyPrices[] missing = ResourceManager.GetMissingResources(itemPrice);
		int gemCost = ResourceManager.GetGemCostForMissingResources(itemPrice);
		ResourceManager.CreatePayWithGemsPopup(
			delegate()
			{
				PayForItem();
				CompletePurchase(onSuccess, target);
			},
			onFail,
			gemCost,
			missing,
			true);
	}

	private void CompletePurchase(ShopItemSuccess onSuccess, GameObject target)
	{
		int result = (onSuccess != null) ? onSuccess() : 1;
		if (result <= 0)
		{
			return;
		}

		mUses += result;
		if (cooldownDuration > 0f)
		{
			mCooldownEnd = DateTime.Now.AddSeconds(cooldownDuration);
		}

		OnRefresh();

		if (OnItemUsed != null)
		{
			OnItemUsed();
		}
	}

	/// <summary>
	/// Wakes target first when it is a sleeping sheep and runs onAwake once it is awake; an awake
	/// target gets onAwake at once.
	/// </summary>
	protected void HandleSleepingSheep(InputHandler target, StateWakeUp.WokeUp onAwake)
	{
		if (target == null)
		{
			return;
		}

		SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
		ISheepState currentState = (stateMachine != null) ? stateMachine.GetCurrentState() : null;
		if (currentState != null && currentState is StateSleeping)
		{
			StateWakeUp wakeUp = target.gameObject.AddComponent<StateWakeUp>();
			wakeUp.OnWokeUp += onAwake;
			stateMachine.ForceState(wakeUp);
		}
		else if (onAwake != null)
		{
			onAwake(target);
		}
	}

	/// <summary>
	/// Counts a use of a decoration item (placed or rebuilt) for the decoration quests.
	/// </summary>
	public virtual void UpdateChallenges(int amount, GameObject target)
	{
		if (amount <= 0)
		{
			return;
		}

		if (category == ShopItemCategory.kDecoObjects || ShopItemCategoryRelations.GetParentCategoryFor(category) == ShopItemCategory.kDecoObjects)
		{
			Vector3 position = (target != null ? target.transform.position : transform.position) + Vector3.up;
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDecoItems>(amount, true, ItemEnum.PlaceHolder, position);
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDecoCategory>(amount, true, itemIdentifier, position);
		}
	}

	/// <summary>
	/// Adds free uses, e.g. for an item collected in the world and flown into the shop.
	/// </summary>
	public void AddCharges(int amount)
	{
		if (amount <= 0)
		{
			return;
		}

		mCharges += amount;
		if (OnChargesAdded != null)
		{
			OnChargesAdded();
		}
	}

	#endregion

	#region Cooldown

	public bool IsInCooldown()
	{
		return cooldownDuration > 0f && DateTime.Now < mCooldownEnd;
	}

	/// <summary>
	/// Part of the cooldown that has passed, from 0 (just used) to 1 (ready).
	/// </summary>
	public float GetCooldownProgress()
	{
		if (!IsInCooldown())
		{
			return 1f;
		}

		double remaining = (mCooldownEnd - DateTime.Now).TotalSeconds;
		return Mathf.Clamp01(1f - (float)(remaining / cooldownDuration));
	}

	#endregion

	#region Locking

	public bool IsLocked()
	{
		return isLocked;
	}

	/// <summary>
	/// True for an item of another environment than the current one; it can only be used there.
	/// </summary>
	public bool IsLockedByEnvironment()
	{
		EnvironmentsManager environmentsManager = GlobalGameObjects.EnvironmentsManager;
		if (environmentsManager == null)
		{
			return false;
		}

		Requirement[] requirements = Requirements;
		for (int i = 0; i < requirements.Length; i++)
		{
			EnvironmentRequirement environmentRequirement = requirements[i] as EnvironmentRequirement;
			if (environmentRequirement != null)
			{
				Environments environment = environmentRequirement.GetEnvironment();
				return environment != Environments.kUndefined && environment != environmentsManager.CurrentEnvironment;
			}
		}
		return false;
	}

	/// <summary>
	/// Unlocks the item when all its requirements are met; true only when that happened now.
	/// </summary>
	public bool CheckUnlock()
	{
		if (!isLocked)
		{
			return false;
		}

		Requirement[] requirements = Requirements;
		for (int i = 0; i < requirements.Length; i++)
		{
			if (!requirements[i].IsFulfilled())
			{
				return false;
			}
		}
		return Unlock();
	}

	/// <summary>
	/// Unlocks the item regardless of its requirements (e.g. by a tutorial). Returns true only if
	/// it was locked before. Unless silent, the item is marked as new in the shop.
	/// </summary>
	public bool Unlock(bool silent = false)
	{
		if (!isLocked)
		{
			return false;
		}

		isLocked = false;
		if (!silent)
		{
			mHasUnseenUnlock = true;
		}

		if (OnItemUnlocked != null)
		{
			OnItemUnlocked();
		}
		return true;
	}

	#endregion

	#region Texts and icon

	public string GetLocalizedDisplayName()
	{
		return galrerel.Language.Get(displayName);
	}

	public string GetLocalizedDescription()
	{
		return galrerel.Language.Get(description);
	}

	/// <summary>
	/// A new UI object showing the item's icon (with its overlay).
	/// </summary>
	public GameObject SupplyIcon()
	{
		int layer = LayerMask.NameToLayer("UI");

		GameObject holder = new GameObject("icon");
		holder.layer = layer;
		holder.AddComponent<SpriteRenderer>().sprite = icon;

		if (hasOverlay && overlayImage != null)
		{
			GameObject overlay = new GameObject("overlay");
			overlay.layer = layer;
			overlay.transform.parent = holder.transform;
			overlay.transform.localPosition = new Vector3(0f, 0f, -0.001f);
			overlay.transform.localScale = Vector3.one;
			SpriteRenderer overlayRenderer = overlay.AddComponent<SpriteRenderer>();
			overlayRenderer.sprite = overlayImage;
			overlayRenderer.color = overlayColor;
		}
		return holder;
	}

	#endregion

	/// <summary>
	/// Shop order: by sortingOrder, then by identifier.
	/// </summary>
	public int CompareTo(ShopItem other)
	{
		if (other == null)
		{
			return -1;
		}

		int order = sortingOrder.CompareTo(other.sortingOrder);
		return order != 0 ? order : itemIdentifier.CompareTo(other.itemIdentifier);
	}
}
