/*
 * Locks an item until the pasture limit right reaches a size that depends on the current
 * environment. A static table maps each item to per-environment sizes. GetRequirement builds the
 * table on its first call and returns a requirement only for items that are in it. IsFulfilled
 * later looks up the current environment's size and compares it with PastureLimitter's current
 * limit right.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlocked the item if the right pasture size has been reached.
/// </summary>
public class PastureSizeRightRequirement : Requirement
{
	
	/// <summary>
	/// One table entry passed to AddPastureSize: the item, the limit right it needs, and the
	/// environment where that need applies.
	/// </summary>
	private struct SizeRequirement
	{
		public ItemEnum item;
		public int size;
		public Environments environment;
		
		public SizeRequirement(ItemEnum _item, int _size, Environments _environment)
		{
			item = _item;
			size = _size;
			environment = _environment;
		}
	}
	
    /// <summary>
    /// Built lazily by InitializeItemMap. Each item maps to the limit right it needs in each
    /// environment.
    /// </summary>
    private static Dictionary<ItemEnum, Dictionary<Environments, int>> mUnlockPastureSizesForItem = null;
    public static PastureSizeRightRequirement GetRequirement(ItemEnum itemIdentifier)
    {
        // The table is built only here, so IsFulfilled can only run on an instance created after
        // this point.
        if(mUnlockPastureSizesForItem == null)
        {//init if needed
            InitializeItemMap();
        }

        // Items with no entry get null, which Requirement.AddRequirement treats as no requirement.
        if (mUnlockPastureSizesForItem.ContainsKey(itemIdentifier))
        {
            PastureSizeRightRequirement psrr = new PastureSizeRightRequirement();
            psrr.mItemIdentifier = itemIdentifier;
            return psrr;
        }
        return null;
    }

    /// <summary>
    /// Entries are grouped by size, one environment each, so at size 1 an ItemSaber needs limit
    /// right 1 only in kPirate.
    /// </summary>
    private static void InitializeItemMap()
    {
		mUnlockPastureSizesForItem = new Dictionary<ItemEnum, Dictionary<Environments, int>>();

		// A size of 0 is met by any limit right of 0 or more.
		AddPastureSize(new SizeRequirement(ItemEnum.ItemTreeSeedling, 0, Environments.kFarm));
		
		AddPastureSize(new SizeRequirement(ItemEnum.ItemTrampoline, 1, Environments.kFarm),
										   new SizeRequirement(ItemEnum.ItemSaber, 1, Environments.kPirate),
										   new SizeRequirement(ItemEnum.ItemSkull, 1, Environments.kWildWest),
										   new SizeRequirement(ItemEnum.ItemIceSculpture, 1, Environments.kWinter));

		AddPastureSize(new SizeRequirement(ItemEnum.ItemPinwheel, 2, Environments.kFarm),		
										   new SizeRequirement(ItemEnum.ItemReeling, 2, Environments.kPirate),
										   new SizeRequirement(ItemEnum.ItemCactus, 2, Environments.kWildWest),
										   new SizeRequirement(ItemEnum.ItemConiferSeedling, 2, Environments.kWinter));
		
		AddPastureSize(new SizeRequirement(ItemEnum.ItemBlackberryBushSeedling, 3, Environments.kFarm),		
										   new SizeRequirement(ItemEnum.ItemSwing, 3, Environments.kPirate),
										   new SizeRequirement(ItemEnum.ItemLeather, 3, Environments.kWildWest),
										   new SizeRequirement(ItemEnum.ItemStreetLight, 3, Environments.kWinter));
		
		AddPastureSize(new SizeRequirement(ItemEnum.ItemBirdhouse, 4, Environments.kFarm),		
										   new SizeRequirement(ItemEnum.ItemFishTrap, 4, Environments.kPirate),
										   new SizeRequirement(ItemEnum.ItemSkeleton, 4, Environments.kWildWest),
										   new SizeRequirement(ItemEnum.ItemRamp, 4, Environments.kWinter));
		
		// ItemWell appears four times but in four different environments, so all four entries are
		// kept under one item key without a warning.
		AddPastureSize(new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kFarm),		
										   new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kPirate),
										   new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kWildWest),
										   new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kWinter));
		
		AddPastureSize(new SizeRequirement(ItemEnum.ItemAppleTreeSeedling, 6, Environments.kFarm),
										   new SizeRequirement(ItemEnum.ItemBananaTreeSeedling, 6, Environments.kPirate),
										   new SizeRequirement(ItemEnum.ItemSeeSaw, 6, Environments.kWildWest),
										   new SizeRequirement(ItemEnum.ItemStove, 6, Environments.kWinter));
    }
	
	/// <summary>
	/// Merges each entry into the two-level table, creating an item's inner dictionary the first
	/// time that item is seen.
	/// </summary>
	private static void AddPastureSize(params SizeRequirement[] items)
	{
		for (int i = 0; i < items.Length; ++i)
		{
			if (mUnlockPastureSizesForItem.ContainsKey(items[i].item))
			{
				Dictionary<Environments, int> dict = mUnlockPastureSizesForItem[items[i].item];
				// A second entry for the same item and environment is logged and ignored, so the
				// first size stays.
				if (dict.ContainsKey(items[i].environment))
				{
					Debug.LogWarning(items[i].item + " is already registered for " + items[i].environment + " in mUnlockPastureSizesForItem Dictionary!");
				}
				else
				{
					dict.Add(items[i].environment, items[i].size);
				}
			}
			else
			{
				Dictionary<Environments, int> dict = new Dictionary<Environments, int>();
				dict.Add(items[i].environment, items[i].size);
				mUnlockPastureSizesForItem.Add(items[i].item, dict);
			}
		}
	}

    /// <summary>
    /// The environment is read on every call, not stored, so the answer follows environment
    /// switches.
    /// </summary>
    public override bool IsFulfilled()
    {
        Environments environment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
        Dictionary<Environments, int> dict;
        // For example, ItemCactus in kWildWest needs 2, so a current limit right of 1 gives false
        // and 2 or more gives true.
        if(mUnlockPastureSizesForItem.TryGetValue(mItemIdentifier, out dict))
        {
            int sizeValue = -1;
            // An item with no entry for the current environment, such as ItemCactus in kFarm,
            // falls through to false.
            if(dict.TryGetValue(environment, out sizeValue))
            {
                return GlobalGameObjects.PastureLimitter.GetCurrentLimitRight() >= sizeValue;
            }
        }
        return false;
    }

    public override string GetUnlockMessage()
    {
        // The message is the same for every item and does not include the required size.
        return galrerel.Language.Get("T_ITEM_UNLOCK_BY_PASTURE");
    }
}
