/*
 * Picks one unlocked decoration item at random when initialized, stores it in mItem, and is
 * offered only while at least one such item exists. Both paths share GetUnlockedDecoItems, which
 * rebuilds the list from the shop on every call. The reward is three plus the truncated
 * difficulty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Place decoration objects of one kind, chosen when the challenge starts.
/// </summary>
public class ChallengeDecoCategory : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_DECO_CATEGORY";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    protected override void Initialize()
    {
        // One unlocked decoration item is chosen; only placing that item counts.
        List<ItemEnum> items = GetUnlockedDecoItems();
        if (items.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so with 4 items the index is 0 to
            // 3; with none, mItem is left unchanged.
            mItem = items[UnityEngine.Random.Range(0, items.Count)];
        }
    }

    public override bool IsAvailable()
    {
        return GetUnlockedDecoItems().Count > 0;
    }

    private static List<ItemEnum> GetUnlockedDecoItems()
    {
        List<ItemEnum> items = new List<ItemEnum>();
        ShopItemHolder holder = ShopItemHolder.GetInstance();
        if (holder == null)
        {
            // Without a shop holder the list is empty, which makes IsAvailable false.
            return items;
        }
        foreach (ItemEnum itemEnum in Enum.GetValues(typeof(ItemEnum)))
        {
            ShopItem item = holder.GetItem(itemEnum);
            if (item != null && !item.IsLocked()
                && (item.category == ShopItem.ShopItemCategory.kDecoObjects
                    || ShopItemCategoryRelations.GetParentCategoryFor(item.category) == ShopItem.ShopItemCategory.kDecoObjects))
            {
                items.Add(itemEnum);
            }
        }
        return items;
    }
}
