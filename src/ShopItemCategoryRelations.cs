using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The tree of the shop categories. Top-level categories are tabs of the shop; a subcategory is
/// shown as a tile in its parent's item list (before the items), and its items are listed in the
/// parent category too. Hats and colours are subcategories of the sheep items.
/// </summary>
public static class ShopItemCategoryRelations
{
    private static readonly Dictionary<ShopItem.ShopItemCategory, ShopItem.ShopItemCategory> sParents =
        new Dictionary<ShopItem.ShopItemCategory, ShopItem.ShopItemCategory>
        {
            { ShopItem.ShopItemCategory.kSheepColor, ShopItem.ShopItemCategory.kSheepItem },
            { ShopItem.ShopItemCategory.kSheepHat, ShopItem.ShopItemCategory.kSheepItem },
        };

    /// <summary>
    /// The category the given one is a subcategory of, or kNone for a top-level category (and
    /// for kNone itself), so that walking up the parents always ends.
    /// </summary>
    public static ShopItem.ShopItemCategory GetParentCategoryFor(ShopItem.ShopItemCategory category)
    {
        ShopItem.ShopItemCategory parent;
        if (sParents.TryGetValue(category, out parent))
        {
            return parent;
        }
        return ShopItem.ShopItemCategory.kNone;
    }

    /// <summary>
    /// The direct subcategories of the given category, in the order of the enum; empty if it
    /// has none.
    /// </summary>
    public static ShopItem.ShopItemCategory[] GetChildCategorysFor(ShopItem.ShopItemCategory category)
    {
        return sParents.Where(x => x.Value == category).Select(x => x.Key).OrderBy(x => (int)x).ToArray();
    }
}
