/*
 * Supplies shop item description text: for a locked item the unlock messages of its unfulfilled
 * requirements, one per line, otherwise the localized description; items locked either way show an
 * empty name.
 */
using UnityEngine;

public class ShopItemDescription : ItemDescription {
    public ShopItem shopItem;

    private string GetRequirements(){
        string result = string.Empty;
        if(shopItem.isLocked){
            mDescriptionMinTimer = 4.5f;
            for(int i = 0; i < shopItem.Requirements.Length; i++){
                if(!shopItem.Requirements[i].IsFulfilled()){
                    result += shopItem.Requirements[i].GetUnlockMessage() + "\n";
                }
            }
        }
        return result;
    }

    protected override string GetDescription(){
        string description = shopItem.GetLocalizedDescription();
        string requirements = GetRequirements();
        // A locked item whose requirements are all fulfilled yields no requirement text and falls
        // back to the description.
        return string.IsNullOrEmpty(requirements) ? description : requirements;
    }

    protected override string GetName() {
        return shopItem.isLocked || shopItem.IsLockedByEnvironment() ? string.Empty : shopItem.GetLocalizedDisplayName();
    }
}
