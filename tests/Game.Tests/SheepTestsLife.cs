/*
 * Drives a sheep through whole play scenarios and checks what comes of them. Each test starts a
 * game or takes a started sheep, then pushes it into a case in one of three ways: by setting its
 * need values, by dropping shop items near or onto it, or by faking mouse presses and moves. It
 * then advances time through StandIn and asserts on the flock, the sheep's state machine, its
 * looks or the player's resources. Shop items are unlocked and paid for by hand, in place of the
 * level and tutorial progress a player would have. Several tests pass a callback that StandIn runs
 * each step, recording every state type seen, so that short-lived states are not missed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The sheep, continued: life and death, items, weather, touch, save and load, and the
/// rules these rest on.
/// </summary>
public partial class SheepTests
{
	[Fact]
	public void ANewGameSpawnsTheFirstSheep()
	{
		// This goes through the menu rather than using StartedSheep, so the one sheep found is the
		// one the new game itself spawns.
		Boot.Start();
		Boot.TapToGame();
		// Assert.Single both fetches the sheep and fails if the new game spawned none or more than
		// one.
		FlockSheep sheep = Assert.Single(GlobalGameObjects.FlockManager.mSheeps);
		Assert.Equal("T_NAME_MALE_07", sheep.Name);
		Assert.Equal(FlockSheep.SheepGender.Male, sheep.gender);
		Assert.False(sheep.IsBaby());
	}

	[Fact]
	public void ABoughtSheepIsALambThatGrowsUp()
	{
		FlockSheep first = StartedSheep();
		ShopItem buy = ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemBuySheep);
		buy.Unlock(); // as the shop tutorial does
		// The drop point is a screen position; what the drag returns is handed to TapButton, which
		// presses its Button_Accept to confirm the purchase.
		ShopTests.TapButton(ShopTests.DragOutOfTheShop(buy, new Vector2(700f, 250f)), "Button_Accept");
		Boot.TapButton("ButtonYes"); // no coins: the shortfall is paid in gems
		// Gives the purchase time to add the lamb to the flock before the count is read.
		StandIn.Run(5f);
		Assert.Equal(2, GlobalGameObjects.FlockManager.GetSheepCount());
		FlockSheep lamb = GlobalGameObjects.FlockManager.mSheeps.Single(s => s != first);
		Assert.True(lamb.IsBaby());
		// The name is kept so the grown adult can be matched to this lamb by name, not by object.
		string name = lamb.Name;

		lamb.SetLifeTime(FlockSheep.BABY_TIME_UNTIL_GROW_UP - 10f); // near its grow-up, before it would starve untended
		// Starting 10 seconds short of BABY_TIME_UNTIL_GROW_UP, a 30-second run in quarter-second
		// steps passes the grow-up point with 20 seconds to spare.
		StandIn.Run(30f, 0.25f);
		// Still two: growing up neither removed the lamb nor added a sheep.
		Assert.Equal(2, GlobalGameObjects.FlockManager.GetSheepCount());
		// Looked up again rather than reusing lamb, so the check holds whether growing up keeps
		// the same object or puts a new one in its place.
		FlockSheep adult = GlobalGameObjects.FlockManager.mSheeps.Single(s => s != first);
		Assert.False(adult.IsBaby());
		Assert.Equal(name, adult.Name);
	}

	[Fact]
	public void ColourHatAndSexChangeItemsChangeTheSheep()
	{
		FlockSheep sheep = StartedSheep();
		BaseAnimationController looks = sheep.GetComponent<BaseAnimationController>();
		FlockSheep.SheepGender gender = sheep.gender;
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		// The method group GetItem maps each of the three item enums to its shop item.
		ShopItem[] items = Array.ConvertAll(new[] { ItemEnum.ItemColorBlue, ItemEnum.ItemHatBasecap, ItemEnum.ItemSexChange }, ShopItemHolder.GetInstance().GetItem);
		foreach (ShopItem item in items)
		{
			item.Unlock(); // as reaching its level does
			// Single also asserts that each item has exactly one price in one currency.
			ShopItem.CurrencyPrices price = item.itemPrice.Single();
			resources.AddResource(price.resource, price.amount, false); // as collected
			// Read after the grant, so the comparison below measures only what the purchase itself
			// takes.
			int before = resources.ResourceAmounts[price.resource];
			// Dropped on the sheep's own screen position, the item is used on that sheep; unlike
			// placed items, no accept button is pressed.
			ShopTests.DragOutOfTheShop(item, Camera.main.WorldToScreenPoint(sheep.transform.position));
			StandIn.Run(5f);
			// For example, granting 10 of a currency and then buying a 10-priced item must leave
			// the amount where it was before the grant.
			Assert.Equal(before - price.amount, resources.ResourceAmounts[price.resource]);
		}
		Assert.Equal(SheepColor.kBlue, looks.GetWoolColorType());
		Assert.Equal(CustomColor.GetColor(SheepColor.kBlue), looks.GetWoolColor());
		Assert.Equal(HatSpriteProvider.Hat.kHatBasecap, looks.GetHatSprite());
		Assert.Equal(AnimatedSprite.HatType.kDefault, looks.GetHatType());
		// Only inequality is checked, so the test holds whichever gender the started sheep has.
		Assert.NotEqual(gender, sheep.gender);
	}

	[Fact]
	public void ThunderFlashesTheSheepAndTakesAWoolStepAndRainCoolsIt()
	{
		FlockSheep sheep = StartedSheep();
		WoolSizeController wool = sheep.GetComponent<WoolSizeController>();
		// Wool at kSize2 leaves the strike a step to take off, down to kSize1.
		wool.SetWoolSize(WoolSizeController.WoolSize.kSize2, false);
		// A warm start gives the rain below room to cool it.
		sheep.heat.value = 50f;

		Assert.True(sheep.GetComponent<SheepThunderTarget>().Strike(7)); // a thunder cloud above it strikes
		Assert.IsType<StateFlashed>(sheep.GetComponent<SheepStateMachine>().GetCurrentState());
		Assert.Equal(WoolSizeController.WoolSize.kSize1, wool.GetWoolSize());
		// The lost wool step turns into exactly one wool resource lying in the pasture.
		Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceWool));
		Assert.True(sheep.health.value <= -Thunder.DAMAGE);
		StandIn.Run(5f);
		// The strike leaves the sheep in the flock, and within 5 seconds it has left the flashed
		// state.
		Assert.Contains(sheep, GlobalGameObjects.FlockManager.mSheeps);
		Assert.IsNotType<StateFlashed>(sheep.GetComponent<SheepStateMachine>().GetCurrentState());

		float heat = sheep.heat.value;
		sheep.GetComponent<SheepRainTarget>().HitByRain(60f); // a rain cloud above it
		// The cloud is looked for as a child of the object named sheep, under the name Unity's
		// Instantiate gives a copy of the rain_cloud prefab.
		Assert.NotNull(GameObject.Find("sheep").transform.Find("rain_cloud(Clone)"));
		StandIn.Run(2f);
		// Over 2 seconds at 3 a second heat would fall by 6, so a fall of more than 4 allows up to
		// 2 for the wool's warmth.
		Assert.True(sheep.heat.value < heat - 4f); // 3 a second, less the warmth of its wool
	}

	[Fact]
	public void ADraggedSheepIsLiftedAndThrownAndLands()
	{
		FlockSheep sheep = StartedSheep();
		SheepStateMachine states = sheep.GetComponent<SheepStateMachine>();
		List<Type> seen = new List<Type>();
		// NaN marks that no landing has been seen yet.
		float landedX = float.NaN;
		Action watch = () =>
		{
			ISheepState state = states.GetCurrentState();
			// Each state type is recorded once, in the order first seen, so landedX holds the
			// position at the first landing frame.
			if (state == null || seen.Contains(state.GetType())) return;
			seen.Add(state.GetType());
			if (state is StateLanding) landedX = sheep.transform.position.x;
		};
		float startX = sheep.transform.position.x;
		Vector3 screen = Camera.main.WorldToScreenPoint(sheep.transform.position);
		StandIn.SetMousePosition(screen);
		StandIn.PressMouse(0);
		for (int i = 1; i <= 20; i++) // drag it up, then fling it to the right
		{
			// For i from 1 to 15 the cursor rises 15 pixels a step, up to 225; for i from 16 to 20
			// it stays at 225 and moves right by 40, 80 and so on up to 200 pixels.
			StandIn.SetMousePosition(screen + (i <= 15 ? new Vector3(0f, 15f * i, 0f) : new Vector3(40f * (i - 15), 225f, 0f)));
			StandIn.Step(StandIn.DefaultFrame);
			watch();
		}
		StandIn.ReleaseMouse(0);
		// The watch callback keeps recording states during the 6 seconds of flight and landing
		// after release.
		StandIn.Run(6f, StandIn.DefaultFrame, watch);
		Assert.Contains(typeof(StateUserInputMove), seen);
		Assert.Contains(typeof(StateFalling), seen);
		Assert.Contains(typeof(StateLanding), seen);
		// The landing point lies more than 2 world units right of the start.
		Assert.True(landedX > startX + 2f); // carried and thrown to the right
	}

	[Fact]
	public void PullingTheTailRollsTheSheep()
	{
		Boot.Start();
		Boot.TapToGame();
		FlockSheep sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepAdult, 0, false, true,
			new Vector3(4f, GlobalGameObjects.WorldGenerator.GetGroundHeight(4f, 0f), 0f)).GetComponent<FlockSheep>(); // away from the middle
		SheepStateMachine states = sheep.GetComponent<SheepStateMachine>();
		List<Type> seen = new List<Type>();
		Action watch = () => { if (states.GetCurrentState() != null && !seen.Contains(states.GetCurrentState().GetType())) seen.Add(states.GetCurrentState().GetType()); };
		// Half a second lets the new sheep settle before its position and tail are read.
		StandIn.Run(0.5f);
		float startX = sheep.transform.position.x;
		Vector3 tail = sheep.GetComponentInChildren<SheepPartTailCollider>().transform.position;
		// The pull runs from the tail to a point 1.2 world units to its right, covered in ten even
		// steps by Lerp.
		Vector3 from = Camera.main.WorldToScreenPoint(tail), to = Camera.main.WorldToScreenPoint(tail + new Vector3(1.2f, 0f, 0f));
		StandIn.SetMousePosition(from);
		StandIn.PressMouse(0);
		// One step with the button down at the tail, so the press lands on the tail before the
		// cursor moves.
		StandIn.Step(StandIn.DefaultFrame);
		for (int i = 1; i <= 10; i++) // pull the tail back, away from its head
		{
			StandIn.SetMousePosition(Vector3.Lerp(from, to, i / 10f));
			StandIn.Step(StandIn.DefaultFrame);
			watch();
		}
		StandIn.ReleaseMouse(0);
		StandIn.Run(4f, StandIn.DefaultFrame, watch);
		// The first state recorded during the pull must already be the roll input state.
		Assert.Equal(typeof(StateUserInputRoll), seen[0]);
		Assert.Contains(typeof(StateRoll), seen);
		// The tail was pulled to the right, and the sheep ends more than 1 unit to the left.
		Assert.True(sheep.transform.position.x < startX - 1f); // shot off towards its head
	}

	[Fact]
	public void ATiredSheepSleepsUntilRestedAndAThirstyOneDrinks()
	{
		FlockSheep sheep = StartedSheep();
		SheepStateMachine states = sheep.GetComponent<SheepStateMachine>();
		sheep.energy.value = -70f;
		// Within 10 seconds at -70 energy the sheep is asleep.
		StandIn.Run(10f, 0.25f);
		Assert.IsType<StateSleeping>(states.GetCurrentState());
		float wokeWith = float.NaN;
		// The NaN check keeps only the energy at the first step it is no longer sleeping.
		StandIn.Run(150f, 0.25f, () => { if (float.IsNaN(wokeWith) && !(states.GetCurrentState() is StateSleeping)) wokeWith = sheep.energy.value; });
		Assert.True(wokeWith >= SheepValue.LIMIT_SATISFIED - 1f); // it slept until rested

		ShopItem bucket = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemWater);
		bucket.Unlock(); // as at level 3
		GlobalGameObjects.ResourceManager.AddResource(bucket.itemPrice.Single().resource, bucket.itemPrice.Single().amount, false);
		// The bucket is placed 2 units to the sheep's left.
		ShopTests.TapButton(ShopTests.DragOutOfTheShop(bucket, Camera.main.WorldToScreenPoint(sheep.transform.position + new Vector3(-2f, 0f, 0f))), "Button_Accept");
		// Thirst is set only after the bucket is in place.
		sheep.water.value = -40f;
		StandIn.Run(60f, 0.1f);
		Assert.True(sheep.water.value > 0f);
		Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(bucket.poolType)); // it drank the bucket up
	}

	[Fact]
	public void ASavedSheepComesBackAfterALoad()
	{
		FlockSheep sheep = StartedSheep();
		sheep.Name = "T_NAME_FEMALE_03";
		sheep.gender = FlockSheep.SheepGender.Female;
		sheep.statisticsLifeTime = 120f;
		sheep.food.value = -30f;
		sheep.heat.value = 10f;
		sheep.wool = 7f;
		sheep.GetComponent<WoolSizeController>().SetWoolSize(WoolSizeController.WoolSize.kSize3, false);
		sheep.GetComponent<BaseAnimationController>().SetSheepColor(SheepColor.kBlack, true);
		sheep.GetComponent<BaseAnimationController>().SetHatSprite(HatSpriteProvider.Hat.kHatBasecap, AnimatedSprite.HatType.kDefault);
		GoalTests.LeaveAndStartAgain(); // saved on leaving, loaded on the new start
		FlockSheep back = Assert.Single(GlobalGameObjects.FlockManager.mSheeps);
		Assert.Equal("T_NAME_FEMALE_03", back.Name);
		Assert.Equal(FlockSheep.SheepGender.Female, back.gender);
		// At least 120, because lifetime goes on counting between the save and the check.
		Assert.True(back.statisticsLifeTime >= 120f);
		Assert.InRange(back.food.value, -31f, -29f); // as saved, give or take half a second of drift
		Assert.InRange(back.heat.value, 9f, 12f);
		Assert.InRange(back.wool, 6.5f, 7.5f);
		Assert.Equal(WoolSizeController.WoolSize.kSize3, back.GetWoolSize());
		BaseAnimationController looks = back.GetComponent<BaseAnimationController>();
		Assert.Equal(SheepColor.kBlack, looks.GetWoolColorType());
		Assert.Equal(HatSpriteProvider.Hat.kHatBasecap, looks.GetHatSprite());
	}

	[Fact]
	public void NeedsStayAboveTheAlarmUntilTheTutorialsAreDoneThenPassThroughTheirStates()
	{
		Boot.Start(); // a new player: the tutorials are not done
		Boot.TapToGame();
		FlockSheep sheep = Assert.Single(GlobalGameObjects.FlockManager.mSheeps);
		// Both the current and the target drift are set, so food sinks at 20 a second from the
		// first step.
		sheep.food.valueChangeOverTime = sheep.food.valueChangeOverTimeTarget = -20f;
		StandIn.Run(10f);
		// At 20 a second, 10 seconds would take food down by 200, yet it must sit exactly at
		// LIMIT_LOW plus 1, a floor kept while the tutorials are not done.
		Assert.Equal(SheepValue.LIMIT_LOW + 1f, sheep.food.value);
		Assert.Null(Bubble());

		// A standalone value, outside any sheep, so the state rules are tested directly.
		CriticalSheepValue food = new CriticalSheepValue();
		food.value = -55f;
		food.value = -56f; // sinking on: the state follows the value the need had before
		Assert.Equal(SheepValue.State.Low, food.state);
		// At -56 after -55: state Low, mood falling 1.5, health unchanged.
		Assert.Equal(-1.5f, food.moodChange);
		Assert.Equal(0f, food.healthChange);
		food.value = -70f;
		food.value = -71f;
		Assert.Equal(SheepValue.State.VeryLow, food.state);
		// Compared to 3 decimal places, as the float need not be exactly -0.5.
		Assert.Equal(-0.5f, food.healthChange, 3);
		food.value = -90f;
		food.value = -95f;
		Assert.Equal(SheepValue.State.Lethal, food.state);
		Assert.Equal(-1f, food.healthChange);
		// Here a single assignment upward is enough for Satisfied.
		food.value = 60f;
		Assert.Equal(SheepValue.State.Satisfied, food.state);
		Assert.True(food.healthChange > 0f && food.moodChange > 0f);
	}

	[Fact]
	public void WoolAsksForScissorsFromTheThirdStepAndStopsGrowingAtTheMaximum()
	{
		FlockSheep sheep = StartedSheep();
		WoolSizeController wool = sheep.GetComponent<WoolSizeController>();
		wool.SetWoolSize(WoolSizeController.WoolSize.kSize2, false);
		// GetNeedsByImportance may give null, which counts as not asking for scissors.
		Assert.True(sheep.GetNeedsByImportance() == null || !sheep.GetNeedsByImportance().Contains(FlockSheep.Needs.kWool));
		wool.SetWoolSize(WoolSizeController.WoolSize.kSize3, false);
		Assert.Contains(FlockSheep.Needs.kWool, sheep.GetNeedsByImportance());

		wool.SetWoolSize(WoolSizeController.WoolSize.kSizeMaximum, false);
		sheep.wool = 20f;
		StandIn.Run(10f);
		// At the top size the wool counter is cleared to 0 within 10 seconds, and the size stays
		// at its maximum.
		Assert.Equal(0f, sheep.wool);
		Assert.Equal(WoolSizeController.WoolSize.kSizeMaximum, wool.GetWoolSize());
	}

	[Fact]
	public void TheRevivePriceRisesWithEachReviveUpToItsCap()
	{
		int[] prices = new int[3];
		int[] revives = { 0, 1, 4 };
		for (int i = 0; i < revives.Length; i++)
		{
			// The first sheep is the started one; the others spawn at x 0 and 3, so each tombstone
			// stands apart.
			FlockSheep sheep = i == 0 ? StartedSheep() : GlobalGameObjects.SheepSpawner.SpawnSheep(new Vector3(-3f + 3f * i, 0f, 0f)).GetComponent<FlockSheep>();
			sheep.reviveCount = revives[i];
			// Health at -85 and 8 seconds let the sheep die and leave a tombstone.
			sheep.health.value = -85f;
			StandIn.Run(8f);
			// Earlier tombstones remain, so the enabled one whose reviveCount matches this round
			// is chosen.
			Tombstone stone = UnityEngine.Object.FindObjectsOfType<Tombstone>().Single(t => t.enabled && t.reviveCount == revives[i]);
			Boot.Tap(Camera.main.WorldToScreenPoint(stone.GetComponent<Collider>().bounds.center));
			// The first price on the open yes/no popup is the revive price.
			prices[i] = ((PopupQueue.PopupYesNoPriceTextParameters)PopupQueue.currentlyOpenPopupParameters).Prices[0].amount;
			Boot.TapButton("ButtonNo"); // no, thanks
		}
		// With 0 revives the price is 5, with 1 it is 15, and with 4 it is capped at
		// GEM_COST_FOR_REVIVE.
		Assert.Equal(new[] { 5, 15, TombstoneManager.GEM_COST_FOR_REVIVE }, prices);
	}

	[Fact]
	public void TwoSheepFedFlowersGiveALamb()
	{
		FlockSheep he = StartedSheep();
		ShopItemHolder shop = ShopItemHolder.GetInstance();
		Array.ForEach(new[] { ItemEnum.ItemBuySheep, ItemEnum.ItemPuberty, ItemEnum.ItemFlowerSeedling }, i => shop.GetItem(i).Unlock()); // as their lessons and levels do
		ShopTests.TapButton(ShopTests.DragOutOfTheShop(shop.GetItem(ItemEnum.ItemBuySheep), Camera.main.WorldToScreenPoint(he.transform.position + new Vector3(-4f, 0f, 0f))), "Button_Accept"); // in its row, towards the middle
		Boot.TapButton("ButtonYes"); // no coins: paid in gems
		// Dropping the puberty item on the lamb's position makes it grow up at once.
		ShopTests.DragOutOfTheShop(shop.GetItem(ItemEnum.ItemPuberty), Camera.main.WorldToScreenPoint(GlobalGameObjects.FlockManager.mSheeps.Single(s => s != he).transform.position)); // onto the lamb
		StandIn.Run(5f);
		FlockSheep she = GlobalGameObjects.FlockManager.mSheeps.Single(s => s != he);
		Assert.False(she.IsBaby()); // the bought lamb, a ewe, grew up
		FlockSheep[] pair = { he, she };
		StandIn.Run(20f, 0.25f); // they grow hungry
		foreach (FlockSheep sheep in pair) // flowers planted beside each, in its row (a carried sheep keeps its depth)
		{
			ShopTests.TapButton(ShopTests.DragOutOfTheShop(shop.GetItem(ItemEnum.ItemFlowerSeedling), Camera.main.WorldToScreenPoint(sheep.transform.position + new Vector3(-1.5f, 0f, 0f))), "Button_Accept");
			Boot.TapButton("ButtonYes"); // the petals, paid in gems
		}
		bool together = false;
		// At most six rounds, stopping as soon as a third sheep exists.
		for (int i = 0; i < 6 && GlobalGameObjects.FlockManager.GetSheepCount() < 3; i++)
		{
			foreach (FlockSheep sheep in pair.Where(s => s.love.value >= -50f)) // one not yet ready for a partner is set down by its nearest flower
			{
				// The nearest flower is found by squared distance, which orders the same way as
				// distance without a square root.
				WorldTests.SetDownBeside(sheep, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling)
					.OrderBy(f => (f.transform.position - sheep.transform.position).sqrMagnitude).First().transform.position);
				StandIn.Step(StandIn.DefaultFrame); // the finger lifted before the next press
			}
			// Together is latched with or-assignment, so one step with both below -50 counts even
			// if love rises again later.
			StandIn.Run(15f, 0.1f, () => together |= pair.All(s => s.love.value < -50f)); // it eats while below its fill, each bite lowering its love
		}
		Assert.True(together); // both ready at once, they met
		Assert.Equal(3, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.True(GlobalGameObjects.FlockManager.mSheeps.Single(s => s != he && s != she).IsBaby());
	}

	[Fact]
	public void ASheepRidesTheSwingAgainOnceItsPlayHasFallen()
	{
		FlockSheep sheep = StartedSheep();
		ShopItem item = ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemSwing);
		item.Unlock(); // as reaching its level does
		// Every price of the swing is granted, whatever currencies it has.
		item.itemPrice.ToList().ForEach(p => GlobalGameObjects.ResourceManager.AddResource(p.resource, p.amount, false)); // as collected
		ShopTests.TapButton(ShopTests.DragOutOfTheShop(item, Camera.main.WorldToScreenPoint(sheep.transform.position + new Vector3(1.5f, 0f, 0f))), "Button_Accept"); // in the sheep's row
		// The placed swing is the one with an enabled collider within 5 units of the sheep.
		SwingController swing = UnityEngine.Object.FindObjectsOfType<SwingController>().Single(s => s.GetComponent<Collider>().enabled && Mathf.Abs(s.transform.position.x - sheep.transform.position.x) < 5f);
		GlobalGameObjects.ShopHud.CloseShop(); // its list lies over the pasture's left
		SheepStateMachine states = sheep.GetComponent<SheepStateMachine>();
		// Seconds spent in StateUseSwing, one entry per ride.
		float[] rides = new float[2];
		for (int i = 0; i < 2; i++)
		{
			// The first ride starts at once; the second waits 90 seconds.
			StandIn.Run(i == 0 ? 0f : 90f, 0.25f); // its play falls
			Carry(sheep, swing.transform.position.x);
			// Each 0.05-second step in the swing state adds 0.05; the lambda captures the loop's
			// i, which is right only because Run finishes before i changes.
			StandIn.Run(10f, 0.05f, () => rides[i] += states.GetCurrentState() is StateUseSwing ? 0.05f : 0f);
		}
		Assert.True(rides[0] > 2f);
		// The first ride must last over 2 seconds and the second over half a second.
		Assert.True(rides[1] > 0.5f); // had its play not fallen from the first ride's end, it would end in its first frame
	}

	[Fact]
	public void TheHostsSheepDriftsItsNeeds()
	{
		FlockSheep sheep = StartedSheep();
		float food = sheep.food.value;
		StandIn.Run(30f);
		// Food must fall by more than 10 in 30 seconds.
		Assert.True(sheep.food.value < food - 10f); // its prefab's drift

		// No exception or error may be logged during the whole run.
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception || l.Key == LogType.Error);
	}

	[Fact]
	public void ALongPressOnAThirstySheepShowsItsRemedyUntilATapClosesIt()
	{
		FlockSheep sheep = StartedSheep();
		ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemWater).Unlock(); // as at level 3
		sheep.water.value = -60f;
		// One second for the thirst to register before the press.
		StandIn.Run(1f);
		// One of the texts LongPress returns must hold the localized name of the water bucket.
		Assert.Contains(LongPress(sheep), t => t.Contains(galrerel.Language.Get("T_ITEM_NAME_WATER_BUCKET")));
		PopupSpeechbubble bubble = Assert.Single(UnityEngine.Object.FindObjectsOfType<PopupSpeechbubble>());

		// Tapping the bubble's button should close it.
		Boot.Tap(Boot.ScreenPoint(bubble.GetComponentInChildren<ButtonInputHandler>().gameObject));
		StandIn.Run(1f);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopupSpeechbubble>());
	}

	[Fact]
	public void APoisonedSheepThatEatsAHerbGetsBetter()
	{
		FlockSheep sheep = StartedSheep();
		sheep.poison.value = -60f;
		sheep.food.value = -40f; // hungry, so it eats what grows beside it
		ConsumablesSpawnManager spawner = GlobalGameObjects.ConsumablesSpawnManager;
		// A herb is spawned close to the sheep.
		spawner.SpawnAtClosePosition(ref spawner.herbs, sheep.transform.position, true);
		StandIn.Run(30f, 0.1f);
		// Poison has risen from -60 to above -50.
		Assert.True(sheep.poison.value > -50f);
	}

	[Fact]
	public void ALongPressOnAThirstySheepAtLevelOneNamesThePuddle()
	{
		FlockSheep sheep = StartedSheep(); // at level 1, where the shop's remedies for thirst are locked
		// Up to 30 rounds of 10 seconds, stopping early once the water need is the one the sheep
		// draws attention to.
		for (int i = 0; i < 30 && sheep.attentionValue != sheep.water; i++)
			StandIn.Run(10f, 0.25f); // its water drifts down until its thirst shows
		// Compared by reference: the attention value is the water object itself.
		Assert.Same(sheep.water, sheep.attentionValue);
		Assert.Contains(LongPress(sheep), t => t.Contains(galrerel.Language.Get("T_HINT_DRINK")));
	}
}
