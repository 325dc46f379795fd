/*
 * Builds a modal popup listing the resources the player lacks, with a headline, an icon-and-amount
 * row, a description, a price tag, buttons and a background, all stacked by Create and centred on
 * screen. When RequestManager.GOOGLE_GIFTS is on, GetMessage adds a band below the popup with a
 * large icon and a speech bubble. The card inside that bubble is built by GetContent and GetButton
 * from PopupMissingResourcesConfig, and tapping it opens a social resource request popup for the
 * stored missing amounts and closes this one. The message grows in and shrinks out through
 * coroutines timed with real delta time, so they keep running while time is stopped. ClosePopup
 * starts the shrink after the base close.
 */
using System.Collections;
using UnityEngine;

public class PopupMissingResources : PopupYesNoPriceText
{
	/// <summary>
	/// Serializable layout settings for the speech-bubble card; GetMessage, GetContent and
	/// GetButton each fetch an instance through PopupConfiguration.PopupMissingResourcesConfig()
	/// and read sprites, sizes, offsets and materials from it.
	/// </summary>
	[System.Serializable]
	public class PopupMissingResourcesConfig
	{
		/// <summary>
		/// Sprite for the large icon beside the speech bubble; Create scales the whole message so
		/// this icon's height equals half the available screen height.
		/// </summary>
		public Sprite MainIcon;

		/// <summary>
		/// Local position given to the content card inside the speech bubble after all its children
		/// are placed.
		/// </summary>
		public Vector2 ContentOffset;

		/// <summary>
		/// size is the card's width and height: the card background stretches to it, the button's
		/// collider covers it, and the button sits at its centre plus buttonOffset.
		/// </summary>
		[Header("Main Settings")]
		public Vector2 size;

		public float heightOffset;

		/// <summary>
		/// Left inset for the present icon, and both left and bottom inset for the gamepad icon.
		/// </summary>
		public float margin;

		/// <summary>
		/// Used for both the card background and the tinted front layer of the button.
		/// </summary>
		public Sprite stretchBox;

		public Sprite stretchBoxBackground;

		public Material defaultMaterial;

		/// <summary>
		/// Length of the present icon's longer side after GetContent normalises the sprite;
		/// iconOffset shifts it from the left margin and the card's vertical centre.
		/// </summary>
		[Header("Present Icon")]
		public float iconSize;

		public Vector2 iconOffset;

		public Sprite present;

		public Sprite presentOutline;

		public Color presentOutlineColor;

		/// <summary>
		/// Longer-side length of the gamepad icon, which sits at margin plus gamePadOffset from the
		/// card's lower-left corner.
		/// </summary>
		[Header("GamePad Icon")]
		public float gamePadSize;

		public Vector2 gamePadOffset;

		public Sprite gamePadIcon;

		[Header("Button Settings")]
		public Material textMaterial;

		/// <summary>
		/// Size of both button layers; the label text is fitted into three quarters of each
		/// dimension.
		/// </summary>
		public Vector2 buttonSize;

		/// <summary>
		/// Offset of the button from the card centre; GetButton negates it for the collider centre
		/// so the tappable area stays over the whole card.
		/// </summary>
		public Vector2 buttonOffset;

		public Color buttonBackgroundColor;

		public Material buttonMaterial;
	}

	/// <summary>
	/// Set only when GetMessage builds the full message; it stays null when gifts are off, and
	/// Create checks it to choose between scaling the message to fit and collapsing it to zero.
	/// </summary>
	private SpriteRenderer mMessageIconRenderer;

	public Sprite gamePadIcon;

	/// <summary>
	/// Kept so the card button's tap handler can read MissingResources when it fires, long after
	/// Create has returned.
	/// </summary>
	private PopupQueue.PopupMissingResourcesParameters mParam;

	/// <summary>
	/// The message transform that Create animates in and ClosePopup shrinks.
	/// </summary>
	private Transform mMessage;

	/// <summary>
	/// Stacks headline, resource box, description and button row downward: previousY is the running
	/// distance below the root, each piece is centred at -previousY minus half its height, then
	/// previousY grows by that height plus padding. The background is sized to the final previousY,
	/// the root is scaled and centred, every piece is lifted by half the total, and only then is
	/// the message placed, since its position depends on the background's final world position.
	/// </summary>
	public static Popup Create(PopupQueue.PopupMissingResourcesParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector2 size = new Vector2(DEFAULT_SIZE.x, DEFAULT_SIZE.y);
		int layer = LayerMask.NameToLayer("UI");
		float previousY = DEFAULT_PADDING;
		GameObject newPopup = new GameObject("PopupRoot");
		PopupMissingResources popup = newPopup.AddComponent<PopupMissingResources>();
		popup.mPauseGame = param.ShouldPause;
		popup.mParam = param;
		float height = 0f;
		GameObject headLine = CreateHeadline(size, param.Title, out height);
		headLine.transform.parent = newPopup.transform;
		headLine.transform.localPosition = new Vector3(0f, 0f - previousY - height * 0.5f, -1f);
		previousY += height + DEFAULT_PADDING * DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON;
		float resourceHeight = 0.15f;
		// Like the background below, the box is positioned by its lower-left corner, so x -size.x
		// * 0.25 centres a half-width box and y -previousY - resourceHeight puts its top at the
		// current offset.
		GameObject missingResourcesBox =
			popup.CreateMissingResourcesBox(new Vector2(size.x * 0.5f, resourceHeight), param.MissingResources);
		missingResourcesBox.transform.parent = newPopup.transform;
		missingResourcesBox.transform.localPosition =
			new Vector3(0f - size.x * 0.25f, 0f - previousY - resourceHeight, -0.1f);
		previousY += resourceHeight + DEFAULT_PADDING;
		GameObject description = popup.CreateDescription(size, param.Text);
		description.transform.parent = newPopup.transform;
		// Description height is read from its rendered bounds because the text's height is only
		// known once it is created.
		height = description.GetComponentInChildren<Renderer>().bounds.size.y;
		description.transform.localPosition = new Vector3(0f, 0f - previousY - height * 0.5f, -1f);
		previousY += height + DEFAULT_PADDING;
		float priceHeight = 0f;
		// priceHeight only enlarges the button row; the tag's own position is taken from the
		// buttons later.
		GameObject priceTag = popup.CreatePriceTag(param.Prices, out priceHeight);
		priceTag.transform.parent = newPopup.transform;
		GameObject buttons =
			popup.GetButtons(size, BUTTON_HEIGHT, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause,
				BACKGROUND_BORDER);
		buttons.transform.parent = newPopup.transform;
		height = BUTTON_HEIGHT;
		// The row is as tall as the taller of buttons and price tag, so a tall tag pushes
		// everything below it, including the background's bottom, further down.
		buttons.transform.localPosition = new Vector3(0f, 0f - previousY - Mathf.Max(height, priceHeight) * 0.5f, -1.1f);
		previousY += Mathf.Max(height, priceHeight) + DEFAULT_PADDING;
		// The price tag sits midway between the first two button handlers in world space, so
		// GetButtons must yield at least two ButtonInputHandler components or the indexing throws.
		ButtonInputHandler[] componentsInChildren = buttons.GetComponentsInChildren<ButtonInputHandler>();
		Vector3 position = (componentsInChildren[0].transform.position + componentsInChildren[1].transform.position) *
		                   0.5f;
		priceTag.transform.position = position;
		previousY += DEFAULT_PADDING;
		// previousY is now the full stacked height; with its lower-left at (-size.x / 2,
		// -previousY) the background spans from the root straight down.
		GameObject background = popup.CreateBackground(new Vector2(size.x, previousY), BACKGROUND_BORDER);
		background.transform.parent = newPopup.transform;
		background.transform.localPosition = new Vector3(0f - size.x * 0.5f, 0f - previousY, 0f);
		popup.customInputPreventer = background.GetComponent<Renderer>();
		size.y = previousY;
		// Scaling the root leaves the local positions set so far unchanged, since they are in the
		// root's own space.
		newPopup.transform.localScale = Vector3.one * ScreenData.densityScale;
		newPopup.transform.localScale *= Config.GetAvailableScreenHeight(true);
		PlaceInMidOfScreen(newPopup, true);
		// Lifting every piece by half the total height centres the stack on the root, which
		// PlaceInMidOfScreen has put mid-screen. Example: total 1.2 moves each piece up 0.6, so
		// the background spans +0.6 to -0.6.
		headLine.transform.localPosition = headLine.transform.localPosition + new Vector3(0f, previousY * 0.5f, 0f);
		description.transform.localPosition =
			description.transform.localPosition + new Vector3(0f, previousY * 0.5f, 0f);
		missingResourcesBox.transform.localPosition =
			missingResourcesBox.transform.localPosition + new Vector3(0f, previousY * 0.5f, 0f);
		buttons.transform.localPosition = buttons.transform.localPosition + new Vector3(0f, previousY * 0.5f, 0f);
		priceTag.transform.localPosition = priceTag.transform.localPosition + new Vector3(0f, previousY * 0.5f, 0f);
		background.transform.localPosition = background.transform.localPosition + new Vector3(0f, previousY * 0.5f, 0f);
		GameObject message = popup.GetMessage();
		message.transform.parent = newPopup.transform;
		// Placed in world space halfway between the background's bottom edge, which is its
		// transform position, and the screen's lower-left corner.
		message.transform.position =
			new Vector3(newPopup.transform.position.x,
				(background.transform.position.y + ScreenHelper.GetScreenLowerLeftCorner(true).y) * 0.5f, 0f);
		// Setting the parent kept the message's world scale at 1, so the icon bounds are in world
		// units; dividing by the root's scale yields a world scale that makes the icon exactly
		// targetHeight tall. Example: icon 0.5, target 2, root scale 4 gives local scale 1, world
		// scale 4, icon height 2.
		float targetHeight = 0.5f * Config.GetAvailableScreenHeight(true);
		if (popup.mMessageIconRenderer != null)
		{
			message.transform.localScale =
				Vector3.one * (targetHeight / popup.mMessageIconRenderer.bounds.size.y) / newPopup.transform.localScale.y;
		}
		else
		{
			// Without an icon the message is collapsed, and ShowMessageRoutine then grows its y
			// toward 0, so it stays invisible.
			message.transform.localScale = Vector3.zero;
		}

		// One pass at the end moves every object, including those made inside helper calls, onto
		// the UI layer.
		Transform[] componentsInChildren2 = newPopup.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren2)
		{
			transform.gameObject.layer = layer;
		}

		popup.mMessage = message.transform;
		// The message stays hidden for 0.25 s and then grows over 0.175 s to the y scale just
		// computed.
		popup.StartCoroutine(popup.ShowMessageRoutine(message.transform, message.transform.localScale.y, 0.25f, 0.175f));
		popup.backbuttonCallback += param.CallbackCancel;
		GoogleAnalyticsHandler.LogView("NOT_ENOUGH_RESOURCES_POPUP");
		return popup;
	}

	/// <summary>
	/// Returns an empty root when RequestManager.GOOGLE_GIFTS is off, which leaves
	/// mMessageIconRenderer null. Otherwise it builds a full-width band, an icon at quarter scale
	/// and a speech bubble under the icon that holds the content card.
	/// </summary>
	private GameObject GetMessage()
	{
		GameObject root = new GameObject("Message");
		if (!RequestManager.GOOGLE_GIFTS)
		{
			return root;
		}
		float mScreenScale = 1f;
		float resulotion = Screen.width;
		float resolutionY = Screen.height * mScreenScale;
		// Width is the camera's visible width in world units (orthographic size × 2 × aspect)
		// divided by density scale; mScreenScale is 1, so it cancels out. Example: size 5 at
		// 1920×1080 and density 1 gives about 17.78.
		Vector2 size = new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2f * (resulotion / resolutionY) / ScreenData.densityScale / mScreenScale, 0.15f);
		// The band is twice size.x wide and shifted left by size.x, so it is centred on the
		// message root.
		StretchBox stretchBox = new StretchBox(size.x * 2f, size.y, FONT_SIZE_TEXT, PopupConfiguration.RewardBackground(),
			PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox.gameObject.transform.parent = root.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(0f - size.x, -0.08f, -1f);
		stretchBox.gameObject.transform.localScale = Vector3.one;
		GameObject iconRoot = new GameObject("Icon");
		iconRoot.transform.parent = root.transform;
		iconRoot.transform.localScale = Vector3.one * 0.25f;
		iconRoot.transform.localPosition = new Vector3(0f, 0f, -1.1f);
		mMessageIconRenderer = iconRoot.AddComponent<SpriteRenderer>();
		mMessageIconRenderer.sprite = PopupConfiguration.PopupMissingResourcesConfig().MainIcon;
		GameObject speechRoot = new GameObject("SpeechBubble");
		speechRoot.transform.parent = iconRoot.transform;
		StretchBox speechStretchBox = new StretchBox(DEFAULT_SIZE.x * 0.7f, 2.25f * size.y, 0.365f,
			PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		speechStretchBox.gameObject.transform.parent = speechRoot.transform;
		speechStretchBox.gameObject.transform.localPosition = Vector3.zero;
		GameObject content = GetContent();
		content.transform.SetParent(speechRoot.transform);
		float textureWidth = PopupConfiguration.SpeechbubbleStretchbox().textureRect.width;
		float textureHeight = PopupConfiguration.SpeechbubbleStretchbox().textureRect.height;
		// Horizontal inset, a fixed factor times the bubble texture's width-to-height ratio; the
		// bubble starts half the icon sprite's width from the icon centre, pulled back by this
		// inset times speechRoot's scale, which is still 1 here.
		float stretchBoxUnscaledInnerOffset = 0.12166667f * textureWidth / textureHeight;
		float localPosition = 0.5f * mMessageIconRenderer.sprite.bounds.size.x - stretchBoxUnscaledInnerOffset * speechRoot.transform.localScale.x;
		speechRoot.transform.localPosition = new Vector3(localPosition, -0.75f, 0.05f);
		// Shifts the icon left by 0.65 of the bubble width, and the bubble moves with it because
		// it is the icon's child.
		iconRoot.transform.localPosition = new Vector3(0f - 0.65f * speechStretchBox.width, iconRoot.transform.localPosition.y,
			iconRoot.transform.localPosition.z);
		return root;
	}

	/// <summary>
	/// Uses RealTimesystem.RealDeltaTime, so it advances while StopTimeScale is in effect. The
	/// object is hidden during the delay, then its y scale lerps from 0 to targetSize while x and z
	/// stay put. With a duration of zero or less the growth loop never runs and y stays 0.
	/// </summary>
	private IEnumerator ShowMessageRoutine(Transform transform, float targetSize, float delay, float duration)
	{
		transform.localScale = new Vector3(transform.localScale.x, 0f, transform.localScale.z);
		transform.gameObject.SetActive(false);
		float timer2 = 0f;
		while (timer2 < delay)
		{
			yield return null;
			timer2 += RealTimesystem.RealDeltaTime;
		}

		transform.gameObject.SetActive(true);
		// The newly active message holds a tappable card, so the gamepad handler's search is run
		// again now that the card is active.
		GamepadUIBaseInputHandler uiInputHandler = GetComponent<GamepadUIBaseInputHandler>();
		if (uiInputHandler != null)
		{
			uiInputHandler.FindInputHandlers();
		}

		timer2 = 0f;
		Vector3 start = transform.localScale;
		Vector3 end = new Vector3(transform.localScale.x, targetSize, transform.localScale.z);
		while (timer2 < duration)
		{
			timer2 += RealTimesystem.RealDeltaTime;
			// Clamping to 1 makes the final frame land exactly on the end scale even when the
			// timer overshoots.
			float percentage = Mathf.Min(timer2 / duration, 1f);
			transform.localScale = Vector3.Lerp(start, end, percentage);
			yield return null;
		}
	}

	/// <summary>
	/// Moves the message under a new root outside the popup hierarchy (SetParent keeps its world
	/// placement), waits for the delay, shrinks y to 0 over the duration in real time, then
	/// destroys the temporary root and the message with it.
	/// </summary>
	private IEnumerator HideMessageRoutine(Transform transform, float delay, float duration)
	{
		GameObject fakeRoot = new GameObject("Message_TMP");
		transform.SetParent(fakeRoot.transform);
		float timer = 0f;
		while (timer < delay)
		{
			yield return null;
			timer += RealTimesystem.RealDeltaTime;
		}

		timer = 0f;
		Vector3 start = transform.localScale;
		Vector3 end = new Vector3(transform.localScale.x, 0f, transform.localScale.z);
		while (timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			float percentage = Mathf.Min(timer / duration, 1f);
			transform.localScale = Vector3.Lerp(start, end, percentage);
			yield return null;
		}

		Destroy(fakeRoot);
	}

	/// <summary>
	/// Builds the card: a background of config size, a present icon with an outline, a gamepad icon
	/// and the button. One copy of defaultMaterial is shared by the card background and both button
	/// layers.
	/// </summary>
	private GameObject GetContent()
	{
		GameObject root = new GameObject("content");
		PopupMissingResourcesConfig instanceConfig =
			PopupConfiguration.PopupMissingResourcesConfig();
		Material instanceMaterial = new Material(instanceConfig.defaultMaterial);
		StretchBox background = new StretchBox(instanceConfig.size.x, instanceConfig.size.y, 0.3f,
			instanceConfig.stretchBox, instanceMaterial, false);
		background.gameObject.transform.parent = root.transform;
		GameObject iconRoot = new GameObject("Present");
		iconRoot.transform.parent = root.transform;
		iconRoot.transform.localPosition = new Vector3(instanceConfig.margin + instanceConfig.iconSize * 0.5f + instanceConfig.iconOffset.x,
			instanceConfig.size.y * 0.5f + instanceConfig.iconOffset.y, -0.05f);
		SpriteRenderer renderer = iconRoot.AddComponent<SpriteRenderer>();
		renderer.sprite = instanceConfig.present;
		// Bounds are read while the icon and root are unscaled, so they are the sprite's own size;
		// one over the longer side times iconSize makes that side equal iconSize. Example: a 2×1
		// sprite with iconSize 0.3 gets scale 0.15 and ends up 0.3×0.15.
		float width12 = renderer.bounds.size.x;
		float height12 = renderer.bounds.size.y;
		float baseScale = (width12 > height12) ? (1f / width12) : (1f / height12);
		iconRoot.transform.localScale = Vector3.one * baseScale * instanceConfig.iconSize;
		GameObject iconOutline = new GameObject("PresentOutline");
		iconOutline.transform.parent = root.transform;
		// The outline copies the present's position and scale, shifted 0.05 along negative z, and
		// is tinted with presentOutlineColor.
		iconOutline.transform.localPosition = iconRoot.transform.localPosition + Vector3.back * 0.05f;
		iconOutline.transform.localScale = iconRoot.transform.localScale;
		
		SpriteRenderer outlineRenderer = iconOutline.AddComponent<SpriteRenderer>();
		outlineRenderer.sprite = instanceConfig.presentOutline;
		outlineRenderer.color = instanceConfig.presentOutlineColor;
		
		GameObject gamePadRoot = new GameObject("GamePad");
		gamePadRoot.transform.parent = root.transform;
		gamePadRoot.transform.localPosition = new Vector3(instanceConfig.margin + instanceConfig.gamePadOffset.x,
			instanceConfig.margin + instanceConfig.gamePadOffset.y, -0.05f);

		SpriteRenderer gamePadRenderer = gamePadRoot.AddComponent<SpriteRenderer>();
		gamePadRenderer.sprite = instanceConfig.gamePadIcon;
		float width2 = gamePadRenderer.bounds.size.x;
		float height2 = gamePadRenderer.bounds.size.y;
		// Uses the same longer-side fit as the present icon, here to gamePadSize.
		float scale2 = ((width2 > height2) ? (1f / width2) : (1f / height2));
		gamePadRenderer.transform.localScale = Vector3.one * scale2 * instanceConfig.gamePadSize;

		root.transform.localPosition = new Vector3(instanceConfig.ContentOffset.x, instanceConfig.ContentOffset.y, -0.1f);
		
		GameObject buttonObj = GetButton(instanceMaterial);
		buttonObj.transform.parent = root.transform;
		// The button's centre lands at the card centre plus buttonOffset, because GetButton
		// centres its layers on its own root.
		buttonObj.transform.localPosition = new Vector3(instanceConfig.buttonOffset.x + instanceConfig.size.x * 0.5f, instanceConfig.buttonOffset.y + instanceConfig.size.y * 0.5f, -0.25f);

		return root;
	}

	/// <summary>
	/// Stacks two stretch boxes of buttonSize, each moved by half its size so it is centred on the
	/// root: stretchBoxBackground behind, and stretchBox tinted with buttonBackgroundColor 0.05
	/// along negative z. A localized label is centred on the front box.
	/// </summary>
	private GameObject GetButton(Material materialInstance)
	{
		GameObject root = new GameObject("button");
		PopupMissingResourcesConfig instanceConfig =
			PopupConfiguration.PopupMissingResourcesConfig();
		StretchBox background = new StretchBox(instanceConfig.buttonSize.x, instanceConfig.buttonSize.y, 0.15f,
			instanceConfig.stretchBoxBackground, materialInstance, false);
		background.gameObject.transform.parent = root.transform;
		background.gameObject.transform.localPosition = new Vector3(-instanceConfig.buttonSize.x * 0.5f,
			-instanceConfig.buttonSize.y * 0.5f, 0f);
		StretchBox stretchBox = new StretchBox(instanceConfig.buttonSize.x, instanceConfig.buttonSize.y, 0.15f,
			instanceConfig.stretchBox, materialInstance, false);
		stretchBox.gameObject.transform.parent = root.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(-instanceConfig.buttonSize.x * 0.5f,
			-instanceConfig.buttonSize.y * 0.5f, -0.05f);
		stretchBox.SetColor(instanceConfig.buttonBackgroundColor);
		GameObject textRoot = new GameObject("Label");
		textRoot.transform.parent = stretchBox.gameObject.transform;
		textRoot.transform.localPosition = new Vector3(instanceConfig.buttonSize.x * 0.5f,
			instanceConfig.buttonSize.y * 0.5f, -0.1f);
		string text = galrerel.Language.Get("T_ASK_FRIEND");
		CCText info = Helper.CreateText(textRoot, instanceConfig.buttonMaterial, text);
		FitTextBoxInSpace(info, instanceConfig.buttonSize.x * 0.75f, instanceConfig.buttonSize.y * 0.75f, 1f);
		// The collider takes the card size rather than the button size and is centred at
		// -buttonOffset, which is the card centre because the button sits at card centre plus
		// buttonOffset, so a tap anywhere on the card fires it.
		BoxCollider collider = root.AddComponent<BoxCollider>();
		collider.size = new Vector3(instanceConfig.size.x, instanceConfig.size.y, 0.2f);
		collider.center = new Vector3(-instanceConfig.buttonOffset.x, -instanceConfig.buttonOffset.y, -0.2f);
		// Copies the missing amounts into a paused social request popup, shows it through
		// RequestManager, then closes this popup. Only the four listed resources are copied;
		// others leave their field at its default, and a repeated resource overwrites the earlier
		// amount.
		ButtonInputHandler.InputEndDelegate onInputEnd = delegate
		{
			PopupQueue.PopupSocialRequestParameters popupSocialRequestParameters =
				new PopupQueue.PopupSocialRequestParameters();
			popupSocialRequestParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kShow;
			popupSocialRequestParameters.ShouldPause = true;
			popupSocialRequestParameters.AddBackgroundPlane = true;
			foreach (ShopItem.CurrencyPrices currencyPrices in mParam.MissingResources)
			{
				switch (currencyPrices.resource)
				{
					case Resource.HappyStars:
						popupSocialRequestParameters.happyStarAmount = (byte)currencyPrices.amount;
						break;
					case Resource.Wool:
						popupSocialRequestParameters.woolAmount = (byte)currencyPrices.amount;
						break;
					case Resource.Wood:
						popupSocialRequestParameters.woodAmount = (byte)currencyPrices.amount;
						break;
					case Resource.Petal:
						popupSocialRequestParameters.petalAmount = (byte)currencyPrices.amount;
						break;
				}
			}

			RequestManager.ShowResourcePopup(popupSocialRequestParameters);
			ClosePopup();
		};
		ModularInputHandler modularInputHandler = root.AddComponent<ModularInputHandler>();
		modularInputHandler.SetPriority(12100f);
		ButtonInputHandler buttonInputHandler = root.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += onInputEnd;
		return root;
	}

	/// <summary>
	/// Builds a background box and, for each missing resource, an icon and an amount text laid out
	/// in slots across size.x.
	/// </summary>
	private GameObject CreateMissingResourcesBox(Vector2 size, ShopItem.CurrencyPrices[] missingResources)
	{
		GameObject missingResourcesBox = new GameObject("MissingResources");
		float width = size.x;
		// Widening by count: 1 or 2 keep size.x, 3 gives 1.5 times, 4 multiplies by
		// DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON; any other count, including 0 or 5 and more,
		// keeps size.x.
		switch (missingResources.Length)
		{
			case 1:
			case 2:
				break;
			case 3:
				width *= 1.5f;
				break;
			case 4:
				width *= DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON;
				break;
		}

		StretchBox stretchBox = new StretchBox(width, size.y, 0.25f, PopupConfiguration.ChallengeRewardBackground(),
			PopupConfiguration.PopupBackgroundMaterial(), true);
		stretchBox.gameObject.transform.parent = missingResourcesBox.transform;
		// Wider boxes shift left, 0.225 for three and 0.325 for four or more. World position
		// equals local position here because the unparented root still sits at the origin.
		if (missingResources.Length > 2)
		{
			Vector3 localPosition = stretchBox.gameObject.transform.position;
			if (missingResources.Length == 3)
			{
				localPosition.x -= 0.225f;
				stretchBox.gameObject.transform.position = localPosition;
			}
			else
			{
				localPosition.x -= 0.325f;
				stretchBox.gameObject.transform.position = localPosition;
			}
		}

		for (int i = 0; i < missingResources.Length; i++)
		{
			ResourceDisplay.ResourceGraphics graphicsForResource =
				GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(missingResources[i].resource);
			GameObject resourceRoot = new GameObject("ResourceRoot_" + missingResources[i].resource);
			resourceRoot.transform.parent = missingResourcesBox.transform;
			SpriteRenderer spriteRenderer = resourceRoot.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = graphicsForResource.IconWithshadow;
			float offset = 0.02f;
			// The icon is scaled to 1.4 times the box height, measured from its bounds at scale 1.
			resourceRoot.transform.localScale = Vector3.one * (size.y / spriteRenderer.bounds.size.y) * 1.4f;
			GameObject stb = new GameObject("ResourceAmount_" + missingResources[i].resource);
			CCText ccText = stb.AddComponent<CCText>();
			ccText.transform.parent = missingResourcesBox.transform;
			ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			SetUpTextBox(ccText, missingResources[i].amount.ToString(),
				GlobalGameObjects.PopupProvider.materialChallengeReward);
			ccText.Font = GlobalGameObjects.PopupProvider.fontChallengeReward;
			Vector2 maxsize = new Vector2(size.x * 0.25f, size.y * 0.9f);
			FitTextBoxInSpace(ccText, maxsize.x, maxsize.y, 0.15f);
			float spriteWidth = spriteRenderer.bounds.size.x;
			float textWidth = ccText.GetComponent<Renderer>().bounds.size.x;
			float xPosition = 0f;
			// xPosition is the slot centre as a fraction of size.x: 0.5 for one resource; 0.25 and
			// 0.75 for two; 0, 0.5 and 1.0 for three; i × 0.4 minus FONT_SIZE_TEXT for four. Any
			// other count leaves every slot at 0.
			switch (missingResources.Length)
			{
				case 1:
					xPosition = 0.5f;
					break;
				case 2:
					if (i == 0)
					{
						xPosition = 0.25f;
					}
					else
					{
						xPosition = 0.75f;
					}

					break;
				case 3:
					xPosition = (float)i * 0.5f;
					break;
				case 4:
					xPosition = (float)i * 0.4f - FONT_SIZE_TEXT;
					break;
			}

			// The icon moves right of the slot centre by half the text width plus offset and the
			// text moves left by half the icon width plus offset, so the pair is centred on the
			// slot with exactly offset between them; the text also sits 0.015 higher.
			resourceRoot.transform.localPosition = new Vector3(size.x * xPosition + (textWidth + offset) * 0.5f,
				size.y * 0.5f, -0.05f);
			ccText.gameObject.transform.localPosition = new Vector3(size.x * xPosition - (spriteWidth + offset) * 0.5f,
				size.y * 0.5f + 0.015f, -0.05f);
		}

		return missingResourcesBox;
	}

	/// <summary>
	/// Runs the base close first, then shrinks the message with no delay over 0.175 s;
	/// HideMessageRoutine first moves the message out from under the popup root.
	/// </summary>
	public override void ClosePopup()
	{
		base.ClosePopup();
		StartCoroutine(HideMessageRoutine(mMessage, 0f, 0.175f));
	}
}
