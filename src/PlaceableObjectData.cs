using UnityEngine;

/// <summary>
/// Placement settings of an object that can be placed and moved on the pasture
/// (PlaceablePropInputHandler): the ground area it takes, where its buttons go, and how it may be
/// moved. Also finds the shop item the object is bought with.
/// </summary>
public class PlaceableObjectData : MonoBehaviour
{
    /// <summary>Half extents of the ground area the object takes (x along x, y along z).</summary>
    public Vector2 size = Vector2.one;
    /// <summary>Offset of that area from the object's position.</summary>
    public Vector3 offset = Vector3.zero;
    /// <summary>Extra height of the accept/cancel buttons above the object.</summary>
    public float buttonOffset = 0.0f;
    public bool startAtPasutreFront = true;
    public bool activateOnRelease = false;
    public bool clampInPastureBounds = true;
    public bool clampHeight = false;
    public bool checkCollisions = true;
    public bool renderOnTop = false;

    private ShopItem mShopItem = null;

    /// <summary>
    /// The shop item that places objects of this object's pool type (a placeable item first),
    /// or null if the shop has none.
    /// </summary>
    public ShopItem GetShopItem()
    {
        if (mShopItem != null)
        {
            return mShopItem;
        }

        Item item = GetComponent<Item>();
        if (item == null)
        {
            return null;
        }

        ShopItem[] shopItems = ShopItemHolder.GetInstance().GetAllShopItems();
        for (int i = 0; i < shopItems.Length; i++)
        {
            if (shopItems[i].poolType != item.poolType)
            {
                continue;
            }
            if (mShopItem == null || (shopItems[i].itemType == ShopItem.ShopItemType.kTypePlaceableItem && mShopItem.itemType != ShopItem.ShopItemType.kTypePlaceableItem))
            {
                mShopItem = shopItems[i];
            }
        }
        return mShopItem;
    }
}
