/*
 * Keeps the player's level, experience and play time, which are saved through SaveGameValue
 * attributes, and turns experience into level-ups. Setting Experience runs CheckLevelUp, which
 * spends experience on as many levels as it covers. It gathers the items that shop checks report
 * as unlocked and shows one level-up message from a coroutine. The setter then updates the
 * experience display and statistics. CheckUnlocks and CheckEnvironmentUnlocks report newly
 * unlocked items and offer an unlocked environment for purchase. OnLoad refreshes the display and
 * hooks CheckUnlocks to the end of the main menu camera shot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PlayerStats : MonoBehaviour, ISavegameSerializeable
{
    public int MaxLevel;

    private int _level;
    private int _experience;

    private IEnumerator mLevelUpAction = null;
    
    [SaveGameValue]
	public int Level 
	{
        get
        {
            // The stored value is clamped to 1..MaxLevel and written back, so an out-of-range
            // loaded level is corrected on its first read.
            if( _level > this.MaxLevel || _level < 1 )
            {
                _level = Mathf.Clamp( _level, 1, this.MaxLevel );
            }

			return _level;
        }
        set
        {
            // Clamping means that ++Level at MaxLevel leaves the level unchanged.
            _level = Mathf.Clamp( value, 1, this.MaxLevel );
        }
    }

	[SaveGameValue]
	public int Experience
	{
        get
        {
            return _experience;
        }

        set
        {
            // CheckLevelUp assigns Experience itself, which re-enters this setter. Each level
            // gained therefore runs a nested CheckLevelUp, display update and statistics update.
            _experience = value;
            bool levelUp = CheckLevelUp();

            GlobalGameObjects.ExperienceDisplay.OnExperienceChanged( levelUp );
            GlobalGameObjects.StatisticsManager.UpdateExperience( _level, _experience );
        }
    }

    [SaveGameValue]
    public float TimePlayed { get; set; }

    private bool CheckLevelUp()
    {
        // Level-ups wait while the pool reports any exp bubble objects. The next Experience
        // assignment or GetLevelProgress call after that applies them.
        if( ObjectPool.GetInstance().GetObjectCount( ObjectPool.ObjectType.kDefaultExpBubble ) > 0 )
        {
            return false;
        }

        bool doLevelUp = false;
        List<IIconSupplier> unlockedItems = new List<IIconSupplier>();

        // The requirement is recomputed on each pass because it grows with the level.
        while( this.Experience >= this.GetExperienceRequiredForLevelUp() )
        {
            // Read before ++Level, since the requirement for the new level is larger than the one
            // being paid.
            int experienceRequired = this.GetExperienceRequiredForLevelUp();

            ++this.Level;
            doLevelUp = true;
            this.Experience -= experienceRequired;

            unlockedItems.AddRange( GlobalGameObjects.ShopItemHolder.CheckUnlocks() );

        }

        // Only one level-up message coroutine runs at a time; while one is pending, no second one
        // is started.
        if( doLevelUp && mLevelUpAction == null )
        {
            mLevelUpAction = TriggerLevelUp( unlockedItems );
            StartCoroutine( mLevelUpAction );
        }

        if( doLevelUp )
        {
            GlobalGameObjects.LeaderboardManager.UpdateLeaderboard();
        }

        return doLevelUp;
    }

    private void MoveToUnlockedEnvironment( EnvironmentData environment, ShopItem.CurrencyPrices price )
    {
        // If the player can pay, the price is spent and the environment is switched at once.
        // Otherwise a gem popup covers the shortfall. For example, a price of 100 with 60 held
        // lists 40 as missing, and accepting spends the 60 held.
        if( GlobalGameObjects.ResourceManager.HasResource( price.resource, price.amount ) )
        {
            GlobalGameObjects.ResourceManager.UseResource( price.resource, price.amount );
            environment.Buy();
            GlobalGameObjects.EnvironmentsManager.SetEnvironment( environment.environmentType, false );
        }
        else
        {
            ResourceManager.CreatePayWithGemsPopup(
                delegate
                {
                    // Pay full amount with Gems
                    GlobalGameObjects.ResourceManager.UseResource( price.resource,
                        GlobalGameObjects.ResourceManager.ResourceAmounts[ price.resource ] );
                    environment.Buy();
                    GlobalGameObjects.EnvironmentsManager.SetEnvironment( environment.environmentType, false );
                }
                , delegate { }
                , ResourceManager.GetGemCostForMissingResource( price.resource, price.amount )
                , new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices( price.resource,
                    price.amount - GlobalGameObjects.ResourceManager.ResourceAmounts[ price.resource ] ) }
                , true );
        }
    }

    private IEnumerator TriggerLevelUp( List<IIconSupplier> unlockedItems )
    {
        // Waits at least one frame, then keeps waiting until no input is active, so the message
        // does not open during a touch.
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while( GlobalGameObjects.InputMaster.HasActiveInputs() );

        //message box with level up
        List<GameObject> icons = null;
        // Icons stay null when nothing was unlocked.
        if( unlockedItems.Count > 0 )
        {
            icons = new List<GameObject>();
            for( int i = 0; i < unlockedItems.Count; i++ )
            {
                icons.Add( unlockedItems[ i ].SupplyIcon() );
            }
        }

        MessageSystem.ShowMessage<LevelUpMessage>( icons );

        // Cleared so that a later level-up can start a new message.
        mLevelUpAction = null;
    }

    private int GetExperienceRequiredForLevelUp()
    {
        int level = this.Level;

        // Level 1 needs 20, level 2 needs 27 and level 3 needs 36; each step adds 2 × level + 5.
        // For example, setting Experience to 50 at level 1 ends at level 3 with 3 left over.
        return ( level + 4) * level + 15;
    }
    public int GetExperienceLeftForLevelUp()
    {
        return GetExperienceRequiredForLevelUp() - this.Experience;
    }
    
    public float GetLevelProgress()
    {
        // Pending level-ups are applied first, so the ratio is taken against the current level's
        // requirement.
        this.CheckLevelUp();
        int createExp = GetExperienceRequiredForLevelUp();
        var flo = (float)Experience / (float)createExp;
        // For example, 15 of the 27 needed at level 2 gives about 0.56; the result is clamped to
        // 0..1.
        return Mathf.Clamp01( flo );
    }

    private void Update()
    {
        this.TimePlayed += RealTimesystem.RealDeltaTime;
    }

    public bool CheckEnvironmentUnlocks( System.Action callbackSuccess = null  , System.Action callbackFailure = null )
    {
        List<IIconSupplier> checkUnlocks = GlobalGameObjects.EnvironmentsManager.CheckUnlocks();
        // The method returns inside the loop, so only the first unlocked environment gets a popup
        // per call.
        foreach( IIconSupplier iconSupplier in checkUnlocks )
        {
            EnvironmentData environment = (EnvironmentData)iconSupplier;
            PopupQueue.PopupUnlockedEnvironmentParameters p = new PopupQueue.PopupUnlockedEnvironmentParameters();
            p.environmentIcon = environment.icon;
            p.environmentName = environment.GetName();
            p.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
            p.FlockSizeVisibility = PopupQueue.Visibility.kHide;
            p.ShopVisibility = PopupQueue.Visibility.kHide;
            p.XpBarVisibility = PopupQueue.Visibility.kHide;
            p.newPrice = new ShopItem.CurrencyPrices( Resource.HappyStars, environment.GetFinalPrice() );
            if( environment.priceToBuy != 0 )
            {
                // Discount or markup in whole percent, against the base price. For example, a
                // final price of 80 on a base of 100 gives -20. The old price is shown only when
                // the percentage is not zero.
                p.percentage = (int)(environment.GetFinalPrice() - environment.priceToBuy) * 100 / environment.priceToBuy;
                if( p.percentage != 0 )
                    p.oldPrice = new ShopItem.CurrencyPrices( Resource.HappyStars, environment.priceToBuy );
            }
            // The caller's callback runs before the purchase attempt.
            p.successHandler = delegate()
            {
                if( callbackSuccess != null )
                {
                    callbackSuccess();
                }
                MoveToUnlockedEnvironment(environment, p.newPrice);
            };
            p.failureHandler = delegate()
            {
                if( callbackFailure != null )
                {
                    callbackFailure();
                }
            };
            PopupQueue.CreatePopup<PopupUnlockedEnvironment>(p);
            
            return true;
        }

        return false;
    }

    public void CheckUnlocks(bool intoMainmenu)
    {
        // Nothing is checked when the camera shot leads into the main menu.
        if (!intoMainmenu)
        {
            List<IIconSupplier> unlockedItems = new List<IIconSupplier>();
            // check environments, items, etc
            unlockedItems.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());

            if (unlockedItems.Count > 0)
            {
                List<GameObject> icons = null;
                {
                    icons = new List<GameObject>();
                    for (int i = 0; i < unlockedItems.Count; i++)
                    {
                        icons.Add(unlockedItems[i].SupplyIcon());
                    }
                }

                MessageSystem.ShowMessage<ItemUnlockMessage>(icons);
            }

            CheckEnvironmentUnlocks();
        }
    }

    #region [ISavegameSerializeable]
    
    /// <summary>
    /// Called when the objects in the save file have been loaded.
    /// </summary>
    /// <param name="attributes"> List of SaveGameValue attributes that were used when loading.</param>
    public void OnLoad( List<System.Type> attributes )
    {
        // update the ExperienceBar in the UI to reflect the state stored in the save file
        GlobalGameObjects.ExperienceDisplay.SetProgressBarValue( GetLevelProgress() );
        // Also subscribes CheckUnlocks to the main menu's camera shot event, which runs it when
        // the shot ends.
        GlobalGameObjects.ExperienceDisplay.UpdateLevelText();
        GlobalGameObjects.MainMenuController.onCamerashotEnded += CheckUnlocks;
    }
    #endregion
}
