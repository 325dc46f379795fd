// The popups' prefabs and scene values (see Scenes.cs): the storage upgrade tile in the resource
// shop, the storage upgrade popup's layout, the friends' requests overview's layout, the help
// board's slide animation, the notices' timing and the XP bubble at rest.
using System.Linq;
using calrivan.WeatherEngine;
using UnityEngine;

public static partial class Scenes
{
	static partial void PopupPrefabs()
	{
		// The resource shop (every resource but gems): the storage upgrade tile over its first two rows
		// and the ask-a-friend tile (named as ResourceShopLayout finds it) in the third.
		GameObject tile = StorageTile(2);
		GameObject gift = PrefabObject("Gift", typeof(GiftModule));
		gift.GetComponent<GiftModule>().GridWidth = 2;
		ResourceShopLayout shop = Resources.Load<GameObject>("Prefabs/PopupLayouts/ResourceShop").GetComponent<ResourceShopLayout>();
		shop.gameObject.layer = LayerMask.NameToLayer("UI"); // the layout gives its modules its layer
		shop.Rows = 3;
		shop.Columns = 2;
		shop.Modules = shop.Modules.Concat(new[] { new ModulePosition { ModulePrefab = tile, X = 0, Y = 0 }, new ModulePosition { ModulePrefab = gift, X = 0, Y = 2 } }).ToArray();

		// The popup a full storage offers: the tile, one row high, alone in a small layout.
		tile = StorageTile(1);
		GameObject storage = PrefabObject("UpgradeStorageSpace", typeof(UpgradeStorageSpaceLayout));
		UpgradeStorageSpaceLayout layout = storage.GetComponent<UpgradeStorageSpaceLayout>();
		layout.Rows = 1;
		layout.Columns = 2;
		layout.HeightPercentage = 0.4f;
		layout.maxTextHeight = 0.1f;
		layout.padding.top = 0.2f;
		layout.Modules = new[] { new ModulePosition { ModulePrefab = tile, X = 0, Y = 0 } };
		StandIn.AddAsset(PopupStorageIncrease.PREFAB_PATH, storage);

		// The friends' requests overview (world units; the screen is two high): its size, the elements
		// below the headline, the scroll area's height (its buttons take presses only inside it), and
		// the accept and reject buttons side by side with a gap.
		PopupGoogleGiftOverview.GifOverviewConfig gifts = PopupConfiguration.GoogleGiftConfig();
		gifts.Size = new Vector2(2.4f, 2f);
		gifts.TopOffset = 0.4f;
		gifts.ScrollAreaTextHeight = 0.6f;
		gifts.ButtonStretchBoxSize = new Vector2(0.3f, 0.12f);
		gifts.ButtonsIngoingSpacing = 0.1f;
		gifts.ButtonsIngoingOffset = new Vector2(0.3f, 0.03f);

		// The ask-a-friend popup (2 by 1.1, from its lower left corner): the four pickers two by two
		// below the headline (minus, icon, amount, plus on a bar), OK and Cancel along the bottom.
		PopupSocialRequest.PopupSocialRequestConfig social = PopupConfiguration.SocialRequestConfig();
		social.happyStarConfig = new PopupSocialRequest.ResourceConfig { position = new Vector3(0.1f, 0.55f, 0f) };
		social.woolConfig = new PopupSocialRequest.ResourceConfig { position = new Vector3(1.05f, 0.55f, 0f) };
		social.woodConfig = new PopupSocialRequest.ResourceConfig { position = new Vector3(0.1f, 0.3f, 0f) };
		social.petalConfig = new PopupSocialRequest.ResourceConfig { position = new Vector3(1.05f, 0.3f, 0f) };
		social.buttonSize = 0.15f;
		social.decreaseOffset = new Vector2(0.075f, 0.075f);
		social.increaseOffset = new Vector2(0.775f, 0.075f);
		social.iconSize = 0.15f;
		social.iconOffset = new Vector2(0.25f, 0.075f);
		social.barSize = new Vector2(0.85f, 0.15f);
		social.barOffset = Vector2.zero;
		social.textSize = new Vector2(0.3f, 0.1f);
		social.textOffset = new Vector2(0.5f, 0.075f);
		social.navigationButtonSize = 0.2f;
		social.cancelButtonOffset = new Vector2(0.6f, 0.12f);
		social.okButtonOffset = new Vector2(1.4f, 0.12f);

		// The help board's slides: one Animator playing the topics' states.
		GameObject game = GameObject.Find("Game");
		Set(game.GetComponent<PopupConfiguration>(), "tutorialAnimationPrefab", PrefabObject("TutorialAnimation", typeof(Animator)));
		// Notices stay two seconds and fade in and out in 0.3.
		MessageSystem messages = game.GetComponent<MessageSystem>();
		messages.displayDuration = 2f;
		messages.fadeDuration = 0.3f;
		// The XP bubble's animated value at rest (its idle clip): -1 leaves the bar alone.
		GameObject.Find("ExperienceDisplay").GetComponent<ExperienceDisplay>().bubblePrefab.GetComponent<ExperienceDisplayAnimation>().progressBarValue = -1f;
	}

	/// <summary>The storage upgrade tile, two cells wide and rows high, in its own units (one unit a cell).</summary>
	private static GameObject StorageTile(int rows)
	{
		GameObject tile = PrefabObject("UpgradeResourceStorage", typeof(UpgradeResourceStorageModule));
		UpgradeResourceStorageModule module = tile.GetComponent<UpgradeResourceStorageModule>();
		module.GridWidth = 2;
		module.GridHeight = rows;
		module.size = new Vector2(1.8f, rows - 0.25f);
		module.margin = 0.1f;
		module.borderSize = 0.1f;
		module.backgroundColor = Color.white;
		module.textColor = Color.white;
		module.textHeightOffset = -0.12f;
		module.barSize = new Vector2(1.5f, 0.28f);
		module.iconSize = 0.4f;
		module.arrowHeight = 0.175f;
		module.currentMaxWidthOffset = 0.3f;
		module.newMaxWidthOffset = 0.8f;
		module.buttonSize = new Vector2(0.6f, 0.25f);
		module.buttonHeightOffset = 0.05f;
		return tile;
	}
}
