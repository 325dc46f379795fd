/*
 * Placeable shop item that buys a new sheep and drops it at the target's position. OnRefresh
 * reprices the coin cost from the flock size. ActivateItem checks the type and CanBeBought, then
 * runs BuyItem with a callback that spawns a baby or an adult sheep, depending on tutorial
 * progress. Tutorial completion, the social quest event and analytics are all fired from that
 * callback. The caller's success and fail callbacks are reached through BuyItem or directly when
 * the purchase is refused.
 */
using UnityEngine;

public class ItemBuySheep : ItemPlaceable 
{
    public override void OnRefresh()
    {
        base.OnRefresh();

        // Only the first coin entry in itemPrice is repriced; the loop breaks after it, and any
        // other resources keep their set amounts.
        for( int i = 0; i < itemPrice.Count; ++i )
        {
            if( itemPrice[i].resource == Resource.Coin )
            {
                int sheepCount = GlobalGameObjects.FlockManager.GetSheepCount();
                // Price is 5 per sheep beyond the first, at least the sheep count and at most the
                // highest resource tier. With 4 sheep and a top tier of 10: (4-1)*5 = 15, above
                // 10, so the price is 10. With 1 sheep: 0 is raised to the minimum, 1.
                itemPrice[i].amount = Mathf.Clamp( (sheepCount-1) * 5, sheepCount, GlobalGameObjects.ResourceManager.GetHighestResourceTier() );
                break;
            }
        }

        // Raised after repricing so listeners read the new amount; the null check covers the case
        // with no subscribers.
        if( OnPriceChanged != null )
        {
            OnPriceChanged();
        }
    }

    public override void ActivateItem(InputHandler target, System.Action successCallback, System.Action failCallback)
    {
        // For any other item type nothing happens, and neither callback is invoked.
        if (itemType == ShopItem.ShopItemType.kTypePlaceableItem)
        {
            // When this fails, failCallback runs right away. CanBeBought may already have shown
            // the too-many-sheep popup.
            if (CanBeBought())
            {
                // Vector3 is a struct, so the spawn point is fixed at activation time even if the
                // target moves before BuyItem calls back.
                Vector3 targetPosition = target.transform.position;

                ShopItemSuccess onSuccess = () =>
                    {
                        TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
                        // After TutorialRollSheep is finished, purchases spawn a baby sheep forced
                        // into StateLanding. Before that, SpawnSheep is used instead. Both paths
                        // finish the same two tutorials and send PurchaseASheepEvent.
                        if (tutorialSystem.IsTutorialFinished<TutorialRollSheep>())
                        {
                            GameObject babySheep = GlobalGameObjects.SheepSpawner.SpawnBabySheep(targetPosition, true);
                            if (babySheep != null)
                            {
                                SheepStateMachine machine = babySheep.GetComponent<SheepStateMachine>();
                                if (machine != null)
                                {
                                    // A fresh StateLanding component is added and forced. If the
                                    // state machine is missing, the sheep still counts as bought
                                    // and the tutorials still finish.
                                    machine.ForceState(babySheep.AddComponent<StateLanding>());
                                }
                                tutorialSystem.FinishTutorial<TutorialShop>(0, false, targetPosition + Checkmark.OFFSET_SHEEP, null);
                                tutorialSystem.FinishTutorial<TutorialMoreSheep>(0, false, targetPosition + Checkmark.OFFSET_SHEEP, null);
                                SocialQuestManager.CallEvent(new SocialQuestManager.PurchaseASheepEvent());
                                return 1;
                            }
                        }
                        else if (GlobalGameObjects.SheepSpawner.SpawnSheep(targetPosition, true) != null)
                        {
                            tutorialSystem.FinishTutorial<TutorialShop>(0, false, targetPosition + Checkmark.OFFSET_SHEEP, null);
                            tutorialSystem.FinishTutorial<TutorialMoreSheep>(0, false, targetPosition + Checkmark.OFFSET_SHEEP, null);
                            SocialQuestManager.CallEvent(new SocialQuestManager.PurchaseASheepEvent());
                            return 1;
                        }
                        // Reached when either spawner returns null, including a null baby sheep,
                        // since the else-if belongs to the outer tutorial check.
                        return 0;
                    };

                // successCallback and the analytics event fire even when onSuccess returned 0. The
                // spawn result itself is passed back to BuyItem.
                BuyItem(() =>
                    {
                        int result = onSuccess();
                        if (successCallback != null)
                        {
                            successCallback();
                        }
                        GoogleAnalyticsHandler.LogEvent("NEW_SHEEP", "purchased in shop", 0);
                        return result;
                    }, () =>
                    {
                        if (failCallback != null)
                        {
                            failCallback();
                        }
                    }, false, target.gameObject);
            }
            else
            {
                if (failCallback != null)
                {
                    failCallback();
                }
            }
        }
    }

    public override bool ShowGreyscaledInShop()
    {
        if (base.ShowGreyscaledInShop())
        {
            return true;
        }
        // Also shown greyed once the flock reaches the maximum sheep count for the largest
        // pasture.
        return GlobalGameObjects.FlockManager.GetSheepCount() >= GlobalGameObjects.PastureLimitter.GetNumberOfMaxSheepForMaxPasture();
    }

    public override bool CanBeBought()
    {
        if (!base.CanBeBought())
        {
            return false;
        }
        if (GlobalGameObjects.FlockManager.IsNewSheepAllowed())
        {
            return true;
        }
        // CanBeBought has a visible side effect: each refusal for flock size shows the
        // too-many-sheep popup.
        GlobalGameObjects.FlockManager.ShowTooManySheepPopup();
        return false;
    }
}
