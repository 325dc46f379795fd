/*
 * Builds the gem shop popup. It optionally pauses time, instantiates the shop prefab under a new
 * parent that carries the PopupGems component, and centres that parent on screen. It then hands
 * the layout the leftover screen width, the full usable height and a back button. The back button
 * runs the success callback and then closes the popup.
 */
using galrerel;
using UnityEngine;

public class PopupGems : Popup
{
	public static Popup Create(PopupQueue.PopupGemsParameters param)
	{
		if (param.ShouldPause)
		{
			TimeScaleHandler.RequestStop();
		}
		GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/PopupLayouts/GemShop");
		GameObject shopParent = new GameObject("PopupResourceShopParent");
		GameObject shop = UnityEngine.Object.Instantiate(prefab);
		shop.transform.parent = shopParent.transform;
		PopupGems popup = shopParent.AddComponent<PopupGems>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCancelCallback = param.CallbackCancel;
		// The success callback is hooked to the back action, so leaving the shop through the back
		// button reports success rather than cancel.
		popup.backbuttonCallback += param.CallbackSuccess;
		Popup.PlaceInMidOfScreen(shopParent, true);
		float shopExtentX = GlobalGameObjects.ShopHud.GetShopExtentX();
		// The shop gets the screen width minus the resource display and the shop HUD extent.
		float shopWidth = ScreenHelper.GetScreenWorldWidth() - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth() - shopExtentX;
		ResourceDisplay.ResourceGraphics graphicsForResource = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.Gem);
		// Clicks are ignored while the popup cannot process inputs. Otherwise the back callback
		// fires before the popup closes.
		GameObject buttonGO = BasicButton.CreateButton("Back-Button", graphicsForResource.close, delegate
		{
			if (popup.CanProcessInputs())
			{
				if (popup.backbuttonCallback != null)
				{
					popup.backbuttonCallback();
				}
				popup.ClosePopup();
			}
		}, popup.transform, BasicButton.DEFAULT_PRIORITY, true);
		ResourceShopLayout layout = shop.GetComponent<ResourceShopLayout>();
		layout.Initialize(new ResourceShopLayout.ResourceShopLayoutData(shopParent.transform.position, new Vector3(shopWidth, ScreenHelper.GetScreenWorldHeight(true), 0f), popup, buttonGO, Resource.Gem));
		// Scaling by the available screen height keeps the prefab proportional to the screen.
		shop.transform.localScale = Vector3.one * Config.GetAvailableScreenHeight(true);
		GoogleAnalyticsHandler.LogView("GEM_TEASER_POPUP");
		return popup;
	}

	public override void ClosePopup()
	{
		Popup.RemovePopup(base.gameObject);
	}
}
