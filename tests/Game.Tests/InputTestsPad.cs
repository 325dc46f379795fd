/*
 * Gamepad input tests: each starts the game through Boot, taps into play and connects a virtual
 * pad (mPad), then drives it frame by frame. SpawnWool drops one pickup. Steer moves the pad's
 * cursor toward a target by holding the left stick in short steps, and Hold is the single call
 * that sets the stick and advances frames. Asserts read game state through GlobalGameObjects, the
 * pad and the open popups. Stick and OpenShop wrap the same calls for menu navigation and for
 * reaching the shop.
 */
using System;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>Input in the running game (Boot) with a gamepad: highlight and A, collecting with the cursor, the shop.</summary>
public partial class InputTests
{
	/// <summary>A wool pickup dropped on the pasture that does not collect itself.</summary>
	private static ResourceInputHandler SpawnWool()
	{
		// Snapshot of the existing pickups, so the new one can be told apart afterwards; Single
		// then throws unless exactly one new, uncollected pickup appeared.
		ResourceInputHandler[] before = UnityEngine.Object.FindObjectsOfType<ResourceInputHandler>();
		ResourceManager.SpawnResources(Resource.Wool, 1, new Vector3(0f, 0f, 1f), 1000f);
		// Gives the spawn two seconds to create its pickup before the search.
		StandIn.Run(2f);
		return UnityEngine.Object.FindObjectsOfType<ResourceInputHandler>().Single(r => !before.Contains(r) && !r.isCollected);
	}

	/// <summary>Pushes the left stick toward the target until the pad's cursor is within pixels of it, then lets go.</summary>
	private void Steer(GamePad pad, Component target, float pixels)
	{
		// Capped at 300 one-frame steps; if the cursor never gets close enough the loop just ends,
		// the stick is still released, and the caller's asserts report the miss.
		for (int i = 0; i < 300; i++)
		{
			// Screen-space vector from the cursor to the target, recomputed each frame because the
			// cursor moves.
			Vector2 to = (Vector2)Camera.main.WorldToScreenPoint(target.transform.position) - (Vector2)pad.GetCursorScreenPosition(true);
			if (to.magnitude < pixels) break;
			// Half deflection toward the target whatever the distance: a gap of (300, 400) becomes
			// (0.3, 0.4).
			to = to.normalized * 0.5f;
			Hold(to.x, to.y, 1);
		}
		// Releases the stick for two frames so the cursor stops before the caller asserts.
		Hold(0f, 0f, 2);
	}

	/// <summary>Holds the left stick at x, y for some frames.</summary>
	private void Hold(float x, float y, int frames)
	{
		mPad.SetControl(InputControlType.LeftStickX, x);
		mPad.SetControl(InputControlType.LeftStickY, y);
		Frames(frames);
	}

	[Fact]
	public void PadHighlightsTheNearestPickup_AUsesIt()
	{
		Boot.Start();
		Boot.TapToGame();
		ConnectPad();
		GamePad pad = GamePadController.GetGamePad(0);
		ResourceInputHandler wool = SpawnWool();
		// Stops about 150 px short; the next assert shows that a near cursor highlights without
		// collecting.
		Steer(pad, wool, 150f);
		Assert.False(wool.isCollected);
		Assert.Same(wool.GetComponent<InputHandler>(), GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(pad.GetCursorInputHandler()));
		Press(InputControlType.Action1);
		Assert.True(wool.isCollected);
	}

	[Fact]
	public void PadAHeldOnAHungrySheepShowsOneNeedBubble()
	{
		Boot.Start();
		Boot.TapToGame();
		ConnectPad();
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps[0];
		// Low food makes this sheep hungry, so it has a need to show.
		sheep.food.value = -60f;
		Steer(GamePadController.GetGamePad(0), sheep, 40f);
		// A stays down for the following 30 frames rather than being tapped, so a held A must
		// still give only one bubble.
		mPad.SetControl(InputControlType.Action1, 1f);
		Frames(30);
		Assert.Single(Open<PopupSpeechbubble>());
		Press(InputControlType.Action2); // closes it while A is still held
		StandIn.Run(2f);
		Assert.Empty(Open<PopupSpeechbubble>());
	}

	[Fact]
	public void PadCursorCollectsThePickupUnderIt()
	{
		Boot.Start();
		Boot.TapToGame();
		ConnectPad();
		int wool = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];
		ResourceInputHandler pickup = SpawnWool();
		// Only 5 px away: the next assert expects the cursor alone to collect it, without A.
		Steer(GamePadController.GetGamePad(0), pickup, 5f);
		Assert.True(pickup.isCollected);
		// The count rises only after the collected wool has had time to arrive, hence the five
		// seconds.
		StandIn.Run(5f);
		Assert.Equal(wool + 1, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool]);
	}
}

public partial class InputTests
{
	private static ShopHud OpenShop()
	{
		ShopHud shop = GlobalGameObjects.ShopHud;
		shop.EnableShop(); // as the shop tutorial does
		StandIn.Run(2f);
		// Taps the chest that EnableShop brought on screen; this is what opens the shop.
		Boot.Tap(Boot.ScreenPoint(shop.GetChest()));
		StandIn.Run(1f);
		Assert.True(shop.shopVisible);
		return shop;
	}

	[Fact]
	public void BackKeyClosesAnOpenShop()
	{
		Boot.Start();
		Boot.TapToGame();
		ShopHud shop = OpenShop();
		BackKey();
		Assert.False(shop.shopVisible);
		Assert.Empty(Open<Popup>());
	}
}

public partial class InputTests
{
	/// <summary>
	/// A one-frame flick and three idle frames, so each call moves the highlight by one button.
	/// </summary>
	private void Stick(float x, float y)
	{
		Hold(x, y, 1);
		Hold(0f, 0f, 3);
	}

	[Fact]
	public void PadBOpensTheSettingsWhoseHintsShow_TheStickWalksItsButtons_APressesOne()
	{
		Boot.Start();
		Boot.TapToGame();
		ConnectPad();
		// Detects the sheep hints by their text key, so it works whatever language is set.
		Func<bool> sheepHints = () => GlobalGameObjects.GamePadHints.GetHints().Any(h => h.CombiDescription == "T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT");
		Steer(GamePadController.GetGamePad(0), GlobalGameObjects.FlockManager.mSheeps[0], 40f);
		Assert.True(sheepHints());
		Press(InputControlType.Action2);
		StandIn.Run(2f);
		PopupInputhandler popup = Assert.Single(Open<PopupSettings>()).GetComponent<PopupInputhandler>();
		// The settings popup now claims pad 0; the hints follow whichever input handler holds it.
		Assert.Same(popup, GamePadController.GetGamePad(0).GetClaimee());
		Assert.False(sheepHints()); // the hints follow the popup that holds the pad

		// Walks the settings grid: right to info, down to help, left to notify, up back to stats.
		Stick(1f, 0f);
		Assert.Equal("button_info", popup.GetHighlightedInputHandler().name);
		Stick(0f, -1f);
		Assert.Equal("button_help", popup.GetHighlightedInputHandler().name);
		Stick(-1f, 0f);
		Assert.Equal("button_notify", popup.GetHighlightedInputHandler().name);
		Stick(0f, 1f);
		Assert.Equal("button_stats", popup.GetHighlightedInputHandler().name);
		Press(InputControlType.Action1);
		StandIn.Run(2f);
		Assert.Single(Open<PopupStatistics>());
	}
}
