using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A shop item dragged out of the open shop onto a highlighted sheep in the running game.</summary>
public partial class ShopTests
{
	[Fact]
	public void FoodDraggedFromTheShopOntoAHungrySheepIsPaidInGemsForTheMissingPetalsAndFeedsIt()
	{
		Boot.Start();
		Boot.TapToGame();
		ItemFood apple = (ItemFood)GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemApple);
		apple.Unlock(); // as reaching its level does
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps.First(s => !s.IsBaby());
		sheep.food.value = -30f;
		float before = sheep.food.value;
		int gems = Amount(Resource.Gem);

		Assert.Null(DragOutOfTheShop(apple, Camera.main.WorldToScreenPoint(sheep.transform.position)));
		Assert.True(sheep.food.value <= before); // no petals: asked first
		Boot.TapButton("ButtonYes");

		Assert.Equal(gems - apple.itemPrice.Single(p => p.resource == Resource.Petal).amount, Amount(Resource.Gem));
		Assert.True(sheep.food.value > before + 25f, before + " -> " + sheep.food.value);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}
}

/// <summary>The pad's cursor on a sheep in the running game.</summary>
public partial class InputTests
{
	[Fact]
	public void PadCursorNearASheepHighlightsIt_AGivesItThePad()
	{
		Boot.Start();
		Boot.TapToGame();
		ConnectPad();
		GamePad pad = GamePadController.GetGamePad(0);
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps.First();
		Steer(pad, sheep, 100f);
		Assert.Same(sheep.GetComponent<InputHandler>(), GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(pad.GetCursorInputHandler()));
		mPad.SetControl(InControl.InputControlType.Action1, 1f);
		Frames(1);
		Assert.Same(sheep.GetComponent<InputHandler>(), pad.GetClaimee());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}
}
