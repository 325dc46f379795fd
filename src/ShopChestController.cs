using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sits on the shop chest that ShopHud instantiates. A tap on the chest (through the chest's
/// ActivateOnTap) opens the shop, or closes it when it was open at the press (a lesson pointing at
/// the chest may open it with that same tap). It measures the chest and its
/// band for the shop layout, and counts the unlocked items (and the unlocked environment) the
/// player has not seen yet, shown as a number on the chest.
/// </summary>
public class ShopChestController : MonoBehaviour, IActivatableOnTap
{
    private const int TAP_PRIORITY = 100;
    private const float INDICATOR_HEIGHT = 0.3f;

    private ShopHud mShopHud = null;
    private ActivateOnTap mActivateOnTap = null;
    private List<ShopItem> mUnseenItems = new List<ShopItem>();
    private bool mUnseenEnvironment = false;
    private GameObject mIndicator = null;
    private CCText mIndicatorText = null;
    private bool mShopVisibleAtPress = false;

    public void Init()
    {
        this.mShopHud = this.GetComponentInParent<ShopHud>();

        this.mActivateOnTap = this.GetComponentInChildren<ActivateOnTap>(true);
        if (this.mActivateOnTap != null)
        {
            this.mActivateOnTap.RegisterActivatable(this);
        }

        this.CreateIndicator();
        this.UpdateIndicator();
    }

    void OnDestroy()
    {
        if (this.mActivateOnTap != null)
        {
            this.mActivateOnTap.UnregisterActivatable(this);
        }
    }

    /// <summary>
    /// Width of the band the item tiles hang on (the back band of the chest), in world units.
    /// A chest without such a band gives the width of the whole chest.
    /// </summary>
    public float GetWidthOfItemArea()
    {
        Transform band = this.FindPart("band_back_sprite");
        if (band != null)
        {
            Renderer bandRenderer = band.GetComponent<Renderer>();
            if (bandRenderer != null && bandRenderer.bounds.size.x > 0f)
            {
                return bandRenderer.bounds.size.x;
            }
        }
        return this.GetChestSize().x;
    }

    /// <summary>
    /// World size of the big chest ("chest_big_transform"), or of the whole chest if it has no
    /// such part: the bounds of all its renderers together.
    /// </summary>
    public Vector3 GetChestSize()
    {
        Transform chestBig = this.FindPart("chest_big_transform");
        Transform root = chestBig != null ? chestBig : this.transform;

        Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true).Where(r => this.mIndicator == null || !r.transform.IsChildOf(this.mIndicator.transform)).ToArray();
        if (renderers.Length == 0)
        {
            return Vector3.zero;
        }

        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        return bounds.size;
    }

    /// <summary>
    /// Unseen unlocked items, plus one for an unlocked environment not seen yet.
    /// </summary>
    public int GetAmountOfUnseenItems()
    {
        return this.mUnseenItems.Count + (this.mUnseenEnvironment ? 1 : 0);
    }

    public void OnItemUnlocked(ShopItem item)
    {
        if (item != null && !this.mUnseenItems.Contains(item))
        {
            this.mUnseenItems.Add(item);
        }
        this.UpdateIndicator();
    }

    public void OnUnlockedItemSeen(ShopItem item)
    {
        this.mUnseenItems.Remove(item);
        this.UpdateIndicator();
    }

    public void OnEnvironmentUnlocked()
    {
        this.mUnseenEnvironment = true;
        this.UpdateIndicator();
    }

    public void OnUnlockedEnvironmentSeen()
    {
        this.mUnseenEnvironment = false;
        this.UpdateIndicator();
    }

    //===================================================================================
    //TAP ON THE CHEST
    //===================================================================================
    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        this.mShopVisibleAtPress = this.mShopHud != null && this.mShopHud.shopVisible;
        return false;
    }

    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (justCleanUp || this.mShopHud == null || !Config.ShowShop || this.mShopHud.IsShopMoving())
        {
            return false;
        }

        if (this.mShopVisibleAtPress)
        {
            this.mShopHud.CloseShop();
        }
        else
        {
            this.mShopHud.OpenShop();
        }
        return true;
    }

    public int GetPriority()
    {
        return TAP_PRIORITY;
    }

    public bool ReceiveHitEvents()
    {
        return false;
    }

    //===================================================================================
    //UNSEEN INDICATOR
    //===================================================================================
    private Transform FindPart(string partName)
    {
        return this.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == partName);
    }

    /// <summary>
    /// Badge at the upper right of the chest: the category indicator sprite with the number of
    /// unseen unlocks on it. Hidden while there is nothing unseen.
    /// </summary>
    private void CreateIndicator()
    {
        if (this.mShopHud == null)
        {
            return;
        }

        Vector3 chestSize = this.GetChestSize();

        this.mIndicator = new GameObject("unseen_items_indicator");
        this.mIndicator.layer = this.gameObject.layer;
        this.mIndicator.transform.parent = this.transform;
        this.mIndicator.transform.localPosition = new Vector3(chestSize.x * 0.4f, chestSize.y * 0.4f, -0.05f);

        if (this.mShopHud.unlockedIndicatorCategory != null)
        {
            SpriteRenderer background = this.mIndicator.AddComponent<SpriteRenderer>();
            background.sprite = this.mShopHud.unlockedIndicatorCategory;
            float spriteHeight = background.sprite.bounds.size.y;
            if (spriteHeight > 0f)
            {
                this.mIndicator.transform.localScale = Vector3.one * (INDICATOR_HEIGHT / spriteHeight);
            }
        }

        GameObject label = new GameObject("unseen_items_label");
        label.layer = this.gameObject.layer;
        label.transform.parent = this.mIndicator.transform;
        label.transform.localPosition = new Vector3(0f, 0f, -0.01f);
        label.transform.localScale = Vector3.one;

        this.mIndicatorText = label.AddComponent<CCText>();
        if (this.mShopHud.materialChestUnlockedItems != null)
        {
            this.mIndicatorText.GetComponent<Renderer>().sharedMaterial = this.mShopHud.materialChestUnlockedItems;
        }
        this.mIndicatorText.Font = this.mShopHud.fontChestUnlockedItems != null ? this.mShopHud.fontChestUnlockedItems : BitmapManager.smallFont;
        this.mIndicatorText.Alignment = CCText.AlignmentMode.Center;
        this.mIndicatorText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        this.mIndicatorText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        this.mIndicatorText.Color = Color.white;
    }

    private void UpdateIndicator()
    {
        if (this.mIndicator == null)
        {
            return;
        }

        int amount = this.GetAmountOfUnseenItems();
        this.mIndicator.SetActive(amount > 0);
        if (this.mIndicatorText != null)
        {
            this.mIndicatorText.Text = amount.ToString();
        }
    }
}
