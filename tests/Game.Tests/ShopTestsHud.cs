using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop screen in the running game: categories, tiles, descriptions.</summary>
public partial class ShopTests
{
	/// <summary>The running game with the shop open, as the tutorials open it.</summary>
	private static ShopHud OpenShop()
	{
		Boot.Start();
		Boot.TapToGame();
		ShopHud shop = GlobalGameObjects.ShopHud;
		shop.OpenShop();
		StandIn.Run(1f);
		return shop;
	}

	[Fact]
	public void TappingACategoryTabShowsThatCategorysTiles()
	{
		ShopHud shop = OpenShop();
		Assert.Equal(ShopItem.ShopItemCategory.kSheepItem, shop.GetCurrentlyShownCategory());
		CategoryTab deco = UnityEngine.Object.FindObjectsOfType<CategoryTab>().First(t => t.category == ShopItem.ShopItemCategory.kDecoObjects && !t.isBackButton);

		Boot.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(deco.transform.position + new Vector3(0f, -0.01f, 0f)));
		StandIn.Run(1f);

		Assert.Equal(ShopItem.ShopItemCategory.kDecoObjects, shop.GetCurrentlyShownCategory());
		ShopHudItem[] tiles = UnityEngine.Object.FindObjectsOfType<ShopHudItem>().Where(t => t.gameObject.activeInHierarchy).ToArray();
		Assert.NotEmpty(tiles);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ACentreTapOnEachSubcategoryTileOpensItsList()
	{
		ShopHud shop = OpenShop();
		foreach (ShopItem item in new[] { GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemColorBlue), GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemHatBasecap) })
		{
			ShowInTheShop(item); // from the sheep items, the hat's after the colours' back tab
			Assert.Equal(item.category, shop.GetCurrentlyShownCategory());
		}
		// Back to the sheep items, the colour tile tapped just above its lower edge.
		Boot.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(UnityEngine.Object.FindObjectsOfType<CategoryTab>().Single(t => t.isBackButton).transform.position));
		StandIn.Run(1f);
		SubCategoryShopItem colour = UnityEngine.Object.FindObjectsOfType<SubCategoryShopItem>().Single(t => t.gameObject.activeInHierarchy && t.category == ShopItem.ShopItemCategory.kSheepColor);
		Boot.Tap(new Vector2(Middle(colour).x, GlobalGameObjects.UICamera.WorldToScreenPoint(colour.GetComponentInChildren<SpriteRenderer>().bounds.min).y + 5f));
		StandIn.Run(1f);
		Assert.Equal(ShopItem.ShopItemCategory.kSheepColor, shop.GetCurrentlyShownCategory());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ALockedTileIsGreyedWithItsLockShown()
	{
		OpenShop();
		ShopHudItem tile = UnityEngine.Object.FindObjectsOfType<ShopHudItem>().First(t => t.gameObject.activeInHierarchy && t.GetShopItem().isLocked);
		ItemSelectionInputHandler list = tile.GetComponentInParent<ItemSelectionInputHandler>();
		SpriteRenderer icon = tile.transform.Find("shopIconContainer/counterRotator/_iconSprite").GetComponent<SpriteRenderer>();

		Assert.True(icon.color.a == 0f && icon.sharedMaterial == list.materialGrayscaled);
		Assert.Contains(tile.transform.GetComponentsInChildren<Transform>(), t => t.name.ToLower().Contains("lock") && t.gameObject.activeInHierarchy);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>A finger (and mouse) down at a screen point, held there hold seconds, moved along to another, then lifted.</summary>
	private static void Drag(Vector2 from, Vector2 to, float hold = 0f)
	{
		StandIn.SetMousePosition(from);
		StandIn.FeedTouch(0, from, TouchPhase.Began);
		StandIn.PressMouse(0);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.Run(hold);
		for (int i = 1; i <= 10; i++)
		{
			Vector2 p = Vector2.Lerp(from, to, i / 10f);
			StandIn.SetMousePosition(p);
			StandIn.FeedTouch(0, p, TouchPhase.Moved);
			StandIn.Step(StandIn.DefaultFrame);
		}
		StandIn.FeedTouch(0, to, TouchPhase.Ended);
		StandIn.ReleaseMouse(0);
		StandIn.Run(1f);
	}

	[Fact]
	public void ALongPressOnALockedItemTellsItsUnmetLevelWithoutItsName()
	{
		OpenShop();
		Vector2 point = ShowInTheShop(GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemInjection)); // locked until level 2

		StandIn.SetMousePosition(point);
		StandIn.FeedTouch(0, point, TouchPhase.Began);
		StandIn.PressMouse(0);
		StandIn.Run(1f);
		ShopItemDescription shown = UnityEngine.Object.FindObjectsOfType<ShopItemDescription>().Single(d => d.IsShown());
		string[] texts = StandIn.AllGameObjects.Where(g => g.activeInHierarchy && g.GetComponent<CCText>() != null && g.transform.IsChildOf(GlobalGameObjects.ShopHud.transform))
			.Select(g => g.GetComponent<CCText>().Text).ToArray();
		Assert.True(shown.shopItem.isLocked);
		Assert.Contains(string.Empty, texts); // no name
		Assert.Contains(shown.shopItem.Requirements.Single(r => !r.IsFulfilled()).GetUnlockMessage() + "\n", texts);

		StandIn.FeedTouch(0, point, TouchPhase.Ended);
		StandIn.ReleaseMouse(0);
		StandIn.Run(3f);
		Assert.True(shown.IsShown()); // a locked item's text stays at least 4.5 s
		StandIn.Run(2f);
		Assert.False(shown.IsShown());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>The only sheep dead, the buy-sheep tile (free, so no price tag) unlocked as the more-sheep lesson does, in the sheep
	/// items under the colour and hat tiles: pressed on the middle of what is drawn of it and dragged out, it brings out a sheep, at
	/// two scrolls of the list made by dragging it.</summary>
	[Fact]
	public void APressOnTheMiddleOfTheBuySheepTileBelowTheSubcategoryTilesDragsOutASheepAtTwoScrolls()
	{
		SheepTests.StartedSheep().health.value = -85f; // left to starve
		Assert.True(Boot.RunUntil(() => GlobalGameObjects.FlockManager.GetSheepCount() == 0, 60f));
		ShopItem buySheep = Item(ItemEnum.ItemBuySheep);
		buySheep.Unlock();
		Vector2 middle = ShowInTheShop(buySheep);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<SubCategoryShopItem>().Count(t => t.gameObject.activeInHierarchy && t.transform.position.y > Tile(buySheep).transform.position.y));

		PlaceablePropInputHandler sheep = DragOutOfTheShop(buySheep, new Vector2(700f, 250f)); // pressed on that middle
		Assert.NotNull(sheep);
		TapButton(sheep, "Button_Cancel");
		Drag(middle, middle + new Vector2(0f, 90f)); // the list pushed up
		Vector2 pushed = Middle(Tile(buySheep));
		Assert.True(Mathf.Abs(pushed.y - middle.y) > 50f);
		Drag(pushed, new Vector2(700f, 250f));
		sheep = PlaceablePropInputHandler.currentlyPlaced.GetComponent<PlaceablePropInputHandler>();
		TapButton(sheep, "Button_Accept");
		Assert.Equal(1, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>The open item list lies on the screen: in the sheep items (with their colour and hat tiles) and in the colour list,
	/// every tile's backing and icon lie within the screen. The lock badge and the price tags are left out: the host's are 1-unit
	/// placeholders, as wide as the whole shop.</summary>
	[Fact]
	public void EveryTileOfAnOpenListLiesOnTheScreen()
	{
		OpenShop();
		foreach (ItemEnum item in new[] { ItemEnum.ItemColorBlue, ItemEnum.ItemAlpecin })
		{
			ShowInTheShop(Item(item));
			Renderer[] tiles = UnityEngine.Object.FindObjectsOfType<Renderer>().Where(r => r.gameObject.activeInHierarchy && r.GetComponentInParent<HighlightableShopObject>() is ShopHudItem or SubCategoryShopItem
				&& (r.name == "StretchBox" || r.name == "_iconSprite" || r.name == "subcategoryBackground")).ToArray();
			Assert.True(tiles.Length > 10);
			Assert.All(tiles, r => Assert.InRange(GlobalGameObjects.UICamera.WorldToScreenPoint(r.bounds.min).x, 0f, Screen.width));
			Assert.All(tiles, r => Assert.InRange(GlobalGameObjects.UICamera.WorldToScreenPoint(r.bounds.max).x, 0f, Screen.width));
		}
	}
}
