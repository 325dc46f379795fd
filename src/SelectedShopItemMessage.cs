using UnityEngine;

/// <summary>
/// Notice with the name and icon of the item selected in the shop. It stays on screen as long as
/// that item is still selected, and only then counts down and fades out like other notices.
/// </summary>
public class SelectedShopItemMessage : TextWithIconMessage
{
    protected override void Update()
    {
        if (!this.mIsRemoving && this.IsItemStillSelected())
        {
            return;
        }
        base.Update();
    }

    private bool IsItemStillSelected()
    {
        ShopHud shopHud = GlobalGameObjects.ShopHud;
        if (shopHud == null)
        {
            return false;
        }

        ShopHudItem selected = shopHud.GetSelectedShopItem();
        if (selected == null || selected.GetShopItem() == null)
        {
            return false;
        }

        return galrerel.Language.Get(selected.GetShopItem().displayName) == this.MessageText;
    }
}
