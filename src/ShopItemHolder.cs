/*
 * Lazily created singleton that loads every shop item prefab, instantiates each as a child and
 * indexes them. Items are indexed by identifier and under each category along that category's
 * parent chain. It keeps a cached per-category list of unlocked items. The list is rebuilt
 * whenever any item raises OnItemUnlocked, and once per item while loading. Category icons,
 * headlines and environments come from the serialized categoryIcons list, which Awake copies into
 * a dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopItemHolder : MonoBehaviour
{

    private static ShopItemHolder mInstance;
    /// <summary>
    /// On first call, instantiates the holder prefab from Resources and caches its component; later
    /// calls return the cached instance.
    /// </summary>
    public static ShopItemHolder GetInstance()
    {
        if (mInstance == null)
        {
            GameObject goPrefab = Resources.Load("Prefabs/prefabShopItemHolder") as GameObject;
            GameObject goInst = Instantiate(goPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            mInstance = goInst.GetComponent<ShopItemHolder>();
        }

        return mInstance;
    }

    [System.Serializable]
    public class CategoryIcon
    {
        public ShopItem.ShopItemCategory category;
        public Sprite icon;
        public Sprite backIcon;
        public string descriptionHeadline;
        public string descriptionContent;
        public Environments relatedEnvironment;
        public CategoryIcon(ShopItem.ShopItemCategory _category, Sprite _icon, Sprite _backIcon, string _descriptionHeadline, string _descriptionContent, Environments _relatedEnvironment)
        {
            category = _category;
            icon = _icon;
            backIcon = _backIcon;
            descriptionHeadline = _descriptionHeadline;
            descriptionContent = _descriptionContent;
            relatedEnvironment = _relatedEnvironment;
        }
    }

    [HideInInspector]
    public Sprite btnAccept;
    [HideInInspector]
    public Sprite btnCancel;
    [HideInInspector]
    public Sprite btnDustBin;
    [HideInInspector]
    public Sprite btnRandomize;
    [HideInInspector]
    public Material defaultMaterial;
    [HideInInspector]
    public Material desaturatedMaterial;
    [HideInInspector]
    public List<CategoryIcon> categoryIcons;

    /// <summary>
    /// Keyed by item identifier, so two prefabs with the same identifier make Awake throw in Add.
    /// </summary>
    private Dictionary<ItemEnum, ShopItem> mItems = new Dictionary<ItemEnum, ShopItem>();
    private Dictionary<ShopItem.ShopItemCategory, CategoryIcon> mDictCategoryIcons;
    /// <summary>
    /// Each item appears under its own category and every ancestor category. mUnlockedCategoryItems
    /// keeps the same keys, holding only unlocked items.
    /// </summary>
    private Dictionary<ShopItem.ShopItemCategory, List<ShopItem>> mCategoryItems = new Dictionary<ShopItem.ShopItemCategory, List<ShopItem>>();
    private Dictionary<ShopItem.ShopItemCategory, List<ShopItem>> mUnlockedCategoryItems = new Dictionary<ShopItem.ShopItemCategory, List<ShopItem>>();

    [HideInInspector]
    public Material moveObjectOverlayMaterial;

    public Sprite GetCategoryIcon(ShopItem.ShopItemCategory category)
    {
        // The indexer throws KeyNotFoundException for a category with no entry in categoryIcons.
        // The same holds for the other category getters.
        return mDictCategoryIcons[category].icon;
    }

    public Sprite GetBackIcon(ShopItem.ShopItemCategory category)
    {
        return mDictCategoryIcons[category].backIcon;
    }

    public string GetCategoryHeadline(ShopItem.ShopItemCategory category)
    {
        // Headline and content are stored as keys and translated on each call.
        return galrerel.Language.Get(mDictCategoryIcons[category].descriptionHeadline);
    }

    public string GetCategoryContent(ShopItem.ShopItemCategory category)
    {
        return galrerel.Language.Get(mDictCategoryIcons[category].descriptionContent);
    }

    public Environments GetCategoryEnvironment(ShopItem.ShopItemCategory category)
    {
        return mDictCategoryIcons[category].relatedEnvironment;
    }

    /// <summary>
    /// Each item's CheckUnlock is called; the items for which it returns true are collected and
    /// returned as icon suppliers.
    /// </summary>
    public List<IIconSupplier> CheckUnlocks()
    {
        List<IIconSupplier> unlockedIcons = new List<IIconSupplier>();

        foreach (ShopItem item in mItems.Values)
        {
            if (item.CheckUnlock())
            {
                unlockedIcons.Add(item);
            }
        }

        return unlockedIcons;
    }

    void Awake()
    {
        GlobalGameObjects.ResourceManager.OnResourceChanged += OnResourceChanged;

        // Moves the holder and its children, which are placed at its local origin, far from the
        // play area.
        transform.position = new Vector3(0, 10000, 0);

        mDictCategoryIcons = new Dictionary<ShopItem.ShopItemCategory, CategoryIcon>();
        // Add throws if categoryIcons lists the same category twice.
        for (int i = 0; i < categoryIcons.Count; i++)
        {
            mDictCategoryIcons.Add(categoryIcons[i].category, categoryIcons[i]);
        }
        
        GameObject[] items = Resources.LoadAll<GameObject>("Prefabs/Shop/ShopItems");

        foreach (GameObject child in items)
        {
            GameObject childObj = Instantiate(child) as GameObject;
            // Removes Unity's clone suffix so instance names match the prefab names.
            childObj.name = childObj.name.Replace("(Clone)", string.Empty);
            childObj.transform.parent = transform;
            childObj.transform.localPosition = Vector3.zero;

            childObj.AddComponent<SaveGameObjectItem>();

            ShopItem shopItem = childObj.GetComponent<ShopItem>();

            shopItem.OnItemUnlocked += OnItemUnlocked;
            mItems.Add(shopItem.itemIdentifier, shopItem);

            ShopItem.ShopItemCategory parentCategory = shopItem.category;
            // Walks up the parent chain until kNone. An item in category C with parent P lands in
            // both lists. An item in kNone is in no category list.
            while (parentCategory != ShopItem.ShopItemCategory.kNone)
            {
                if (!mCategoryItems.ContainsKey(parentCategory))
                {
                    mCategoryItems.Add(parentCategory, new List<ShopItem>());
                }

                mCategoryItems[parentCategory].Add(shopItem);
                parentCategory = ShopItemCategoryRelations.GetParentCategoryFor(parentCategory);
            }
            // Rebuilds the unlocked lists once per loaded item, so the last pass covers every
            // item.
            OnItemUnlocked();
        }
    }

    void OnDestroy()
    {
        foreach (var kvp in mItems)
        {
            kvp.Value.OnItemUnlocked -= OnItemUnlocked;
        }
    }

    /// <summary>
    /// Called whenever a shop item has been unlocked. Rebuilds the lists of
    /// unlocked items for all categories.
    /// </summary>
    public void OnItemUnlocked()
    {
        // New lists are created instead of clearing the old ones. Lists handed out earlier by
        // GetAvailableItemsForCategory keep their earlier contents.
        mUnlockedCategoryItems.Clear();

        foreach (KeyValuePair<ShopItem.ShopItemCategory, List<ShopItem>> item in mCategoryItems)
        {
            ShopItem.ShopItemCategory category = item.Key;
            List<ShopItem> unlockedItemsOfThisCategory = new List<ShopItem>();
            
            for (int i = 0; i < item.Value.Count; i++)
            {
                ShopItem shopItem = item.Value[i];
                if (!shopItem.IsLocked())
                {
                    unlockedItemsOfThisCategory.Add(shopItem);
                }
            }
            mUnlockedCategoryItems.Add(category, unlockedItemsOfThisCategory);
        }
    }
    
    public List<ShopItem> GetAvailableItemsForCategory(ShopItem.ShopItemCategory category)
    {
        if (mUnlockedCategoryItems.ContainsKey(category))
        {
            // Returns the cached list itself, not a copy; null means no item belongs to that
            // category or any of its subcategories.
            return mUnlockedCategoryItems[category];
        }

        return null;
    }

    public int GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory category)
    {
        List<ShopItem> availableItems = GetAvailableItemsForCategory(category);
        return availableItems != null ? availableItems.Count : 0;
    }

    public ShopItem[] GetAllShopItems()
    {
        return mItems.Values.ToArray();
    }

    public ShopItem GetItem(ItemEnum itemType)
    {
        ShopItem item = null;
        mItems.TryGetValue(itemType, out item);
        return item;
    }

    public bool IsItemLocked(ItemEnum itemType)
    {
        ShopItem item = GetItem(itemType);
        // An identifier with no loaded item counts as locked.
        return item != null ? item.IsLocked() : true;
    }

    public void RefreshAllItems()
    {
        for (int i = 0; i < mItems.Count; i++ )
        {
            // ElementAt walks the dictionary from the start on every step, so the loop does
            // quadratic work in the item count.
            mItems.ElementAt(i).Value.OnRefresh();
        }
    }

    public void OnResourceChanged(Resource resource)
    {

    }
}
