/*
 * Describes one way to meet a sheep need: its kind, display name, sprite, the need it serves and
 * an adults-only flag. It is marked serializable so Unity can store it. IsAvailable decides
 * whether the player can use it now. Six actions (grass, puddle, throw, roll, cuddle, talk) are
 * always available. Clover needs the mushroom tutorial finished. Most item solutions need their
 * shop item unlocked. Hats and colours need enough shop items in their category, and the sled also
 * needs the winter environment.
 */
using UnityEngine;

[System.Serializable]
public class SheepNeedSolution
{
  /// <summary>
  /// Unity stores serialized enums as integers, so reordering or inserting members changes what
  /// existing data refers to.
  /// </summary>
  public enum Solution
  {
    kApple,
    kGrass,
    kWaterBucket,
    kPuddle,
    kCuddle,
    kFire,
    kCoffee,
    kInjection,
    kThrow,
    kRoll,
    kSeesaw,
    kSwing,
    kTrampoline,
    kClover,
    kHealingHerb,
    kFlower,
    kMilk,
    kHotWaterBottle,
    kScissors,
    kBanana,
    kBlackberry,
    kRamp,
    kTalk,
    kHat,
    kColor,
    kSled
  }

  public Solution solution;
  public string name;
  public Sprite sprite;
  public FlockSheep.Needs need;
  public bool AdultsOnly;

  /// <summary>
  /// Return wether this solution is available to the player
  /// !! HAS TO BE SYNC WITH ShopItemDetails.cs SheepNeedsSolutions !!
  /// </summary>
  /// <returns></returns>
  public bool IsAvailable()
  {
    // Fetched up front though only the kClover case uses it.
    TutorialSystem tutorialSystem = TutorialSystem.GetInstance();

    switch (solution)
    {
      case Solution.kGrass:
        return true;

      case Solution.kPuddle:
        return true;

      case Solution.kThrow:
        return true;

      case Solution.kRoll:
        return true;

      case Solution.kCuddle:
        return true;

      case Solution.kClover:
        return tutorialSystem.IsTutorialFinished<TutorialMushroom>();

      case Solution.kHealingHerb:
        return IsShopItemAvailable(ItemEnum.ItemHerbSeedling);

      case Solution.kFlower:
        return IsShopItemAvailable(ItemEnum.ItemFlowerSeedling);

      case Solution.kApple:
        return IsShopItemAvailable(ItemEnum.ItemApple);

      case Solution.kBanana:
        return IsShopItemAvailable(ItemEnum.ItemBanana);

      case Solution.kBlackberry:
        return IsShopItemAvailable(ItemEnum.ItemBlackberry);

      case Solution.kWaterBucket:
        return IsShopItemAvailable(ItemEnum.ItemWater);

      case Solution.kFire:
        return IsShopItemAvailable(ItemEnum.ItemCampFire);

      case Solution.kCoffee:
        return IsShopItemAvailable(ItemEnum.ItemCoffee);

      case Solution.kInjection:
        return IsShopItemAvailable(ItemEnum.ItemInjection);

      case Solution.kSeesaw:
        return IsShopItemAvailable(ItemEnum.ItemSeeSaw);

      case Solution.kSwing:
        return IsShopItemAvailable(ItemEnum.ItemSwing);

      case Solution.kTrampoline:
        return IsShopItemAvailable(ItemEnum.ItemTrampoline);

      case Solution.kMilk:
        return IsShopItemAvailable(ItemEnum.ItemMilkBottle);

      case Solution.kHotWaterBottle:
        return IsShopItemAvailable(ItemEnum.ItemHotWaterBottle);

      case Solution.kScissors:
        return IsShopItemAvailable(ItemEnum.ItemScissors);

      case Solution.kRamp:
        return IsShopItemAvailable(ItemEnum.ItemRamp);

      case Solution.kTalk:
        return true;

      case Solution.kHat:
        // More than two hat items, i.e. at least three, must be available.
        return ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kSheepHat) > 2;

      case Solution.kColor:
        // At least two colour items must be available.
        return ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kSheepColor) > 1;
      
      case Solution.kSled:
        // Requires both the unlocked sledge and the winter environment at the time of the call.
        return IsShopItemAvailable(ItemEnum.ItemSledge) && GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == Environments.kWinter;
    }

    // Every declared member has a case, so this is reached only for a value outside the enum, such
    // as a cast integer.
    Debug.Log("can not tell if solution " + solution + " is available or not!");
    return false;
  }

  private bool IsShopItemAvailable(ItemEnum item)
  {
    // Available means not locked in the shop.
    return (!GlobalGameObjects.ShopItemHolder.IsItemLocked(item));
  }
}
