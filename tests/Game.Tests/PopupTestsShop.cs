/*
 * Shop, level unlock and tester menu tests in the running game. They reach the shop through the
 * HUD counters, raise levels by adding exactly the experience still needed, and turn on the static
 * DebugBuild flag for the tester menu only inside try/finally.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What shop, storage, level unlock and debug menu do in the running game (Boot).</summary>
public partial class PopupTests
{
	[Fact]
	public void GemCounterOpensTheGemShopWhereAnUnpaidPurchaseFailsWithAnImportantBanner()
	{
		StartGame();
		// The gem counter is the ResourceDisplayInputHandler whose resource is Gem.
		GameObject gems = UnityEngine.Object.FindObjectsOfType<ResourceDisplayInputHandler>().First(h => h.resource == Resource.Gem).gameObject;
		BootTap(gems);
		StandIn.Run(1f);
		PopupResourceShop shop = UnityEngine.Object.FindObjectOfType<PopupResourceShop>();
		Assert.NotNull(shop);
		Assert.Equal(Resource.Gem, shop.GetResourceType());

		BootTap(Find("RemoveAds"));
		StandIn.Run(1f);
		// The failure text is looked up through the language table, so it matches whatever
		// language is set.
		Assert.Contains(galrerel.Language.Get("T_INAPP_FAILED"), ActiveTexts());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ImportantMessageGems>());

		// Restore with nothing bought: the store answers nothing, the button waits for nothing.
		BootTap(Find("RestoreTransactions"));
		StandIn.Run(1f);
		Assert.False(Find("RestoreTransactions").transform.Find("Spinner").gameObject.activeSelf);
		AssertNoExceptions();
	}

	[Fact]
	public void ReachingAnItemsLevelUnlocksItWithTheItemUnlockMessage()
	{
		StartGame();
		PlayerStats stats = GlobalGameObjects.PlayerStats;
		ShopItemHolder holder = GlobalGameObjects.ShopItemHolder;
		// the sex change unlocks at level 4
		for (int level = stats.Level; level < 3; level++)
		{
			stats.Experience += stats.GetExperienceLeftForLevelUp();
			StandIn.Run(5f);
		}
		Assert.Equal(3, stats.Level);
		Assert.True(holder.IsItemLocked(ItemEnum.ItemSexChange));

		stats.Experience += stats.GetExperienceLeftForLevelUp();
		// Waits up to 20 s for a level-up message with two icons, the sex change and the
		// scarecrow.
		Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectsOfType<LevelUpMessage>().Any(m => m.mIcons != null && m.mIcons.Count == 2), 20f)); // with the scarecrow
		Assert.Equal(4, stats.Level);
		Assert.False(holder.IsItemLocked(ItemEnum.ItemSexChange));
		AssertNoExceptions();
	}

	[Fact]
	public void SettingsCheatButtonOpensTheTesterMenuWhoseButtonsRunTheirActions()
	{
		// DebugBuild is static; finally resets it so later tests run without the tester menu.
		StandIn.DebugBuild = true;
		try
		{
			Boot.Start();
			Boot.TapToGame();
			BootTap(GlobalGameObjects.PauseButtonController.gameObject);
			StandIn.Run(1f);
			BootTap(Find("button_cheats"));
			StandIn.Run(1f);
			// The tester menu replaces the settings popup, and the game stays paused.
			Assert.Null(UnityEngine.Object.FindObjectOfType<PopupSettings>());
			Assert.True(GlobalGameObjects.PauseHandler.IsPaused());

			int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
			BootTap(Find("Button_Give Gems"));
			StandIn.Run(0.5f);
			// Give Gems adds 100000.
			Assert.Equal(gems + 100000, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
			bool cheats = Config.CheatsEnabled();
			BootTap(Find("Button_Toggle Cheats"));
			StandIn.Run(0.5f);
			Assert.NotEqual(cheats, Config.CheatsEnabled());

			BootTap(Find("Button_Close"));
			StandIn.Run(0.5f);
			Assert.Null(Find("Button_Close"));
			// Closing the tester menu also unpauses.
			Assert.False(GlobalGameObjects.PauseHandler.IsPaused());
			AssertNoExceptions();
		}
		finally { StandIn.DebugBuild = false; }
	}
}
