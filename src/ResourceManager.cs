using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player's resources (reached as GlobalGameObjects.ResourceManager; it sits on the
/// object of the ResourceDisplay).
///
/// Every resource has an amount; the limited ones also have a storage with several sizes
/// (tiers), and the current size is the maximum the player can hold. Pickups that are flying
/// to the HUD are counted as temporary amounts, so nothing beyond the limit is picked up
/// meanwhile. A storage grows one tier at a time with IncreaseLimit, paid in its related
/// resource. Missing resources can be paid with gems: GetGemCostForMissingResource(s) tells the
/// price of the shortfall and CreatePayWithGemsPopup asks the player.
///
/// Amounts and storage tiers are saved with the game.
/// </summary>
public class ResourceManager : MonoBehaviour, ISavegameSerializeable
{
	/// <summary>
	/// Storage of one limited resource: its sizes from the first tier up, the price of each
	/// upgrade (upgradePrices[i] buys sizes[i + 1]) and the resource that pays for it.
	/// </summary>
	[Serializable]
	public class ResourceStorage
	{
		public Resource resource;
		public int[] sizes;
		public int[] upgradePrices;
		public Resource upgradeResource;

		public ResourceStorage(Resource resource, int[] sizes, int[] upgradePrices, Resource upgradeResource)
		{
			this.resource = resource;
			this.sizes = sizes;
			this.upgradePrices = upgradePrices;
			this.upgradeResource = upgradeResource;
		}
	}

	[Serializable]
	public class ResourceIcon
	{
		public Resource resource;
		public Sprite icon;
	}

	[Serializable]
	public class ResourceAmount
	{
		public Resource resource;
		public int amount;

		public ResourceAmount(Resource resource, int amount)
		{
			this.resource = resource;
			this.amount = amount;
		}
	}

	public delegate void ResourceChangedDelegate(Resource resource);

	/// <summary>
	/// Raised after the amount or the storage size of a resource changed.
	/// </summary>
	public event ResourceChangedDelegate OnResourceChanged;

	/// <summary>
	/// Storages of the limited resources; resources without an entry are unlimited. Left empty in
	/// the scene, the defaults below are used.
	/// </summary>
	public ResourceStorage[] storages;

	/// <summary>
	/// Amounts a new game starts with.
	/// </summary>
	public ResourceAmount[] startAmounts;

	/// <summary>
	/// Gems asked for each missing unit of a resource when the shortfall is paid with gems.
	/// </summary>
	public float gemsPerMissingUnit = 1f;

	/// <summary>
	/// Price tag icons of the resources in the shop.
	/// </summary>
	public ResourceIcon[] shopResourceIcons;

	private static readonly Resource[] ALL_RESOURCES = (Resource[])Enum.GetValues(typeof(Resource));

	private Dictionary<Resource, int> mAmounts;
	private Dictionary<Resource, int> mMaxima;
	private Dictionary<Resource, int> mTemporary;
	private Dictionary<Resource, int> mStorageTiers;
	private Dictionary<Resource, ResourceStorage> mStorages;

	#region Saved values

	/// <summary>
	/// Current amount of every resource.
	/// </summary>
	[SaveGameValue]
	public Dictionary<Resource, int> ResourceAmounts
	{
		get { Init(); return mAmounts; }
		set
		{
			Init();
			if (value == null)
			{
				return;
			}
			foreach (KeyValuePair<Resource, int> pair in value)
			{
				mAmounts[pair.Key] = Mathf.Max(0, pair.Value);
			}
		}
	}

	/// <summary>
	/// Current storage tier of every limited resource (0 = the first size).
	/// </summary>
	[SaveGameValue]
	public Dictionary<Resource, int> StorageTiers
	{
		get { Init(); return mStorageTiers; }
		set
		{
			Init();
			if (value == null)
			{
				return;
			}
			foreach (KeyValuePair<Resource, int> pair in value)
			{
				ResourceStorage storage;
				if (mStorages.TryGetValue(pair.Key, out storage))
				{
					mStorageTiers[pair.Key] = Mathf.Clamp(pair.Value, 0, storage.sizes.Length - 1);
				}
			}
			UpdateMaxima();
		}
	}

	#endregion

	/// <summary>
	/// Current maximum of every resource; int.MaxValue for the unlimited ones.
	/// </summary>
	public Dictionary<Resource, int> ResourceMax
	{
		get { Init(); return mMaxima; }
	}

	void Awake()
	{
		Init();
	}

	private void Init()
	{
		if (mAmounts != null)
		{
			return;
		}

		if (storages == null || storages.Length == 0)
		{
			storages = GetDefaultStorages();
		}
		if (startAmounts == null || startAmounts.Length == 0)
		{
			startAmounts = new ResourceAmount[] { new ResourceAmount(Resource.Gem, 10) };
		}

		mAmounts = new Dictionary<Resource, int>();
		mMaxima = new Dictionary<Resource, int>();
		mTemporary = new Dictionary<Resource, int>();
		mStorageTiers = new Dictionary<Resource, int>();
		mStorages = new Dictionary<Resource, ResourceStorage>();

		for (int i = 0; i < storages.Length; i++)
		{
			if (storages[i] != null && storages[i].sizes != null && storages[i].sizes.Length > 0)
			{
				mStorages[storages[i].resource] = storages[i];
			}
		}

		for (int i = 0; i < ALL_RESOURCES.Length; i++)
		{
			Resource r = ALL_RESOURCES[i];
			mAmounts[r] = 0;
			mTemporary[r] = 0;
			if (mStorages.ContainsKey(r))
			{
				mStorageTiers[r] = 0;
			}
		}

		for (int i = 0; i < startAmounts.Length; i++)
		{
			if (startAmounts[i] != null)
			{
				mAmounts[startAmounts[i].resource] = Mathf.Max(0, startAmounts[i].amount);
			}
		}

		UpdateMaxima();
	}

	/// <summary>
	/// Storages used when the scene sets none: each upgrade roughly doubles the storage. Happy
	/// stars pay for the storages of wool, wood and petals, gems for the one of the happy stars.
	/// </summary>
	private static ResourceStorage[] GetDefaultStorages()
	{
		return new ResourceStorage[]
		{
			new ResourceStorage(Resource.HappyStars,
				new int[] { 50, 100, 200, 400, 800, 1500 },
				new int[] { 10, 20, 40, 80, 150 },
				Resource.Gem),
			new ResourceStorage(Resource.Wool,
				new int[] { 20, 40, 80, 150, 300, 500 },
				new int[] { 25, 50, 100, 200, 400 },
				Resource.HappyStars),
			new ResourceStorage(Resource.Wood,
				new int[] { 20, 40, 80, 150, 300, 500 },
				new int[] { 25, 50, 100, 200, 400 },
				Resource.HappyStars),
			new ResourceStorage(Resource.Petal,
				new int[] { 20, 40, 80, 150, 300, 500 },
				new int[] { 25, 50, 100, 200, 400 },
				Resource.HappyStars),
		};
	}

	private void UpdateMaxima()
	{
		for (int i = 0; i < ALL_RESOURCES.Length; i++)
		{
			Resource r = ALL_RESOURCES[i];
			ResourceStorage storage;
			if (mStorages.TryGetValue(r, out storage))
			{
				mMaxima[r] = storage.sizes[mStorageTiers[r]];
			}
			else
			{
				mMaxima[r] = int.MaxValue;
			}
		}
	}

	#region ISavegameSerializeable

	/// <summary>
	/// After loading, the HUD counters are told about the loaded amounts and limits.
	/// </summary>
	public void OnLoad(List<Type> attributes)
	{
		Init();
		ResourceDisplay display = GlobalGameObjects.ResourceDisplay;
		if (display == null)
		{
			return;
		}

		Dictionary<Resource, int> shownResources = display.GetResourceDisplayOrder();
		for (int i = 0; i < ALL_RESOURCES.Length; i++)
		{
			if (shownResources.ContainsKey(ALL_RESOURCES[i]))
			{
				RaiseChanged(ALL_RESOURCES[i]);
			}
		}
	}

	#endregion

	#region Amounts

	public bool HasResource(Resource resource, int amount)
	{
		Init();
		return mAmounts[resource] >= amount;
	}

	/// <summary>
	/// Takes amount of the resource if the player has that much; returns whether it was taken.
	/// With changeFxText the HUD counter also plays its reaction.
	/// </summary>
	public bool UseResource(Resource resource, int amount, bool changeFxText = false)
	{
		Init();
		if (amount <= 0)
		{
			return true;
		}
		if (mAmounts[resource] < amount)
		{
			return false;
		}

		mAmounts[resource] -= amount;
		RaiseChanged(resource);
		if (changeFxText)
		{
			PlayDisplayAnimation(resource, ResourceDisplay.ResourceAnimation.kSurprise);
		}
		return true;
	}

	/// <summary>
	/// Adds amount of the resource, up to its storage limit. With changeFxText the HUD counter
	/// also plays its reaction.
	/// </summary>
	public void AddResource(Resource resource, int amount, bool changeFxText)
	{
		Init();
		if (amount <= 0)
		{
			return;
		}

		long sum = (long)mAmounts[resource] + amount;
		mAmounts[resource] = (int)Math.Min(sum, (long)mMaxima[resource]);
		RaiseChanged(resource);
		if (changeFxText && !IsAtResourceLimit(resource))
		{
			PlayDisplayAnimation(resource, ResourceDisplay.ResourceAnimation.kSmile);
		}
	}

	/// <summary>
	/// Counts one picked-up unit that is still on its way to the HUD.
	/// </summary>
	public void AddTemporary(Resource resource)
	{
		Init();
		mTemporary[resource]++;
	}

	/// <summary>
	/// The pickup arrived (and was added with AddResource); it no longer counts as temporary.
	/// </summary>
	public void RemoveTemporary(Resource resource, int amount)
	{
		Init();
		mTemporary[resource] = Mathf.Max(0, mTemporary[resource] - amount);
	}

	#endregion

	#region Storage

	public bool IsResourceUnlimited(Resource resource)
	{
		Init();
		return !mStorages.ContainsKey(resource);
	}

	/// <summary>
	/// True when the amount, together with the pickups on their way, fills the storage.
	/// </summary>
	public bool IsAtResourceLimit(Resource resource)
	{
		Init();
		if (IsResourceUnlimited(resource))
		{
			return false;
		}
		return (long)mAmounts[resource] + mTemporary[resource] >= mMaxima[resource];
	}

	/// <summary>
	/// True when the storage has reached its largest size (always for unlimited resources).
	/// </summary>
	public bool IsResourceStorageMaxed(Resource resource)
	{
		Init();
		ResourceStorage storage;
		if (!mStorages.TryGetValue(resource, out storage))
		{
			return true;
		}
		return mStorageTiers[resource] >= storage.sizes.Length - 1;
	}

	/// <summary>
	/// Offers a larger storage for the resource: opens the resource's shop, whose storage upgrade
	/// tile sells the next size (greyed out at the largest), unless the resource has no storage.
	/// </summary>
	public void RequestStorageIncrease(Resource resource, bool shouldPause)
	{
		if (IsResourceUnlimited(resource))
		{
			return;
		}

		PopupQueue.PopupResourceShopParameters parameters = new PopupQueue.PopupResourceShopParameters();
		parameters.Resource = resource;
		parameters.ShouldPause = shouldPause;
		parameters.AddBackgroundPlane = true;
		parameters.ShopVisibility = PopupQueue.Visibility.kHide;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
		PopupQueue.CreatePopup<PopupResourceShop>(parameters);
	}

	/// <summary>
	/// The storage size before the current one (the current one in the first tier).
	/// </summary>
	public int GetPreviousStorageSize(Resource resource)
	{
		Init();
		ResourceStorage storage;
		if (!mStorages.TryGetValue(resource, out storage))
		{
			return mMaxima[resource];
		}
		return storage.sizes[Mathf.Max(0, mStorageTiers[resource] - 1)];
	}

	/// <summary>
	/// The storage size the next upgrade gives (the current one when maxed).
	/// </summary>
	public int GetNextStorageSize(Resource resource)
	{
		Init();
		ResourceStorage storage;
		if (!mStorages.TryGetValue(resource, out storage))
		{
			return mMaxima[resource];
		}
		return storage.sizes[Mathf.Min(storage.sizes.Length - 1, mStorageTiers[resource] + 1)];
	}

	/// <summary>
	/// Price of the next storage upgrade, in GetRelatedResource(resource); 0 when maxed.
	/// </summary>
	public int GetPriceForStorageUpgrade(Resource resource)
	{
		Init();
		ResourceStorage storage;
		if (!mStorages.TryGetValue(resource, out storage) || IsResourceStorageMaxed(resource))
		{
			return 0;
		}

		int tier = mStorageTiers[resource];
		if (storage.upgradePrices == null || storage.upgradePrices.Length == 0)
		{
			return 0;
		}
		return storage.upgradePrices[Mathf.Min(tier, storage.upgradePrices.Length - 1)];
	}

	/// <summary>
	/// The resource that pays for the storage upgrades of resource.
	/// </summary>
	public Resource GetRelatedResource(Resource resource)
	{
		Init();
		ResourceStorage storage;
		if (mStorages.TryGetValue(resource, out storage))
		{
			return storage.upgradeResource;
		}
		return Resource.Gem;
	}

	/// <summary>
	/// Moves the storage of resource one tier up. The caller has paid for it.
	/// </summary>
	public void IncreaseLimit(Resource resource)
	{
		Init();
		if (IsResourceStorageMaxed(resource))
		{
			return;
		}

		mStorageTiers[resource]++;
		UpdateMaxima();
		RaiseChanged(resource);
	}

	/// <summary>
	/// The largest storage size of all limited resources at their current tiers.
	/// </summary>
	public int GetHighestResourceTier()
	{
		Init();
		int highest = 0;
		foreach (KeyValuePair<Resource, ResourceStorage> pair in mStorages)
		{
			highest = Mathf.Max(highest, mMaxima[pair.Key]);
		}
		return highest;
	}

	#endregion

	public Sprite GetShopResourceIcon(Resource resource)
	{
		if (shopResourceIcons != null)
		{
			for (int i = 0; i < shopResourceIcons.Length; i++)
			{
				if (shopResourceIcons[i] != null && shopResourceIcons[i].resource == resource)
				{
					return shopResourceIcons[i].icon;
				}
			}
		}
		return null;
	}

	#region Paying with gems

	/// <summary>
	/// Gems the player would pay for the part of amount that is missing of resource; 0 when the
	/// player has enough. Missing gems count one for one.
	/// </summary>
	public static int GetGemCostForMissingResource(Resource resource, int amount)
	{
		ResourceManager manager = GlobalGameObjects.ResourceManager;
		int owned = manager.ResourceAmounts[resource];
		int missing = Mathf.Max(0, amount - owned);
		if (missing == 0)
		{
			return 0;
		}
		if (resource == Resource.Gem)
		{
			return missing;
		}
		return Mathf.CeilToInt(missing * manager.gemsPerMissingUnit);
	}

	/// <summary>
	/// Gems for the shortfall of a whole price; entries of the same resource are added up first.
	/// </summary>
	public static int GetGemCostForMissingResources(IEnumerable<ShopItem.CurrencyPrices> prices)
	{
		int gems = 0;
		foreach (KeyValuePair<Resource, int> pair in SumByResource(prices))
		{
			gems += GetGemCostForMissingResource(pair.Key, pair.Value);
		}
		return gems;
	}

	/// <summary>
	/// The shortfall of a price: for each resource the player has too little of, how much is
	/// missing.
	/// </summary>
	public static ShopItem.CurrencyPrices[] GetMissingResources(IEnumerable<ShopItem.CurrencyPrices> prices)
	{
		ResourceManager manager = GlobalGameObjects.ResourceManager;
		List<ShopItem.CurrencyPrices> missing = new List<ShopItem.CurrencyPrices>();
		foreach (KeyValuePair<Resource, int> pair in SumByResource(prices))
		{
			int shortfall = pair.Value - manager.ResourceAmounts[pair.Key];
			if (shortfall > 0)
			{
				missing.Add(new ShopItem.CurrencyPrices(pair.Key, shortfall));
			}
		}
		return missing.ToArray();
	}

	private static List<KeyValuePair<Resource, int>> SumByResource(IEnumerable<ShopItem.CurrencyPrices> prices)
	{
		List<KeyValuePair<Resource, int>> sums = new List<KeyValuePair<Resource, int>>();
		if (prices == null)
		{
			return sums;
		}

		Dictionary<Resource, int> index = new Dictionary<Resource, int>();
		foreach (ShopItem.CurrencyPrices price in prices)
		{
			if (price == null || price.amount <= 0)
			{
				continue;
			}

			int position;
			if (index.TryGetValue(price.resource, out position))
			{
				sums[position] = new KeyValuePair<Resource, int>(price.resource, sums[position].Value + price.amount);
			}
			else
			{
				index[price.resource] = sums.Count;
				sums.Add(new KeyValuePair<Resource, int>(price.resource, price.amount));
			}
		}
		return sums;
	}

	/// <summary>
	/// Offers to cover missingResources for gemCost gems. On yes the gems are taken and onConfirm
	/// runs; the caller then spends what the player owns of the price. Without enough gems the
	/// gem shop opens instead, and after a purchase the offer comes back. On no onCancel runs.
	/// addResourceGraphic opens the resource bar beside the popup.
	/// </summary>
	public static void CreatePayWithGemsPopup(Action onConfirm, Action onCancel, int gemCost, ShopItem.CurrencyPrices[] missingResources, bool addResourceGraphic = false)
	{
		PopupQueue.PopupMissingResourcesParameters parameters = new PopupQueue.PopupMissingResourcesParameters();
		parameters.Title = "T_POPUP_NOT_ENOUGH_RESOURCES_TITLE";
		parameters.Text = "T_POPUP_NOT_ENOUGH_RESOURCES_TEXT";
		parameters.MissingResources = missingResources ?? new ShopItem.CurrencyPrices[0];
		parameters.Prices = new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(Resource.Gem, gemCost) };
		parameters.AddBackgroundPlane = true;
		parameters.ShouldPause = true;
		parameters.ResourceDisplayVisibility = addResourceGraphic ? PopupQueue.Visibility.kOpen : PopupQueue.Visibility.kKeepState;
		parameters.CallbackCancel = onCancel;
		parameters.CallbackConfirm = delegate()
		{
			ResourceManager manager = GlobalGameObjects.ResourceManager;
			if (manager.UseResource(Resource.Gem, gemCost, true))
			{
				if (onConfirm != null)
				{
					onConfirm();
				}
			}
			else
			{
				PopupQueue.PopupGemsParameters gemsParameters = new PopupQueue.PopupGemsParameters();
				gemsParameters.AddBackgroundPlane = true;
				gemsParameters.ShopVisibility = PopupQueue.Visibility.kHide;
				gemsParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
				gemsParameters.CallbackSuccess = delegate()
				{
					CreatePayWithGemsPopup(onConfirm, onCancel, gemCost, missingResources, addResourceGraphic);
				};
				gemsParameters.CallbackCancel = onCancel;
				PopupQueue.CreatePopup<PopupGems>(gemsParameters);
			}
		};

		PopupQueue.CreatePopup<PopupMissingResources>(parameters);
	}

	#endregion

	#region Pickups

	/// <summary>
	/// Drops count pickups of resource at position; they hop out and collect themselves after
	/// collectTimer seconds. A resource without a pickup is added at once.
	/// </summary>
	public static void SpawnResources(Resource resource, int count, Vector3 position, float collectTimer)
	{
		ObjectPool.ObjectType pickupType;
		if (!TryGetPickupType(resource, out pickupType))
		{
			GlobalGameObjects.ResourceManager.AddResource(resource, count, true);
			return;
		}

		for (int i = 0; i < count; i++)
		{
			GameObject pickup = ObjectPool.GetInstance().GetObject(pickupType, 0, false, true, position);
			if (pickup == null)
			{
				continue;
			}

			JumpOutOfEmitter jump = pickup.GetComponent<JumpOutOfEmitter>();
			if (jump == null)
			{
				jump = pickup.AddComponent<JumpOutOfEmitter>();
				jump.SetDeltas(new Vector3(-1.5f, 1f, 1f), new Vector3(1.5f, 1.5f, 1f));
				jump.OnActivated();
			}

			ResourceInputHandler input = pickup.GetComponent<ResourceInputHandler>();
			if (input != null)
			{
				input.autoCollectTimer = collectTimer;
			}
		}
	}

	private static bool TryGetPickupType(Resource resource, out ObjectPool.ObjectType pickupType)
	{
		switch (resource)
		{
			case Resource.Gem:
				pickupType = ObjectPool.ObjectType.kDefaultResourceGem;
				return true;
			case Resource.HappyStars:
				pickupType = ObjectPool.ObjectType.kDefaultResourceStar;
				return true;
			case Resource.Wool:
				pickupType = ObjectPool.ObjectType.kDefaultResourceWool;
				return true;
			case Resource.Wood:
				pickupType = ObjectPool.ObjectType.kDefaultResourceWood;
				return true;
			case Resource.Petal:
				pickupType = ObjectPool.ObjectType.kDefaultResourcePetal;
				return true;
			default:
				pickupType = ObjectPool.ObjectType.kNone;
				return false;
		}
	}

	#endregion

	private void RaiseChanged(Resource resource)
	{
		if (OnResourceChanged != null)
		{
			OnResourceChanged(resource);
		}
	}

	private void PlayDisplayAnimation(Resource resource, ResourceDisplay.ResourceAnimation animation)
	{
		ResourceDisplay display = GlobalGameObjects.ResourceDisplay;
		if (display == null)
		{
			return;
		}

		// Before the display has built its counters there is nothing to animate.
		Dictionary<Resource, int> shownResources = display.GetResourceDisplayOrder();
		if (!shownResources.ContainsKey(resource) || display.GetResourceDisplays().Length < shownResources.Count)
		{
			return;
		}

		// Only counters that are built (and can animate) react.
		GameObject counter = display.GetResourceDisplay(resource);
		if (counter != null && counter.GetComponentInChildren<Animator>() != null)
		{
			display.PlayResourceAnimation(resource, animation);
		}
	}
}
