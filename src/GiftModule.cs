/*
 * A single tappable tile is built inside the module's grid cell and parented under one GiftTile
 * object. The tile holds a stretched speech-bubble background, a present sprite and a fitted
 * label. The same GiftTile object carries the collider and the button components. Layout works
 * downward from the cell's top-left corner, so every y offset is negative. A tap reaches
 * OnClicked, which requests the social popup first and then invokes PopupCloseAction if one is
 * set.
 */
using System;
using UnityEngine;

/// <summary>
/// The resource shop's "ask a friend" tile: the present icon and the ask-friend text on a box.
/// A tap opens the request popup for asking friends for resources and closes the shop through
/// PopupCloseAction, which the shop sets when it finds this module in its grid.
/// </summary>
public class GiftModule : FlexGridModule
{
	public Action PopupCloseAction;

	/// <summary>
	/// This is the inset on every side, in grid units. The usable size is the cell size minus twice
	/// this value.
	/// </summary>
	private const float MARGIN = 0.05f;

	protected override void InitModule()
	{
		Vector2 size = new Vector2(GridWidth - 2f * MARGIN, GridHeight - 2f * MARGIN);
		PopupMissingResources.PopupMissingResourcesConfig config = PopupConfiguration.PopupMissingResourcesConfig();

		GameObject tile = new GameObject("GiftTile");
		tile.layer = gameObject.layer;
		tile.transform.parent = transform;
		tile.transform.localPosition = Vector3.zero;
		tile.transform.localScale = Vector3.one;

		StretchBox background = new StretchBox(size.x, size.y, Mathf.Min(size.x, size.y) * 0.15f, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		background.gameObject.layer = gameObject.layer;
		background.gameObject.transform.parent = tile.transform;
		// The box origin is placed size.y below the top inset, so the box fills the inset area
		// from its top edge downward.
		background.gameObject.transform.localPosition = new Vector3(MARGIN, -MARGIN - size.y, 0f);

		GameObject icon = new GameObject("Present");
		icon.layer = gameObject.layer;
		icon.transform.parent = tile.transform;
		SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = config != null ? config.present : null;
		// If the sprite's larger side is not above Epsilon, as with a missing sprite, scaling is
		// skipped. This avoids a division by zero.
		float iconSide = Mathf.Max(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y);
		if (iconSide > Mathf.Epsilon)
		{
			// The larger sprite side is scaled to 55% of the box height. For example, height 0.9
			// and side 2 give a scale of 0.2475.
			icon.transform.localScale = Vector3.one * (size.y * 0.55f / iconSide);
		}
		icon.transform.localPosition = new Vector3(MARGIN + size.x * 0.5f, -MARGIN - size.y * 0.38f, -0.05f);

		GameObject label = new GameObject("Label");
		label.layer = gameObject.layer;
		label.transform.parent = tile.transform;
		// The provider's text material is used when the config or its material is missing.
		Material textMaterial = config != null && config.textMaterial != null ? config.textMaterial : GlobalGameObjects.PopupProvider.materialText;
		CCText text = Helper.CreateText(label, textMaterial, galrerel.Language.Get("T_ASK_FRIEND"));
		label.transform.localScale = GetTextScale(text, size.x * 0.85f, size.y * 0.25f);
		label.transform.localPosition = new Vector3(MARGIN + size.x * 0.5f, -MARGIN - size.y * 0.82f, -0.05f);

		BoxCollider collider = tile.AddComponent<BoxCollider>();
		collider.size = new Vector3(size.x, size.y, 0.2f);
		// The collider covers the same inset area as the background, so the whole tile responds to
		// taps.
		collider.center = new Vector3(MARGIN + size.x * 0.5f, -MARGIN - size.y * 0.5f, -0.1f);
		AddButtonComponents(tile, OnClicked);
	}

	private void OnClicked()
	{
		PopupQueue.PopupSocialRequestParameters param = new PopupQueue.PopupSocialRequestParameters();
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kShow;
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		RequestManager.ShowResourcePopup(param);
		// The popup is requested before the shop is closed. The close action is optional and is
		// skipped when unset.
		if (PopupCloseAction != null)
		{
			PopupCloseAction();
		}
	}
}
