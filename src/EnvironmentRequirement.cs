/*
 * Ties items to the environment that must be unlocked before the item is available, and checks
 * that environment's current state. A static item-to-environment table is built on first use and
 * shared by every instance. GetRequirement hands out a requirement only for items listed in that
 * table. GetEnvironment resolves the item's environment once and caches it on the instance.
 * IsFulfilled and GetUnlockMessage both go through GetEnvironment, so the table is always built
 * before they read from it.
 */
using System.Collections.Generic;

/// <summary>
/// Demands an environment being unlocked before the requirement will be fullfilled.
/// </summary>
public class EnvironmentRequirement : Requirement
{
    /// <summary>
    /// Cached result of GetEnvironment; kUndefined means the lookup has not been done yet.
    /// </summary>
    private Environments mEnvironment = Environments.kUndefined;


    /// <summary>
    /// Stays null until InitializeItemMap runs; each public entry point checks for null and builds
    /// the table lazily.
    /// </summary>
    private static Dictionary<ItemEnum, Environments> mUnlockEnvironmentsForItem = null;

    /// <summary>
    /// Gets an environment requirement of an item.
    /// </summary>
    /// <param name="itemIdentifier"> Item identifier </param>
    public static EnvironmentRequirement GetRequirement( ItemEnum itemIdentifier )
    {
        if( mUnlockEnvironmentsForItem == null )
        {
            InitializeItemMap();
        }

        // Only listed items get a requirement; the item is stored on the new instance and its
        // environment is resolved later by GetEnvironment.
        if( mUnlockEnvironmentsForItem.ContainsKey( itemIdentifier ) )
        {
            return new EnvironmentRequirement() { mItemIdentifier = itemIdentifier };
        }
        else
        {
            // Null tells the caller that this item has no environment requirement, so callers must
            // check for it.
            return null;
        }
    }
    
    /// <summary>
    /// Gets the environment which has to be unlocked to fulfill the requirement.
    /// </summary>
    /// <returns> Environment type. </returns>
    public Environments GetEnvironment()
    {
        if( mUnlockEnvironmentsForItem == null )
        {
            InitializeItemMap();
        }

        // The lookup runs only while the cache is still undefined. On a miss, TryGetValue writes
        // the enum's default value into mEnvironment and a warning is logged.
        if( ( mEnvironment == Environments.kUndefined )
            && !mUnlockEnvironmentsForItem.TryGetValue( mItemIdentifier, out mEnvironment ) )
        {
            UnityEngine.Debug.LogWarning(mItemIdentifier + " has environment requirement but is missing in mUnlockEnvironmentsForItem Dictionary!");
        }

        return mEnvironment;
    }
    
    /// <summary>
    /// Initialize the item environment association lookup tabel.
    /// </summary>
    private static void InitializeItemMap()
    {
        // A fresh dictionary is assigned before filling, so the null checks elsewhere see it as
        // soon as building starts.
        mUnlockEnvironmentsForItem = new Dictionary<ItemEnum, Environments>();

        // Each call links every listed item to one environment; an item listed in two groups
        // counts as a duplicate.
        AddEnvironments(
            Environments.kFarm,

            ItemEnum.ItemBarrow,
            ItemEnum.ItemPinwheel,
            ItemEnum.ItemBirdhouse,
            ItemEnum.ItemBrokenWheel,
            ItemEnum.ItemBrokenBarrel,
            ItemEnum.ItemHeylevers,
            ItemEnum.ItemScareCrow
        );

        AddEnvironments(
            Environments.kPirate,
        
            ItemEnum.ItemHatPirate,
            ItemEnum.ItemHatScarf,
            ItemEnum.ItemBanana,
            ItemEnum.ItemBananaTreeSeedling,
            ItemEnum.ItemBottle,
            ItemEnum.ItemSteeringWheel,
            ItemEnum.ItemFigurehead,
            ItemEnum.ItemSaber,
            ItemEnum.ItemBarrel,
            ItemEnum.ItemAnchor,
            ItemEnum.ItemParrot,
            ItemEnum.ItemReeling,
            ItemEnum.ItemTreasure,
            ItemEnum.ItemBottleShip,
            ItemEnum.ItemFishTrap
        );

        AddEnvironments(
            Environments.kWildWest,
        
            ItemEnum.ItemHatSoldier,
            ItemEnum.ItemHatFeather,
            ItemEnum.ItemHatCowboy,
            ItemEnum.ItemAxe,
            ItemEnum.ItemGold,
            ItemEnum.ItemLamp,
            ItemEnum.ItemSkeleton,
            ItemEnum.ItemStake,
            ItemEnum.ItemSaddle,
            ItemEnum.ItemSkull,
            ItemEnum.ItemLeather,
            ItemEnum.ItemCactus,
            ItemEnum.ItemBottles
        );

        AddEnvironments(
            Environments.kWinter,
        
            ItemEnum.ItemIceSculpture,
            ItemEnum.ItemIlluminatedSheep,
            ItemEnum.ItemSki,
            ItemEnum.ItemSingingSanta,
            ItemEnum.ItemConiferSeedling,
            ItemEnum.ItemRamp,
            ItemEnum.ItemStreetLight,
            ItemEnum.ItemHatEarMuffs,
            ItemEnum.ItemHatFur,
            ItemEnum.ItemHatChristmas,
            ItemEnum.ItemHatWoolenCap,
            ItemEnum.ItemSledge
        );

    }

    /// <summary>
    /// Add an environment association to a list of items to the lockup tabel.
    /// </summary>
    /// <param name="environment">Environment to be associated.</param>
    /// <param name="items">Items which should be associated to the environment.</param>
    private static void AddEnvironments(Environments environment, params ItemEnum[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            // A duplicate is only logged here; Dictionary.Add on the next line then throws
            // ArgumentException, which stops the remaining registrations.
            if( mUnlockEnvironmentsForItem.ContainsKey( items[i] ) )
            {
                UnityEngine.Debug.LogWarning(items[i] + " is already registered in mUnlockEnvironmentsForItem Dictionary!");
            }

            mUnlockEnvironmentsForItem.Add(items[i], environment);
        }
    }

    public override bool IsFulfilled() {
        // Fulfilled when the item's environment is in the available or active state; every other
        // state counts as locked.
        EnvironmentData.State state = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(GetEnvironment()).GetState();
        return (state == EnvironmentData.State.kStateAvailable || state == EnvironmentData.State.kStateActive);
    }

    public override string GetUnlockMessage() {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        // The "scenario" placeholder in the localized text is filled with the display name of the
        // required environment.
        pars.Add("scenario", EnvironmentData.GetName(GetEnvironment()));
        return galrerel.Language.GetStringWithParams("T_ITEM_UNLOCK_BY_SCENARIO", pars);
        
    }


}
