using UnityEngine;

/// <summary>
/// Offered when a collected resource finds its storage full: the storage-upgrade layout (an
/// UpgradeStorageSpaceLayout with its upgrade tile) built from its prefab, kept beside the resource
/// on screen until the resource is collected or gone, with a close button. It pauses nothing by
/// default and has a low priority, so any other popup replaces it.
/// </summary>
public class PopupStorageIncrease : Popup
{
	public const string PREFAB_PATH = "Prefabs/PopupLayouts/UpgradeStorageSpace";

	public static Popup Create(PopupQueue.PopupStorageIncreaseParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab(PREFAB_PATH);
		GameObject parent = new GameObject("PopupStorageIncreaseParent");
		GameObject layoutObject = prefab != null ? Object.Instantiate(prefab) : new GameObject("UpgradeStorageSpace");
		layoutObject.transform.parent = parent.transform;
		layoutObject.SetActive(true);

		PopupStorageIncrease popup = parent.AddComponent<PopupStorageIncrease>();
		popup.mPauseGame = param.ShouldPause;
		// The game goes on beside it: the player must still be able to collect the resource,
		// which closes the popup.
		popup.mBlockInputs = false;
		PlaceInMidOfScreen(parent, true);

		ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(param.resourceType);
		GameObject closeButton = BasicButton.CreateButton("Back-Button", graphics != null ? graphics.close : null, delegate
		{
			if (popup.CanProcessInputs())
			{
				popup.ClosePopup();
			}
		}, popup.transform, BasicButton.DEFAULT_PRIORITY, true);

		UpgradeStorageSpaceLayout layout = layoutObject.GetComponent<UpgradeStorageSpaceLayout>();
		if (layout == null)
		{
			layout = layoutObject.AddComponent<UpgradeStorageSpaceLayout>();
		}
		float width = ScreenHelper.GetScreenWorldWidth() - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth();
		layout.Initialize(new UpgradeStorageSpaceLayout.UpgradeStorageSpaceLayoutData(parent.transform.position,
			new Vector3(width, ScreenHelper.GetScreenWorldHeight(true), 0f),
			popup, closeButton, param.resourceType, param.resourceInputHandler));
		layoutObject.transform.localScale = Vector3.one * Config.GetAvailableScreenHeight(true);

		int layer = LayerMask.NameToLayer("UI");
		foreach (Transform t in parent.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
		GoogleAnalyticsHandler.LogView("STORAGE_INCREASE_POPUP");
		return popup;
	}

	/// <summary>The popup stays where its layout is; the layout follows the resource itself.</summary>
	protected override Vector3 GetPositionForRootObject()
	{
		return transform.position;
	}

	public override void ClosePopup()
	{
		if (!mClosed)
		{
			RemovePopup(mRoot != null ? mRoot : gameObject);
		}
	}
}
