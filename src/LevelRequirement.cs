/*
 * Looks up the player level that an item or an environment needs, and checks the player's level
 * against it. Both tables are static and built together on first use. Environment levels are fixed
 * numbers. Item levels come from the order of AddLevel calls: each group gets the running counter,
 * starting at 2, and the counter then moves up by one. An instance targets either an item or an
 * environment; GetLevel resolves the number and caches it, and IsFulfilled and the two message
 * methods use it.
 */
using System.Collections.Generic;

/// <summary>
/// Demands a fixed level before the requirement will be fullfilled.
/// </summary>
[System.Serializable]
public class LevelRequirement : Requirement
{
    /// <summary>
    /// Cached required level; 0 means it is not resolved yet. A failed lookup leaves it at 0, so
    /// the lookup and its warning repeat on every call.
    /// </summary>
    private int mLevel;
    private Environments mEnvironment = Environments.kUndefined;
    /// <summary>
    /// Running level counter used by AddLevel; the first group registered gets level 2.
    /// </summary>
    private static int sLevelCount = 2;


    private static Dictionary<Environments, int> sUnlockLevelsForEnvironment;

    private static Dictionary<ItemEnum, int> sUnlockLevelsForItem;

    /// <summary>
    /// Gets a level requirement of an items.
    /// </summary>
    /// <param name="itemIdentifier"> Item identifier </param>
    public static LevelRequirement GetRequirement( ItemEnum itemIdentifier )
    {
        // Builds both tables, since InitializeItemMap fills the environment table as well.
        if( sUnlockLevelsForItem == null )
        {
            InitializeItemMap();
        }

        if( sUnlockLevelsForItem.ContainsKey( itemIdentifier ) )
        {
            return new LevelRequirement() { mItemIdentifier = itemIdentifier };
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// The null check uses the item table, but InitializeItemMap builds both tables together, so
    /// the environment table is ready too.
    /// </summary>
    public static LevelRequirement GetLevelRequirement(Environments environment) {
        if (sUnlockLevelsForItem == null) {
            InitializeItemMap();
        }

        if (sUnlockLevelsForEnvironment.ContainsKey(environment)) {
            // Only the environment is set here; GetLevel takes the environment branch only when
            // mItemIdentifier equals ItemEnum.PlaceHolder.
            return new LevelRequirement() { mEnvironment = environment };
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Gets the required level of an items.
    /// </summary>
    private int GetLevel()
    {
        if( sUnlockLevelsForItem == null )
        {
            InitializeItemMap();
        }

        // The lookup happens only while the cache is 0, so a requirement resolves its level once
        // at most.
        if( mLevel == 0 ) {
            if (mItemIdentifier != ItemEnum.PlaceHolder) {
                if (!sUnlockLevelsForItem.TryGetValue(mItemIdentifier, out mLevel)) {
                    UnityEngine.Debug.LogWarning(mItemIdentifier + " has level requirement but is missing in mUnlockLevelsForItem Dictionary!");
                }
            }
            else if (mEnvironment != Environments.kUndefined){
                // For example, kPirate resolves to 7 from the fixed table below.
                if (!sUnlockLevelsForEnvironment.TryGetValue(mEnvironment, out mLevel)) {
                    UnityEngine.Debug.LogWarning(mEnvironment + " has level requirement but is missing in mUnlockLevelsForEnvironment Dictionary!");
                }
            }
        }

        return mLevel;
    }

    /// <summary>
    /// Initialize the item level lookup tabel.
    /// </summary>
    private static void InitializeItemMap()
    {
        sUnlockLevelsForEnvironment = new Dictionary<Environments, int>();
        // Environment levels are set directly and do not go through sLevelCount.
        sUnlockLevelsForEnvironment.Add(Environments.kWinter, 4);
        sUnlockLevelsForEnvironment.Add(Environments.kPirate, 7);
        sUnlockLevelsForEnvironment.Add(Environments.kWildWest, 11);

        sUnlockLevelsForItem = new Dictionary<ItemEnum, int>();

        // The groups get levels in call order: this one is level 2, the next (water, barrow) is
        // level 3, and so on up to ItemColorBlue at level 28. Inserting or removing a group shifts
        // every later group's level by one.
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemInjection,
            ItemEnum.ItemGoblet
        } );

        AddLevel( new ItemEnum[] { 
            ItemEnum.ItemWater, 
            ItemEnum.ItemBarrow 
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemSexChange,
            ItemEnum.ItemScareCrow
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemGrassSeedling,
            ItemEnum.ItemBottle,
            ItemEnum.ItemEasterBasket
        });

        AddLevel( new ItemEnum[] {
            ItemEnum.ItemWateringCan,
            ItemEnum.ItemColorDarkBrown,
            ItemEnum.ItemColorBeige
        } );

        AddLevel( new ItemEnum[] {
            ItemEnum.ItemHatShepherd,
            ItemEnum.ItemHatBunny
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemBlackberry,
            ItemEnum.ItemBunnyTree
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemColorBrightBrown,
            ItemEnum.ItemColorBrightGrey
        });

        AddLevel( new ItemEnum[] {
            ItemEnum.ItemMilkBottle,
            ItemEnum.ItemSteeringWheel,
            ItemEnum.ItemEasterIslandStatue
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemHatFemale02,
            ItemEnum.ItemHatFloppy,
            ItemEnum.ItemHatEasterBasket
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemColorPink,
            ItemEnum.ItemHatEarMuffs
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemBrokenBarrel,
            ItemEnum.ItemHatWoolenCap
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemCoffee,
            ItemEnum.ItemTreasure
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemHatFemale01,
            ItemEnum.ItemHatViking
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemColorBrightOrange,
            ItemEnum.ItemAxe,
            ItemEnum.ItemFabergeEgg
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemBanana,
            ItemEnum.ItemHatSombrero,
            ItemEnum.ItemHatZylinder
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemBrokenWheel,
            ItemEnum.ItemHeylevers
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemApple,
            ItemEnum.ItemFigurehead,
            ItemEnum.ItemHatChinese
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemColorPurple,
            ItemEnum.ItemLamp
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemHatBeret,
            ItemEnum.ItemHatFemale03
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemPerfume,
            ItemEnum.ItemGold
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemHatFemale04,
            ItemEnum.ItemStake
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemColorBrightBlue,
            ItemEnum.ItemSaddle
        });
        AddLevel( new ItemEnum[] {
            ItemEnum.ItemHatFootball,
            ItemEnum.ItemParrot
        });
        AddLevel( new ItemEnum[] { ItemEnum.ItemColorBrightGreen });
        AddLevel( new ItemEnum[] { ItemEnum.ItemHatFemale06 });
        AddLevel( new ItemEnum[] { ItemEnum.ItemColorBlue });
    }

    /// <summary>
    /// Add the next level to a list of items to the lockup tabel.
    /// </summary>
    /// <param name="items">Items which should be associated to the level.</param>
    private static void AddLevel( params ItemEnum[] items )
    {
        // A duplicate item is logged and then Dictionary.Add throws ArgumentException, which stops
        // the rest of the build.
        for( int i = 0; i < items.Length; i++ )
        {
            if( sUnlockLevelsForItem.ContainsKey( items[ i ] ) )
            {
                UnityEngine.Debug.LogWarning(items[ i ] + " is already registered in mUnlockLevelsForItem Dictionary!");
            }

            sUnlockLevelsForItem.Add( items[ i ], sLevelCount );
        }

        // The counter moves up after every group, so each AddLevel call is exactly one level.
        sLevelCount++;
    }

    public override bool IsFulfilled()
    {
        // Met when the player's level is at least the required level. A level of 0 from a failed
        // lookup is met by any level.
        return ( GlobalGameObjects.PlayerStats.Level >= this.GetLevel() );
    }

    public override string GetUnlockMessage()
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        // The "number" placeholder receives the required level, here for an item.
        pars.Add( "number", GetLevel().ToString() );
        return galrerel.Language.GetStringWithParams( "T_ITEM_UNLOCK_BY_LEVEL", pars );
    }

    public string GetEnvironmentUnlockMessage(){
        Dictionary<string, string> pars = new Dictionary<string, string>();
        // Same level number, but in the text shown for a locked environment.
        pars.Add( "number", GetLevel().ToString() );
		return galrerel.Language.GetStringWithParams( "T_SCENARIO_LOCKED", pars );
	}

}
