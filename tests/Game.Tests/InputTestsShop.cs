using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>The shop with a gamepad in the running game (Boot): X opens it and hands it the pad.</summary>
public partial class InputTests
{
	private ShopHud OpenShopByPad()
	{
		Boot.Start();
		Boot.TapToGame();
		ShopHud shop = GlobalGameObjects.ShopHud;
		ConnectPad();
		// Not before the shop is there.
		Press(InputControlType.Action4); // X
		StandIn.Run(1f);
		Assert.False(shop.shopVisible);
		shop.EnableShop(); // as the shop tutorial does
		StandIn.Run(2f);
		Press(InputControlType.Action4);
		StandIn.Run(1f);
		Assert.True(shop.shopVisible);
		Assert.Same(shop.GetGamePadInputHandler(), GamePadController.GetGamePad(0).GetClaimee());
		return shop;
	}

	private static string[] Highlighted(ShopHud shop)
	{
		return shop.GetComponentsInChildren<HighlightableShopObject>().Where(h => h.IsHighlighted()).Select(h => h.name).ToArray();
	}

	[Fact]
	public void PadXOpensTheShop_TheStickWalksTabsAndRows_TheShouldersSwitchCategories()
	{
		ShopHud shop = OpenShopByPad();
		Assert.Equal(new[] { "category_tab_kSheepItem" }, Highlighted(shop));
		// Down the tab column and back up; the tabs below lie lower on the screen.
		Stick(0f, -1f);
		Assert.Equal(ShopItem.ShopItemCategory.kDecoObjects, shop.GetCurrentlyShownCategory());
		Assert.True(shop.GetCategoryInputHandler().GetCurrentCategoryTab().transform.position.y
			< shop.GetCategoryInputHandler().GetCategoryTabForCategory(ShopItem.ShopItemCategory.kSheepItem).transform.position.y);
		Stick(0f, 1f);
		Assert.Equal(ShopItem.ShopItemCategory.kSheepItem, shop.GetCurrentlyShownCategory());
		Press(InputControlType.RightBumper);
		Assert.Equal(ShopItem.ShopItemCategory.kDecoObjects, shop.GetCurrentlyShownCategory());
		Press(InputControlType.LeftBumper);
		Assert.Equal(ShopItem.ShopItemCategory.kSheepItem, shop.GetCurrentlyShownCategory());

		// Left into the list beside the tabs: its subcategories first, then the items, row by row.
		Stick(-1f, 0f);
		Assert.Equal(new[] { "kSheepColor" }, Highlighted(shop));
		Stick(0f, -1f);
		Assert.Equal(new[] { "kSheepHat" }, Highlighted(shop));
		Stick(0f, -1f);
		Assert.Equal(new[] { "ItemAlpecin" }, Highlighted(shop)); // the first item open from the start

		// X again closes it and the pad's cursor has the pad back.
		Press(InputControlType.Action4);
		StandIn.Run(1f);
		Assert.False(shop.shopVisible);
		Assert.Same(GamePadController.GetGamePad(0).GetCursorInputHandler(), GamePadController.GetGamePad(0).GetClaimee());
	}

	private static string[] Hints()
	{
		return GlobalGameObjects.GamePadHints.GetHints().Select(h => h.CombiDescription).ToArray();
	}

	[Fact]
	public void HintsFollowTheHandlerHoldingThePad_APlacesACampfireFromTheShop()
	{
		ShopHud shop = OpenShopByPad();
		ShopItem campfire = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemCampFire);
		campfire.Unlock(); // as its tutorial does
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wood, campfire.itemPrice.Single().amount, false); // as felled trees give
		Assert.Empty(Hints());
		Press(InputControlType.RightBumper);
		Stick(-1f, 0f);
		Assert.Equal(new[] { "ItemPlaceable" }, Highlighted(shop));

		// A on the campfire: the prop being placed holds the pad, its buttons are hinted.
		Press(InputControlType.Action1);
		StandIn.Run(1f);
		Assert.IsType<PlaceablePropInputHandler>(GamePadController.GetGamePad(0).GetClaimee());
		Assert.Equal(new[] { Strings.T_CONTROLS_CONFIRM, Strings.T_CONTROLS_CANCEL }, Hints());

		// A accepts: it is paid and stands, the shop has the pad back and hints nothing.
		Press(InputControlType.Action1);
		StandIn.Run(1f);
		Assert.Equal(0, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]);
		Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropCampfire));
		Assert.Same(shop.GetGamePadInputHandler(), GamePadController.GetGamePad(0).GetClaimee());
		Assert.Empty(Hints());
	}
}
