using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The sheep: the started game's sheep, driven by frames and fed input.
/// </summary>
public partial class SheepTests : GameTest
{
	/// <summary>
	/// The tutorials as a save game of a player who has done them all restores them; the sheep
	/// already out lose their need limits, as a solved lesson lifts them.
	/// </summary>
	private static void TutorialsDone()
	{
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.tutorialStates = string.Concat(tutorials.tutorialStates.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries)
			.Select(r => r.Split(',')[0] + ",kStateDone;\n"));
		GlobalGameObjects.FlockManager.mSheeps.ForEach(s => s.ConstrainValues());
	}

	private static ThoughtBubble Bubble()
	{
		return UnityEngine.Object.FindObjectOfType<ThoughtBubble>();
	}

	/// <summary>A finger picks the sheep up, carries it across to x (in its own row: carried, it keeps its depth) and lets it go there.</summary>
	internal static void Carry(FlockSheep sheep, float x)
	{
		Vector2 from = Camera.main.WorldToScreenPoint(sheep.GetComponent<Collider>().bounds.center);
		float over = Camera.main.WorldToScreenPoint(new Vector3(x, sheep.transform.position.y, sheep.transform.position.z)).x;
		StandIn.SetMousePosition(from);
		StandIn.PressMouse(0);
		for (int i = 1; i <= 40; i++) // lifted, carried across, held still
		{
			StandIn.SetMousePosition(new Vector2(Mathf.Lerp(from.x, over, (i - 10) / 20f), from.y + 3f * Mathf.Min(i, 10)));
			StandIn.Step(0.05f);
		}
		StandIn.ReleaseMouse(0);
		StandIn.Step(0.05f);
	}

	/// <summary>A finger held still on the sheep past the long press, then lifted: the texts of the speech bubble it opened.</summary>
	private static string[] LongPress(FlockSheep sheep)
	{
		Vector2 point = Camera.main.WorldToScreenPoint(sheep.transform.position);
		StandIn.FeedTouch(0, point, TouchPhase.Began);
		for (int i = 0; i < 30; i++)
		{
			StandIn.Step(StandIn.DefaultFrame);
			StandIn.FeedTouch(0, point, TouchPhase.Stationary);
		}
		StandIn.FeedTouch(0, point, TouchPhase.Ended);
		StandIn.Run(1f);
		return UnityEngine.Object.FindObjectsOfType<PopupSpeechbubble>().SelectMany(b => b.GetComponentsInChildren<CCText>()).Select(t => t.Text).ToArray();
	}

	/// <summary>The started game's sheep, its player past the tutorials as a returning player's save holds them.</summary>
	internal static FlockSheep StartedSheep()
	{
		Boot.Start();
		TutorialsDone(); // the lessons keep a sheep alive
		Boot.TapToGame();
		return Assert.Single(GlobalGameObjects.FlockManager.mSheeps);
	}

	[Fact]
	public void NeedsDriftShowTheirBubbleAndLowHealthKillsTheSheep()
	{
		FlockSheep sheep = StartedSheep();
		sheep.water.value = -45f; // thirst, as the pasture has grass for hunger but no water
		sheep.water.valueChangeOverTime = sheep.water.valueChangeOverTimeTarget = -2f;

		StandIn.Run(3f);
		Assert.Null(Bubble());
		StandIn.Run(5f);
		Assert.True(sheep.water.value < -50f);
		Assert.Equal(SheepValue.State.Low, sheep.water.state);
		Assert.Same(sheep.water, sheep.attentionValue);
		Assert.True(Bubble().IsVisible());

		sheep.water.value = 60f; // the sheep drank: the need is met and the bubble goes
		StandIn.Run(0.5f);
		Assert.Null(Bubble());
		Assert.Null(sheep.attentionValue);

		sheep.health.value = -85f;
		StandIn.Run(2f);
		Assert.IsType<StateDying>(sheep.GetComponent<SheepStateMachine>().GetCurrentState());
	}

	[Fact]
	public void WoolGrowsInStepsAndTheScissorsShearIt()
	{
		FlockSheep sheep = StartedSheep();
		WoolSizeController wool = sheep.GetComponent<WoolSizeController>();
		sheep.food.value = sheep.water.value = 80f; // satisfied needs grow the wool counter
		sheep.wool = 14f;
		StandIn.Run(30f);
		Assert.Equal(WoolSizeController.WoolSize.kSize1, wool.GetWoolSize()); // one step, and the counter starts again
		Assert.True(sheep.wool < 5f);

		ShopItem scissors = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemScissors);
		scissors.Unlock(); // as reaching its level does
		ShopItem.CurrencyPrices price = scissors.itemPrice.Single();
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.AddResource(price.resource, price.amount, false); // what they cost, as collected
		int before = resources.ResourceAmounts[price.resource], wools = resources.ResourceAmounts[Resource.Wool];
		ShopTests.DragOutOfTheShop(scissors, Camera.main.WorldToScreenPoint(sheep.transform.position));
		Assert.IsType<StateShearWool>(sheep.GetComponent<SheepStateMachine>().GetCurrentState());
		StandIn.Run(5f);
		Assert.Equal(WoolSizeController.WoolSize.kSizeNone, wool.GetWoolSize());
		Assert.Equal(before - price.amount, resources.ResourceAmounts[price.resource]);
		Assert.Equal(wools + 1, resources.ResourceAmounts[Resource.Wool]); // its wool dropped and flew to the bar
	}

	[Fact]
	public void TappingTheSheepTurnsItAround()
	{
		FlockSheep sheep = StartedSheep();
		StandIn.Run(0.5f);
		float facing = sheep.transform.localScale.x;
		Boot.Tap(Camera.main.WorldToScreenPoint(sheep.transform.position));
		StandIn.Run(0.3f);
		SheepStateMachine states = sheep.GetComponent<SheepStateMachine>();
		Assert.IsType<StateTurnAround>(states.GetCurrentState());
		Assert.True(Boot.RunUntil(() => !(states.GetCurrentState() is StateTurnAround), 2f));
		Assert.Equal(-facing, sheep.transform.localScale.x); // turned (it may walk on and turn again later)
	}

	[Fact]
	public void ADeadSheepLeavesATombstoneWhoseReviveSendsAPlayerShortOfGemsToTheGemShopAndPaidShowsItsBeam()
	{
		FlockSheep sheep = StartedSheep();
		string name = sheep.Name;
		sheep.GetComponent<BaseAnimationController>().SetSheepColor(SheepColor.kBlack, true);
		sheep.health.value = -85f;
		StandIn.Run(10f);
		Assert.Equal(0, GlobalGameObjects.FlockManager.GetSheepCount());
		Tombstone stone = UnityEngine.Object.FindObjectOfType<Tombstone>();
		Assert.Equal(name, stone.sheepName);

		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.UseResource(Resource.Gem, resources.ResourceAmounts[Resource.Gem]); // a player short of gems
		Boot.Tap(Camera.main.WorldToScreenPoint(stone.GetComponent<Collider>().bounds.center));
		Boot.TapButton("ButtonYes");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupGems>().GetComponentInChildren<ResourceShopLayout>());
		Boot.TapButton("Back-Button"); // back to the offer
		resources.AddResource(Resource.Gem, 10, false);
		Boot.TapButton("ButtonYes");
		Assert.True(UnityEngine.Object.FindObjectOfType<ResurrectionBeam>().gameObject.activeInHierarchy);
		StandIn.Run(8f);
		Assert.Equal(10 - TombstoneManager.GEM_COST_FOR_REVIVE_MIN, resources.ResourceAmounts[Resource.Gem]);
		FlockSheep back = Assert.Single(GlobalGameObjects.FlockManager.mSheeps);
		Assert.Equal(name, back.Name);
		Assert.Equal(SheepColor.kBlack, back.GetComponent<BaseAnimationController>().GetWoolColorType());
		Assert.Equal(1, back.reviveCount);
		Assert.False(stone.enabled); // the stone went back to the pool
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void AHungrySheepWalksToFoodAndEatsIt()
	{
		FlockSheep sheep = StartedSheep();
		Vector3 spot = sheep.transform.position + new Vector3(2f, 0f, 0f);
		GameObject grass = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableGrass, 0, false, true, spot); // as the pasture grows it
		ObjectConsumable food = grass.GetComponent<ObjectConsumable>();
		sheep.food.value = -40f;

		Vector3 ateAt = Vector3.one * 100f;
		Assert.True(Boot.RunUntil(() => // until its hunger is met, before the tuft, eaten up, goes back to the pool
		{
			if (sheep.GetComponent<SheepStateMachine>().GetCurrentState() is StateEating) ateAt = sheep.transform.position;
			return sheep.food.value > 0f;
		}, 60f));
		Assert.True(Vector3.Distance(ateAt, grass.transform.position) < 1.5f); // it walked over to the grass
		Assert.True(food.consumeValue < 100f - sheep.food.value);
	}

	[Fact]
	public void AHappySheepJumpsAndLeavesAHappyStar()
	{
		FlockSheep sheep = StartedSheep();
		sheep.mood = 80f;
		bool jumped = false;
		StandIn.Run(10f, StandIn.DefaultFrame, () => jumped |= sheep.GetComponent<SheepStateMachine>().GetCurrentState() is StateHappyStarGain);
		Assert.True(jumped);
		Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceStar));
	}
}
