/*
 * Storage upgrade tests. Wool and stars are filled to their limits first, so a spawned wool pickup
 * finds the storage full. The upgrade is then bought once with stars, and afterwards the wool
 * shop's tile, now too dear, hands over to the gem popup.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public partial class PopupTests
{
	[Fact]
	public void FullStorageOffersTheUpgradeTileThatRaisesTheLimitForItsPriceOrAsksForGemsWhenShort()
	{
		StartGame();
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		// Wool at its limit, so the spawned pickup cannot be collected.
		resources.ResourceAmounts[Resource.Wool] = resources.ResourceMax[Resource.Wool];
		// Stars filled up to their own limit, so the first upgrade can be paid.
		resources.AddResource(Resource.HappyStars, resources.ResourceMax[Resource.HappyStars], true);
		ResourceManager.SpawnResources(Resource.Wool, 1, new Vector3(0f, 0f, 1f), 0.5f);
		StandIn.Run(3f);
		// Limit, stars and price are read before the upgrade so the changes can be checked.
		int max = resources.ResourceMax[Resource.Wool], stars = resources.ResourceAmounts[Resource.HappyStars];
		int price = resources.GetPriceForStorageUpgrade(Resource.Wool);

		// a tap on wool that finds the storage full offers the upgrade beside it
		Vector3 wool = Camera.main.WorldToScreenPoint(UnityEngine.Object.FindObjectsOfType<ResourceInputHandler>()
			.First(r => r.resourceType == Resource.Wool && r.WantsToClaim()).GetComponent<Collider>().bounds.center);
		Boot.Tap(new Vector2(wool.x, wool.y));
		StandIn.Run(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupStorageIncrease>());
		BootTap(Find("UpgradeResourceStorage").transform.Find("Root").gameObject);
		StandIn.Run(1f);
		Assert.True(resources.ResourceMax[Resource.Wool] > max);
		// The stars went down by exactly the upgrade price.
		Assert.Equal(stars - price, resources.ResourceAmounts[Resource.HappyStars]);

		// the wool counter opens the wool shop; its tile, short of stars now, closes it and offers gems
		BootTap(UnityEngine.Object.FindObjectsOfType<ResourceDisplayInputHandler>().First(h => h.resource == Resource.Wool).gameObject);
		StandIn.Run(1f);
		Assert.Equal(Resource.Wool, UnityEngine.Object.FindObjectOfType<PopupResourceShop>().GetResourceType());
		// After one upgrade the next price exceeds the stars left, which is what makes the tile
		// ask for gems.
		Assert.True(resources.GetPriceForStorageUpgrade(Resource.Wool) > resources.ResourceAmounts[Resource.HappyStars]);
		GameObject tile = Find("UpgradeResourceStorage").transform.Find("Root").gameObject;
		// The tile must be on screen, or the tap below would miss it.
		Assert.InRange(Boot.ScreenPoint(tile).y, 0f, Screen.height);
		BootTap(tile);
		StandIn.Run(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupMissingResources>());
		Assert.Null(UnityEngine.Object.FindObjectOfType<PopupResourceShop>());
		AssertNoExceptions();
	}
}
