/*
 * Shows a context-sensitive hint for another tutorial. When started with a targetTutorial, it
 * queues an arrow whose callback copies that tutorial's hint type and text. The callback then
 * walks a chain of hint types, checking the pasture, the flock and resource stock until one
 * applies, and queues a speech bubble with the chosen text. Each pass either accepts the current
 * type or swaps in a fallback type for the next pass, and affordability checks turn the most
 * lacking resource of a shop item's price into a hint for gathering it. After solving, the state
 * is set back to available.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialHint : Tutorial {

    /// <summary>
    /// The tutorial whose hint this one presents; OnStart refuses to begin while it is null, and
    /// ChooseHintText reads its hintType and hintText and resets its hintTimer.
    /// </summary>
    public Tutorial targetTutorial = null;

    protected override void Init() {
        // Runs before the assignment below, so the false value is the one left in place after
        // init.
        base.Init();
        saveTutorialStateActive = false;
    }

    protected override bool OnStart() {
        // base.OnStart runs first; if it fails, targetTutorial is not checked and nothing is
        // queued.
        if (base.OnStart() && targetTutorial != null) {

            TutorialElement dot = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, true, false);
            // The hint text is chosen when the arrow completes rather than now, so it reflects the
            // pasture at that moment.
            dot.SetCallback(ChooseHintText);
            mTutorialElements.Enqueue(dot);
            // With this flag the tutorial is solved once the speech bubble queued by
            // ChooseHintText has run.
            mSolveOnQueueEnd = true;

            canBeSolvedDuringHighlight = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the price resource with the largest shortfall, or null when every price is covered.
    /// Example: a price of 10 Wool and 5 Wood with a stock of 4 Wool and 5 Wood gives shortfalls of
    /// 6 and 0, so Wool is returned. Max clamps surplus stock to a shortfall of zero, and the
    /// strict comparison keeps the earlier resource on a tie.
    /// </summary>
    private Resource? GetMostMissingResource(ItemEnum item) {
        int missingAmount = 0;
        Resource? resource = null;

        List<ShopItem.CurrencyPrices> prices = ShopItemHolder.GetInstance().GetItem(item).itemPrice;
        for (int i = 0; i < prices.Count; i++) {
            Resource resourceType = prices[i].resource;
            int missing = Mathf.Max(0, prices[i].amount - GlobalGameObjects.ResourceManager.ResourceAmounts[resourceType]);
            if (missing > missingAmount) {
                missingAmount = missing;
                resource = resourceType;
            }
        }

        return resource;
    }

    /// <summary>
    /// Returns false and switches hintType to a gathering hint when the largest shortfall is
    /// HappyStars, Petal, Wool or Wood. Returns true when nothing is missing or the shortfall is in
    /// any other resource, so the caller accepts its own hint. The changed hintType is what drives
    /// the next pass of ChooseHintText.
    /// </summary>
    private bool CheckItemAffordable(ItemEnum item) {
        Resource? missingResource = GetMostMissingResource(item);
        if (missingResource.HasValue) {
            switch (missingResource.Value) {
            case Resource.HappyStars:
                hintType = HintType.kHintHappystar;
                return false;
            case Resource.Petal:
                hintType = HintType.kHintPickFlowers;
                return false;
            case Resource.Wool:
                hintType = HintType.kHintScissors;
                return false;
            case Resource.Wood:
                hintType = HintType.kHintWood;
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns early without queuing a bubble when there is no target or when the chain reaches
    /// kHintNone.
    /// </summary>
    private void ChooseHintText() {
        if (targetTutorial == null) {
            return;
        }

        targetTutorial.hintTimer = 0;
        hintType = targetTutorial.hintType;
        hintText = targetTutorial.hintText;

        // Each pass handles the current hintType: it either sets valid (usually with hintText) or
        // changes hintType to a fallback for the next pass. Fallbacks can cycle: kHintWood with no
        // trees becomes kHintTree, whose affordability check can lead back to kHintWood when wood
        // is short. loopCount caps the search at 25 passes.
        bool valid = false;
        int loopCount = 25;
        while (!valid && loopCount > 0) {
            loopCount--;
            switch (hintType) {
            case HintType.kHintNone: {
                    Debug.LogWarning("No hint found for tutorial " + targetTutorial.ToString());
                    return;
                }
            // Keeps the text copied from the target tutorial unchanged.
            case HintType.kHintSpecific: {
                    valid = true;
                    break;
                }
            // Valid if any cloud in the pasture is a rain or thunder cloud; otherwise the hint
            // falls back to merging clouds.
            case HintType.kHintPuddle: {
                    List<GameObject> clouds = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kCloudCloud);
                    for (int i = 0; i < clouds.Count; i++) {
                        Cloud.CloudSizeController cloud = clouds[i].GetComponent<Cloud.CloudSizeController>();
                        if (cloud != null) {
                            if (cloud.IsRainCloud() || cloud.IsThunderCloud()) {
                                valid = true;
                                break;
                            }
                        }
                    }

                    if (!valid) {
                        hintType = HintType.kHintMergeClouds;
                    }

                    break;
                }
            case HintType.kHintMergeClouds: {
                    hintText = "T_HINT_MERGE_CLOUDS";
                    valid = true;
                    break;
                }
            case HintType.kHintScissors: {
                    List<GameObject> sheeps = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kSheepAdult);
                    for (int i = 0; i < sheeps.Count; i++) {
                        WoolSizeController sheep = sheeps[i].GetComponent<WoolSizeController>();
                        if (sheep != null) {
                            // Any adult sheep whose wool is not under the limit can be sheared;
                            // without one, the fallback is the wool hint.
                            if (sheep.GetWoolSize() != WoolSizeController.WoolSize.kUnderLimit) {
                                hintText = "T_CHALLENGE_DESC_COLLECT_WOOL";
                                valid = true;
                                break;
                            }
                        }
                    }

                    if (!valid) {
                        hintType = HintType.kHintWool;
                    }

                    break;
                }
            case HintType.kHintWool: {
                    hintText = "T_HINT_WOOL";
                    valid = true;
                    break;
                }
            case HintType.kHintHappystar: {
                    List<GameObject> stars = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceStar);
                    // With no stars in the pasture, the fallback is kHintPlay.
                    valid = stars.Count > 0;
                    if (valid) {
                        hintText = "T_HINT_HAPPY_STARS";
                    } else {
                        hintType = HintType.kHintPlay;
                    }

                    break;
                }
            case HintType.kHintPlay: {
                    int hungry = 0;
                    int thirsty = 0;
                    int cold = 0;
                    int poisoned = 0;
                    // Each sheep is counted only under its first need, checked in the order food,
                    // water, heat, poison. The first sheep with no need makes the play hint valid
                    // at once.
                    List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
                    for (int i = 0; i < sheeps.Count; i++) {
                        FlockSheep sheep = sheeps[i];
                        if (sheep.food.hasAttentionSlot) {
                            hungry++;
                        } else if (sheep.water.hasAttentionSlot) {
                            thirsty++;
                        } else if (sheep.heat.hasAttentionSlot) {
                            cold++;
                        } else if (sheep.poison.hasAttentionSlot) {
                            poisoned++;
                        } else {
                            valid = true;
                            hintText = "T_HINT_PLAY";
                            break;
                        }
                    }

                    // Picks the need shared by the most sheep. Ties go to the lower index because
                    // the comparison is strict, and with no sheep all counts stay zero and hunger
                    // is chosen. Example: 2 hungry, 3 thirsty and 1 cold gives index 1, the
                    // thirsty hint.
                    if (!valid) {
                        int[] preferredHint = new int[] { hungry, thirsty, cold, poisoned };
                        int preferredHintIndex = 0;
                        int max = 0;
                        for (int i = 0; i < preferredHint.Length; i++) {
                            if (preferredHint[i] > max) {
                                preferredHintIndex = i;
                                max = preferredHint[i];
                            }
                        }

                        switch (preferredHintIndex) {
                        case 0:
                            hintType = HintType.kHintHungry;
                            break;
                        case 1:
                            hintType = HintType.kHintThirsty;
                            break;
                        case 2:
                            hintType = HintType.kHintCold;
                            break;
                        case 3:
                            hintType = HintType.kHintPoisoned;
                            break;
                        }
                    }

                    break;
                }
            case HintType.kHintHungry: {
                    hintText = "T_HINT_HUNGRY";
                    valid = true;
                    break;
                }
            case HintType.kHintThirsty: {
                    hintText = "T_HINT_THIRSTY";
                    valid = true;
                    break;
                }
            case HintType.kHintCold: {
                    hintText = "T_HINT_COLD";
                    valid = true;
                    break;
                }
            case HintType.kHintPoisoned: {
                    hintText = "T_HINT_POISONED";
                    valid = true;
                    break;
                }
            // If the item can't be afforded, CheckItemAffordable has already replaced hintType, so
            // the next pass follows that gathering hint; hintText is set only on success.
            case HintType.kHintHat: {
                    valid = CheckItemAffordable(ItemEnum.ItemHatBasecap);
                    if (valid) {
                        hintText = "T_HINT_HAT";
                    }
                    break;
                }
            case HintType.kHintTree: {
                    valid = CheckItemAffordable(ItemEnum.ItemTreeSeedling);
                    if (valid) {
                        hintText = "T_TUTORIAL_TREE_03";
                    }

                    break;
                }
            case HintType.kHintWood: {
                    // Counts grown trees plus seedlings; with neither, the fallback is to plant a
                    // tree.
                    int treeCount = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTree).Count
                        + ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTreeSeedling).Count;
                    valid = treeCount > 0;
                    if (valid) {
                        hintText = "T_HINT_WOOD";
                    } else {
                        hintType = HintType.kHintTree;
                    }

                    break;
                }
            case HintType.kHintCampfire: {
                    valid = CheckItemAffordable(ItemEnum.ItemTreeSeedling);
                    if (valid) {
                        hintText = "T_TUTORIAL_CAMPFIRE_02";
                    }

                    break;
                }
            case HintType.kHintPlantFlowers: {
                    valid = CheckItemAffordable(ItemEnum.ItemFlowerSeedling);
                    if (valid) {
                        hintText = "T_HINT_PLANT_FLOWERS";
                    }

                    break;
                }
            case HintType.kHintFeedFlowers: {
                    // Flowers and flower seedlings both count; with none, the fallback is planting
                    // flowers.
                    int flowerCount = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower).Count
                        + ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling).Count;
                    valid = flowerCount > 0;
                    if (valid) {
                        hintText = "T_HINT_FEED_FLOWERS";
                    } else {
                        hintType = HintType.kHintPlantFlowers;
                    }

                    break;
                }
            case HintType.kHintPickFlowers: {
                    // Same count as for feeding, and picking also falls back to planting flowers.
                    int flowerCount = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower).Count
                        + ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling).Count;
                    valid = flowerCount > 0;
                    if (valid) {
                        hintText = "T_HINT_PICK_FLOWERS";
                    } else {
                        hintType = HintType.kHintPlantFlowers;
                    }

                    break;
                }
            }
        }

        // Warns when the pass budget is used up; the bubble below is still queued with whatever
        // text was last set.
        if (loopCount == 0) {
            Debug.LogWarning("hint text search stuck in infinite loop!");
        }

        // Shows the chosen text; because mSolveOnQueueEnd was set in OnStart, the tutorial is
        // solved when this bubble finishes the queue.
        mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, hintText, true));
    }

    public override bool GetShowCheckmark() {
        return false;
    }

    public override void OnSolved() {
        base.OnSolved();
        // Set after base.OnSolved, so whatever state the base leaves is replaced with
        // kStateAvailable.
        mState = TutorialState.kStateAvailable;
    }
}
