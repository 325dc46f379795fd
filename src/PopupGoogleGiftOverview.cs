/*
 * Builds a popup that lists a queue of social requests as a two-column scrolling grid and lets the
 * player accept or reject each one that another player sent. Create lays out the background, a UI
 * canvas for name labels, the grid that Init fills, a scrollbar and a close button, and it sizes
 * the scroll area from the number of requests not sent by the player. Each cell's buttons call
 * AcceptRequest or DismissRequest. These disable both buttons, show a spinner, store one success
 * callback and one failure callback keyed by the request, and pass the request to RequestManager.
 * RequestManager's SentRequest and FailedToSendRequest events then find that callback by request
 * identifier, run it once and drop it. Materials with clipping shaders are gathered in
 * mTextMaterials and receive the popup's world-to-local matrix every frame, and ClosePopup undoes
 * Init's event subscriptions and Create's time-scale stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using galrerel;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

[PopupSupportsResourceBar]
public class PopupGoogleGiftOverview : Popup
{
	/// <summary>
	/// The integer value of request.Type that this class treats as a gift. The other kind it
	/// handles is SocialGamingManager.RequestType.WISH. Every comparison casts Type to int before
	/// checking it against this constant.
	/// </summary>
	private const int REWARD_REQUEST_TYPE = 0;

	/// <summary>
	/// Kept so that ReopenPopup can rebuild the popup from the same parameters when the ads setting
	/// changes.
	/// </summary>
	private PopupQueue.PopupGoogleGiftOverviewParameters parameters;
	/// <summary>
	/// Inspector-serializable sizes, offsets, colours, sprites and materials for the popup and its
	/// grid cells. The class holds no field of this type and reads every value through
	/// PopupConfiguration.GoogleGiftConfig().
	/// </summary>
	[System.Serializable]
	public class GifOverviewConfig
	{
		[Header("Popup")]
		public Vector2 Size;

		/// <summary>
		/// Only its y is read: the headline's width is 80% of the popup width, and its y position
		/// drops by this height from the top.
		/// </summary>
		public Vector2 HeadlineBarSize;
		public Sprite HeadlineIcon;
		public Color HeadlineColor;

		[Header("Canvas")]
		public Vector3 CanvasPosition;
		public Vector2 CanvasSize;
		public Vector3 CanvasScale;

		[Header("Scrollbar")]
		public Vector2 ScrollbarOffset;
		/// <summary>
		/// Also moves the snapshot collider's centre left by half this width.
		/// </summary>
		public float ScrollbarWidth;
		/// <summary>
		/// Subtracted from both ends of the scrollbar's length and added to its y position, so the
		/// bar starts this far above the popup's bottom.
		/// </summary>
		public float ScrollbarHeightOffset;
		/// <summary>
		/// Scroll length for each row beyond the first two, as computed in Create.
		/// </summary>
		public float ScrollbarElementHeight;
		public float ScrollbarSpeed;

		[Header("Scroll Area")]
		public float ScrollAreaSpriteClippingWidth;
		public float ScrollAreaSpriteFadeModifier;
		public float ScrollAreaSpriteCenterOffset;

		public float ScrollAreaTextWidth;
		/// <summary>
		/// Also sets the snapshot collider's height, at twice this value. The clipping height taken
		/// from it is overwritten with 0.5 in every Create* method that sets it.
		/// </summary>
		public float ScrollAreaTextHeight;
		public float ScrollAreaTextClippingOffsetX;
		/// <summary>
		/// Like the clipping height, this is overwritten right after it is set, here with 0.355.
		/// </summary>
		public float ScrollAreaTextClippingOffsetY;
		public float ScrollAreaTextFadeModifier;

		[Header("Element Background")]
		public Sprite ElementBackgroundSprite;
		public Material ElementBackgroundMaterial;
		public Color ElementBackgroundColor;
		/// <summary>
		/// Subtracted from each cell's height and from the first row's y in Init.
		/// </summary>
		public float TopOffset;
		/// <summary>
		/// Subtracted from each cell's width in Init.
		/// </summary>
		public float RightOffset;
		/// <summary>
		/// Gap between neighbouring cells. Its x also shifts the first column right, and its y
		/// lowers the first row.
		/// </summary>
		public Vector2 ElementBorder;
		/// <summary>
		/// Subtracted twice from each cell dimension, once for each side.
		/// </summary>
		public Vector2 PopupBorder;

		[Header("ContentOffset")]
		public Vector2 ContentOffset;

		[Header("Element Header")]
		public Vector2 HeaderSize;

		public Vector2 HeaderOffset;
		public Material HeaderMaterial;

		[Header("Element Icon")]
		public Sprite GiftReceivedIcon;

		public Sprite RequestReceivedIcon;
		public Sprite RequestOutgoingIcon;

		public Vector2 IconSize;
		public Vector2 IconOffset;
		public Vector2 IconFrameSize;
		/// <summary>
		/// The inner frame is smaller than the outer one by twice this value and sits this far in
		/// from its corner.
		/// </summary>
		public float IconFrameBorder;
		public Color IconFrameOuterColor;
		public Color IconFrameInnerColor;
		public Vector2 IconFrameOffset;
		public Sprite IconFrameSprite;
		public Material IconFrameMaterial;

		/// <summary>
		/// NameMultiplier below converts a cell's grid coordinates into the canvas units that
		/// CreateName uses for the label position.
		/// </summary>
		[Header("Element Name")]
		public float NameMultiplier;

		public int NameFontSize;
		public Vector2 NameOffset;
		public Font NameFont;
		public Color NameColor;
		public Vector2 NameSize;
		public Material NameMaterial;

		[Header("Element Resources")]
		public float ResourcesSpacing;

		public Vector2 ResourcesOffset;

		[Header("Element Resource")]
		public Sprite ResourceStretchBoxSprite;

		public Material ResourceStretchBoxMaterial;
		/// <summary>
		/// Its x plus ResourcesSpacing is the step between neighbouring resource boxes in
		/// CreateResources.
		/// </summary>
		public Vector2 ResourceSize;
		public float ResourceIconSize;
		public Vector2 ResourceIconOffset;
		public Vector2 ResourceTextSize;
		public Vector2 ResourceTextOffset;

		[Header("Element Button")]
		public Sprite ButtonStretchBoxSprite;

		public Material ButtonStretchBoxMaterial;
		public Vector2 ButtonStretchBoxSize;
		public float ButtonStretchboxBorder;
		public Vector2 ButtonTextSize;
		public Vector2 ButtonTextOffset;
		public Material ButtonTextMaterial;
		public Sprite ButtonSpinnerSprite;
		public float ButtonSpinnerSize;
		public Sprite ButtonSuccessSprite;
		public float ButtonSuccessSize;

		[Header("Element Buttons Ingoing")]
		public Vector2 ButtonsIngoingOffset;

		/// <summary>
		/// Gap between the reject and accept button backgrounds, as traced in CreateIngoingButtons.
		/// </summary>
		public float ButtonsIngoingSpacing;

		[Header("Element Player Icon")]
		public float PlayerIconTargetSize;

		public Vector2 PlayerIconOffset;
		public Sprite PlayerIconBackground;
		/// <summary>
		/// Divided by the background sprite's texture-rect width and height to get the background's
		/// scale.
		/// </summary>
		public float PlayerIconBackgroundTargetSize;
		public Vector2 PlayerIconBackgroundOffset;
	}

	/// <summary>
	/// Copy of the queue taken in Create. Init walks it in queue order to fill the grid.
	/// </summary>
	private List<RequestHandlerQueueItem> mRequests;
	/// <summary>
	/// Parent of both the element root and the canvas. Create passes its transform to
	/// ScrollAreaModule.Init together with the vertical direction.
	/// </summary>
	private GameObject mScrollRoot;
	/// <summary>
	/// Parent of every grid cell, placed 0.1 in front of the scroll root once Init has finished.
	/// </summary>
	private GameObject mElementRoot;
	/// <summary>
	/// Holds the name labels. These are UnityEngine.UI Text components, which need a Canvas
	/// ancestor, so they cannot live under the element root.
	/// </summary>
	private GameObject mCanvasRoot;

	/// <summary>
	/// Columns and rows per popup height, set to 2 and 2.2. They are floats so they divide sizes
	/// directly, and the column counter in Init is compared against mGridWidth.
	/// </summary>
	private float mGridWidth;
	private float mGridHeight;

	private ScrollAreaModule mScrollArea;
	/// <summary>
	/// Position and size of the top-left cell, set in Init. Create reads its height to size the
	/// scroll area, so Init must run before that.
	/// </summary>
	private Rect mDefaultRect;

	/// <summary>
	/// Keyed by button root: true while the button reacts to taps.
	/// </summary>
	private Dictionary<GameObject, bool> mButtonMappings;
	/// <summary>
	/// Background of each button root, faded out and in by DisableButton and EnableButton.
	/// </summary>
	private Dictionary<GameObject, StretchBox> mStretchBoxMappings;
	/// <summary>
	/// Spinner and success icons of each button root. Both start inactive.
	/// </summary>
	private Dictionary<GameObject, GameObject> mSpinnerMappings;
	private Dictionary<GameObject, GameObject> mSuccessMappings;

	/// <summary>
	/// At most one pending callback per request, waiting for a RequestManager event. Entries are
	/// matched by RequestIdentifier, not by object identity.
	/// </summary>
	private Dictionary<SocialGamingManager.Request, System.Action> mSuccessHandlers;
	private Dictionary<SocialGamingManager.Request, System.Action> mFailureHandlers;

	/// <summary>
	/// Every material that Update feeds the popup's matrix to. Init seeds the list, and the Create*
	/// methods append to it.
	/// </summary>
	private List<Material> mTextMaterials;

	#region Popup Generation
	/// <summary>
	/// Order matters here. mScrollArea and mCanvasRoot must exist before Init, because CreateButton
	/// links each button to mScrollArea and CreateName parents labels to mCanvasRoot. Init must
	/// also run before mScrollArea.Init, because the content height uses mDefaultRect.
	/// </summary>
	public static Popup Create(PopupQueue.PopupGoogleGiftOverviewParameters param)
	{
		// Paired with RestartTimeScale in ClosePopup. Spinn rotates with real delta time, so
		// spinners keep turning while the time scale is stopped.
		StopTimeScale();

		// The y of the screen's top-right corner in world space, divided by 15.75, so the border
		// follows the camera's view size. For example, a top edge at y 6.3 gives a border of 0.4.
		float border = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).y / 15.75f;

		Vector2 size = PopupConfiguration.GoogleGiftConfig().Size;

        // The popup is drawn at 80% of the configured height, while Init still divides the full
        // configured height into rows.
        size.y = size.y * 0.8f;

		// 9% of the reduced height. For example, a configured height of 10 becomes 8, which gives
		// an offset of 0.72.
		float headlineOffset = size.y * .09f;

		//generate the background
		int uiLayerNumber = LayerMask.NameToLayer("UI");
		GameObject content = CreateBackgroundWithHeadline(size, Language.Get("T_GIFTS_OVERVIEW_HEADLINE"), border, headlineOffset);
		content.layer = uiLayerNumber;

		Popup.PlaceInMidOfScreen(content, true);

		//add popup module
		PopupGoogleGiftOverview popup = content.AddComponent<PopupGoogleGiftOverview>();

		popup.mScrollRoot = new GameObject("ScrollArea");
		popup.mScrollRoot.transform.SetParent(content.transform);
		popup.mScrollRoot.transform.localPosition = Vector3.zero;

		// ToList copies the queue into a new list, so Init walks a snapshot even if the queue
		// changes later.
		popup.mRequests = param.Queue.ToList();

		popup.mCanvasRoot = CreateCanvas(popup.mScrollRoot);

		popup.parameters = param;
		popup.mScrollArea = content.AddComponent<ScrollAreaModule>();
		popup.Init(popup.mScrollRoot);

		// Starts from the total and subtracts every request whose sender is the player. The result
		// is the count of requests from other players, which are the ones Init lays out.
		int outgoingRequestsCount = param.Queue.Count;
		foreach (RequestHandlerQueueItem item in param.Queue)
		{
			if (item.socialRequest.Sender == RequestManager.Player)
			{
				outgoingRequestsCount--;
			}
		}

		content.AddComponent <ModularInputHandler>();

		// -2, because rows height scrollbar cannot be longer than the popup
		int contentRows = (outgoingRequestsCount / 2) + (outgoingRequestsCount % 2 == 1 ? 1 : 0) - 2;
		if (contentRows < 0)
		{
			contentRows = 0;
		}
		// Rows are ceil(n/2) minus 2, clamped at 0, plus 1. For example, 7 requests give 4−2=2, so
		// 3 rows; 3 requests give 0, so 1 row; 0 requests give −2, clamped to 0, so 1 row.
		contentRows = contentRows + 1;



		// The bar's length is the popup height minus ScrollbarHeightOffset at both ends. Its
		// content length uses the same row formula without the clamp and the +1, times
		// ScrollbarElementHeight; 7 requests give 2 rows' worth. The popup's ForceScroll receives
		// the bar's position changes.
		GameObject scrollbar = CreateScrollbar(
			new Vector2(
				PopupConfiguration.GoogleGiftConfig().ScrollbarWidth,
				size.y - 2.0f * PopupConfiguration.GoogleGiftConfig().ScrollbarHeightOffset
				),
					    ((outgoingRequestsCount / 2) + (outgoingRequestsCount % 2 == 1 ? 1 : 0) - 2)
					    * PopupConfiguration.GoogleGiftConfig().ScrollbarElementHeight,
					    0.03f, popup);
		scrollbar.transform.SetParent(content.transform);
		// Placed 0.1 in front of the background so that it draws over the popup's faces.
		scrollbar.transform.localPosition = new Vector3(
			PopupConfiguration.GoogleGiftConfig().ScrollbarOffset.x,
			PopupConfiguration.GoogleGiftConfig().ScrollbarOffset.y + PopupConfiguration.GoogleGiftConfig().ScrollbarHeightOffset,
			-0.1f);

		// element rows
		popup.mScrollArea.Init(
			popup.mScrollRoot.transform,
			ScrollAreaModule.ScrollDirection.kScrollVertical,
			1.0f,
			contentRows * popup.mDefaultRect.height,
			scrollbar,
			true
			);

		// Added to the content object, because ScrollAreaModule sits there. It is two cell widths
		// wide and twice the text clipping height tall, and it is centred halfway across the popup
		// minus the scrollbar, at 45% of the reduced height.
		BoxCollider snapshotArea = popup.mScrollArea.gameObject.AddComponent<BoxCollider>();
		snapshotArea.size = new Vector3(
			popup.mDefaultRect.width * 2.0f,
			PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight * 2.0f,
			FONT_SIZE_TEXT);
		snapshotArea.center = new Vector3(
			(size.x - PopupConfiguration.GoogleGiftConfig().ScrollbarWidth) * 0.5f,
			size.y * 0.45f);

		// Inset from the top-right corner by one sixth of the border and scaled to a quarter of
		// it, over the close stretch box that CreateBackgroundWithHeadline draws at one third of
		// the border.
		GameObject closeButton = CreateCloseButton(PopupConfiguration.CloseButton(), popup.ClosePopup, popup.transform);
		closeButton.transform.localPosition = new Vector3(size.x - (border / 6.0f), size.y - (border / 6.0f), -0.05f);
		closeButton.transform.localScale = Vector3.one * (border / 4.0f);


		// Children are laid out from 0 to size, so this puts the popup's centre at the midpoint of
		// the screen area left of the resource bar. For example, with left −8, right 8, bar width
		// 2 and size.x 10, x is ((−8+6)−10)/2 = −6, so the popup spans −6..4 and is centred on −1.
		var lowerLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
		var upperRight = ScreenHelper.GetScreenUpperRightCorner(true, true);

		var resourceBarWidth = GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth();
		content.transform.position = new Vector3(((lowerLeft.x + (upperRight.x - resourceBarWidth)) - size.x) * 0.5f, ((lowerLeft.y + upperRight.y) - size.y) * 0.5f);

		// Runs after all children exist. Called without includeInactive, it skips the inactive
		// spinner and success icons, which CreateButton puts on the UI layer directly.
		foreach (Transform child in content.GetComponentsInChildren<Transform>())
		{
			child.gameObject.layer = uiLayerNumber;
		}

		return popup;
	}

	/// <summary>
	/// Returns any PopupInputhandler already on the object, so repeated calls don't stack handlers.
	/// Only a newly added scroll handler gets the top and bottom paddings.
	/// </summary>
	protected override PopupInputhandler AddPopupInputhandler()
	{
		PopupInputhandler result = base.GetComponent<PopupInputhandler>();
		if (result == null)
		{
			ScrollablePopupInputHandler scrollInputHandler = base.gameObject.AddComponent<ScrollablePopupInputHandler>();
			scrollInputHandler.paddingTop = 0.475f;
			scrollInputHandler.paddingBottom = 0.2f;
			result = scrollInputHandler;
		}

		return result;
	}

	/// <summary>
	/// The canvas shares the scroll root parent with the element root, so labels on it follow any
	/// movement of that transform just as the grid cells do.
	/// </summary>
	private static GameObject CreateCanvas(GameObject parent)
	{
		GameObject canvasRoot = new GameObject("Canvas");
		RectTransform root = canvasRoot.AddComponent<RectTransform>();
		root.SetParent(parent.transform);
		root.localPosition = PopupConfiguration.GoogleGiftConfig().CanvasPosition;
		root.sizeDelta = PopupConfiguration.GoogleGiftConfig().CanvasSize;
		root.localScale = PopupConfiguration.GoogleGiftConfig().CanvasScale;
		canvasRoot.AddComponent<Canvas>();
		canvasRoot.AddComponent<CanvasScaler>();
		canvasRoot.AddComponent<GraphicRaycaster>();

		return canvasRoot;
	}

	/// <summary>
	/// Builds the popup frame under one root and stacks it by z: back face at 0, close box at
	/// −0.01, front face at −0.02, headline at −0.075. The root is returned without a position, and
	/// Create positions it.
	/// </summary>
	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		//create Back object
		GameObject back = new GameObject("Popup_Overview");

		Vector2 popupHeadlineSize = PopupConfiguration.GoogleGiftConfig().HeadlineBarSize;


		GameObject headlineObject = Popup.CreateHeadline(
		new Vector2(size.x * 0.8f, popupHeadlineSize.y),
		headline,
		PopupConfiguration.GoogleGiftConfig().HeadlineIcon,
            new Vector4(
		PopupConfiguration.GoogleGiftConfig().HeadlineColor.r,
		PopupConfiguration.GoogleGiftConfig().HeadlineColor.g,
		PopupConfiguration.GoogleGiftConfig().HeadlineColor.b,
		PopupConfiguration.GoogleGiftConfig().HeadlineColor.a
		), FONT_SIZE_TEXT);
        headlineObject.transform.parent = back.transform;
		// Centred horizontally. Vertically it sits one bar height plus 15% of the border below the
		// top edge.
		headlineObject.transform.localPosition = new Vector3(size.x * 0.5f, size.y - popupHeadlineSize.y - border * 0.15f, -0.075f);
		headlineObject.layer = back.gameObject.layer;

		//create background of the popup
		StretchBox backStretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		backStretchBox.gameObject.transform.parent = back.transform;
		backStretchBox.gameObject.layer = back.gameObject.layer;
		//create Front of the popup
		StretchBox frontStretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		frontStretchBox.gameObject.transform.parent = back.transform;
		frontStretchBox.gameObject.transform.localPosition = new Vector3(0, 0, -0.02f);
		frontStretchBox.gameObject.layer = back.gameObject.layer;
		frontStretchBox.SetColor(new Color(240f / 255, 238f / 255, 190f / 255));

		// A square one third of the border wide, with a border of the same size, inset by that
		// amount from the top-right corner.
		StretchBox closeStretchBox = new StretchBox(border / 3.0f, border / 3.0f, border / 3.0f, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		closeStretchBox.gameObject.transform.parent = back.transform;
		closeStretchBox.gameObject.transform.localPosition = new Vector3(size.x - (border / 3.0f), size.y - (border / 3.0f), -0.01f);
		closeStretchBox.gameObject.layer = back.gameObject.layer;
		closeStretchBox.SetColor(new Vector4((174f / 255), (218f / 255), 1.0f, 1.0f));

		return back;
	}



	/// <summary>
	/// The caller parents and positions the returned object. textLength is the scroll length the
	/// bar represents, and drags are reported through popup.ForceScroll.
	/// </summary>
	private static GameObject CreateScrollbar(Vector2 size, float textLength, float border, PopupGoogleGiftOverview popup)
	{
		GameObject scrollbarRoot = new GameObject("Scrollbar");
		var scroll = scrollbarRoot.AddComponent<Scrollbar>();

		Vector4 color = new Vector4((196f / 255f), (196f / 255f), (143f / 255f), 1f);
		Vector4 secColor = Vector4.one;

		scroll.Init(size, textLength, 12000f, border,
					PopupConfiguration.StatisticsScrollbarBack(),
					color,
					PopupConfiguration.StatisticsScollbarFront(),
					secColor,
					PopupConfiguration.SettingsProgressbarMaterial(),
					popup.ForceScroll);

		return scrollbarRoot;
	}
	#endregion





	#region Element generation
	/// <summary>
	/// All maps must be created before the loop, because CreateButton and CreateName fill them
	/// while cells are built. mTextMaterials starts with ButtonStretchBoxMaterial, which the frame
	/// icons, player icons and success icons share as their sharedMaterial.
	/// </summary>
	private void Init(GameObject parent)
	{
		mButtonMappings = new Dictionary<GameObject, bool>();
		mStretchBoxMappings = new Dictionary<GameObject, StretchBox>();
		mSuccessMappings = new Dictionary<GameObject, GameObject>();
		mSpinnerMappings = new Dictionary<GameObject, GameObject>();

		mSuccessHandlers = new Dictionary<SocialGamingManager.Request, System.Action>();
		mFailureHandlers = new Dictionary<SocialGamingManager.Request, System.Action>();

		mTextMaterials = new List<Material>();
		mTextMaterials.Add(PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial);

		mElementRoot = new GameObject("ElementRoot");
		mElementRoot.transform.SetParent(parent.transform);

		mGridWidth = 2;
		mGridHeight = 2.2f;

		Vector2 popupSize = PopupConfiguration.GoogleGiftConfig().Size;

		// For example, with Size (10,8), TopOffset 0.3, PopupBorder (0.1,0.1), ElementBorder.x 0.2
		// and RightOffset 0.5, height is 8/2.2−0.3−0.2 ≈ 3.14 and width is 5−0.2−0.2−0.5 = 4.1.
		float elementHeight = popupSize.y / mGridHeight - PopupConfiguration.GoogleGiftConfig().TopOffset - PopupConfiguration.GoogleGiftConfig().PopupBorder.y * 2;
		float elementWidth = popupSize.x / mGridWidth - PopupConfiguration.GoogleGiftConfig().ElementBorder.x - PopupConfiguration.GoogleGiftConfig().PopupBorder.x * 2 - PopupConfiguration.GoogleGiftConfig().RightOffset;

		// Continuing the example with ElementBorder.y 0.1, the top row's y is 8−3.14−0.3−0.1 ≈
		// 4.46. The x start is 9% of the popup height plus ElementBorder.x: 0.72+0.2 = 0.92.
		float yPosition = popupSize.y - elementHeight - PopupConfiguration.GoogleGiftConfig().TopOffset - PopupConfiguration.GoogleGiftConfig().ElementBorder.y;
		float xPosition = popupSize.y * 0.09f + PopupConfiguration.GoogleGiftConfig().ElementBorder.x;

		mDefaultRect = new Rect(xPosition, yPosition, elementWidth, elementHeight);

		int incomingRow = 0;
		int incomingCol = 0;

		// Fills cells row by row, two per row, and requests sent by the player take no cell. For
		// example, five requests from others land at (0,0), (0,1), (1,0), (1,1) and (2,0).
		foreach (RequestHandlerQueueItem item in mRequests)
		{
			if (item.socialRequest.Sender != RequestManager.Player)
			{
				CreateElement(incomingRow, incomingCol, item.socialRequest);

				incomingCol++;
				if (incomingCol == mGridWidth)
				{
					incomingCol = 0;
					incomingRow++;
				}
			}
		}

		mElementRoot.transform.localPosition = new Vector3(0, 0, -0.1f);

		// ClosePopup removes each of these subscriptions. Any subscription added here needs a
		// matching removal there, or the static events keep calling into this closed instance.
		RequestDisplay.instance.RequestCountChanged += this.RequestDisplay_RequestCountChanged;
		RequestManager.SentRequest += this.RequestManager_SentRequest;
		RequestManager.FailedToSendRequest += this.RequestManager_FailedToSendRequest;

		// Turning ads on or off rebuilds the popup through ReopenPopup.
		Config.OnAdsEnabled += ReopenPopup;
		Config.OnAdsDisabled += ReopenPopup;
	}

	/// <summary>
	/// Closes first, which also removes the ads subscriptions so this instance gets no further
	/// calls. It then queues a new popup with the saved parameters, whose Create copies the queue
	/// again.
	/// </summary>
	private void ReopenPopup()
	{
		ClosePopup();
		PopupQueue.CreatePopup<PopupGoogleGiftOverview>(parameters);
	}

	/// <summary>
	/// Runs the pending failure callback whose key has the same RequestIdentifier as the event's
	/// request. It matches by identifier because the event may carry a different object for the
	/// same request.
	/// </summary>
	private void RequestManager_FailedToSendRequest(SocialGamingManager.Request obj)
	{
		try
		{
			var handler = mFailureHandlers.FirstOrDefault(r => r.Key.RequestIdentifier.Equals(obj.RequestIdentifier));
			// FirstOrDefault returns the default pair, with a null key and a null value, when no
			// key matches. In that case the request has no pending callback here and is ignored.
			if (handler.Equals(default(KeyValuePair<SocialGamingManager.Request, System.Action>)))
			{
				return;
			}

			var action = handler.Value;
			// Removed before it is invoked, so each callback runs at most once even if the event
			// fires again.
			mFailureHandlers.Remove(handler.Key);

			action.Invoke();
		}
		catch (System.Exception ex)
		{
			string output = "==========\nError!\nOperation: Sent\nObject: " + obj + "\nIdentifier: " + obj.RequestIdentifier + "\nException" + ex.Message;
			output = output + "\n Handlers:";
			foreach (SocialGamingManager.Request handler in mFailureHandlers.Keys)
			{
				output = output + "\nKey: " + handler.RequestIdentifier;
			}
			output = output + "\n==========";

			UnityEngine.Debug.Log(output);
			Application.Quit();
		}
	}

	/// <summary>
	/// Counterpart of the failure handler for successful sends. It looks up by identifier in the
	/// same way, removes the entry before invoking it, and quits after logging when something
	/// throws.
	/// </summary>
	private void RequestManager_SentRequest(SocialGamingManager.Request obj)
	{
		try
		{
			var handler = mSuccessHandlers.FirstOrDefault(r => r.Key.RequestIdentifier.Equals(obj.RequestIdentifier));
			if (handler.Equals(default(KeyValuePair<SocialGamingManager.Request, System.Action>)))
			{
				return;
			}

			var action = handler.Value;
			mSuccessHandlers.Remove(handler.Key);

			action.Invoke();
		}
		catch (System.Exception ex)
		{
			string output = "==========\nError!\nOperation: Sent\nObject: " + obj + "\nIdentifier: " + obj.RequestIdentifier + "\nException" + ex.Message;
			output = output + "\n Handlers:";
			foreach (SocialGamingManager.Request handler in mSuccessHandlers.Keys)
			{
				output = output + "\nKey: " + handler.RequestIdentifier;
			}
			output = output + "\n==========";
			UnityEngine.Debug.Log(output);
			Application.Quit();
		}


	}

	private void RequestDisplay_RequestCountChanged(int count, int outgoing, int ingoing)
	{
	}

	/// <summary>
	/// Each frame, writes the popup's current world-to-local matrix into every collected material
	/// as _Matrix, so the value stays current as the popup moves.
	/// </summary>
	protected void Update()
	{
		for (int i = 0; i < mTextMaterials.Count; i++)
		{
			mTextMaterials[i].SetMatrix("_Matrix", this.transform.worldToLocalMatrix);
		}
	}

	/// <summary>
	/// Min caps the value passed to the base class at 0.001. For example, 0.6 becomes 0.001, while
	/// 0.0005 passes through unchanged.
	/// </summary>
	protected override void UpdateFadeIn(float percentage)
	{
		// temporary fading workaround, mTextMaterials do not fade
		percentage = System.Math.Min(percentage, 0.001f);
		base.UpdateFadeIn(percentage);
	}

	/// <summary>
	/// Builds a cell's icon, header, buttons, resources and player icon under one content object
	/// and hands it to the placing overload. The name label comes last, because it needs the cell
	/// rectangle and lives on the canvas instead of in the cell.
	/// </summary>
	private void CreateElement(int row, int coloumn, SocialGamingManager.Request request)
	{
		GameObject elementContent = new GameObject("Content");

		GameObject icon = null;
		GameObject header = null;
		GameObject buttons = null;

		//TYPE: WISH RECEIVED (Outgoing request)
		if (request.Sender == RequestManager.Player && request.Type == SocialGamingManager.RequestType.WISH)
		{
			icon = CreateIcon(PopupConfiguration.GoogleGiftConfig().RequestOutgoingIcon);
			header = CreateHeader(Language.Get("T_GIFTS_OUTGOING_REQUEST"));
			buttons = new GameObject("buttons");
		}
		//WE SENT A GIFT
		else if (request.Sender == RequestManager.Player && (int) request.Type == REWARD_REQUEST_TYPE)
		{
			return;
		}
		//TYPE: WISH (We got a reuqest for a gift)
		else if (request.Sender != RequestManager.Player && request.Type == SocialGamingManager.RequestType.WISH)
		{
			icon = CreateIcon(PopupConfiguration.GoogleGiftConfig().RequestReceivedIcon);
			header = CreateHeader(Language.Get("T_GIFTS_INGOING_REQUEST"));
			buttons = CreateIngoingButtons(request);
		}
		//TYPE: REWARD_REQUEST_TYPE (We got a gift)
		else if (request.Sender != RequestManager.Player && (int) request.Type == REWARD_REQUEST_TYPE)
		{
			icon = CreateIcon(PopupConfiguration.GoogleGiftConfig().GiftReceivedIcon);
			header = CreateHeader(Language.Get("T_GIFT_INGOING_GIFT"));
			buttons = CreateIngoingButtons(request);
		}

		// Only WISH requests and type-0 requests from other players reach this point through Init,
		// and the branches above must have set all three objects before these lines.
		icon.transform.SetParent(elementContent.transform);
		header.transform.SetParent(elementContent.transform);
		buttons.transform.SetParent(elementContent.transform);

		// Wraps the request's payload bytes so that their amount properties can feed
		// CreateResources.
		Request data = new Request { Bytes = request.Data };
		GameObject resources = CreateResources(data);
		resources.transform.SetParent(elementContent.transform);

		GameObject playerIcon = CreatePlayerIcon(request.Sender);
		playerIcon.transform.SetParent(elementContent.transform);

		Rect defaultRect;
		CreateElement(row, coloumn, elementContent, out defaultRect);

		// Shows the first recipient for a gift the player sent, and the sender's name otherwise.
		if (request.Sender == RequestManager.Player && (int) request.Type == REWARD_REQUEST_TYPE)
		{
			CreateName(request.Recipients[0], defaultRect);
		}
		else
		{
			CreateName(request.Sender.PlayerName, defaultRect);
		}
	}

	/// <summary>
	/// Puts an element's content into the grid cell (row, coloumn). Cells have mDefaultRect's size;
	/// columns step right by the width plus the element border, rows step down by the height plus
	/// the border. rect is the cell's rectangle, from which the name label is placed.
	/// </summary>
	private void CreateElement(int row, int coloumn, GameObject content, out Rect rect)
	{
		Vector2 border = PopupConfiguration.GoogleGiftConfig().ElementBorder;
		// For example, with mDefaultRect (1, 5, 3, 2) and ElementBorder (0.2, 0.3), cell (row 1,
		// column 1) gets x = 1+3.2 = 4.2 and y = 5−2.3 = 2.7.
		rect = new Rect(mDefaultRect.x + coloumn * (mDefaultRect.width + border.x),
			mDefaultRect.y - row * (mDefaultRect.height + border.y),
			mDefaultRect.width, mDefaultRect.height);
		CreateElement(new Vector2(rect.width, rect.height), new Vector2(rect.x, rect.y), PopupConfiguration.GoogleGiftConfig().ElementBackgroundColor, content);
	}

	/// <summary>
	/// Wraps content in a cell with a stretch-box background of the given size and colour, parented
	/// under mElementRoot at offset and 0.03 forward.
	/// </summary>
	private void CreateElement(Vector2 size, Vector2 offset, Color color, GameObject content)
	{
		GameObject element = new GameObject("Element");

		StretchBox background = new StretchBox(size.x, size.y, FONT_SIZE_TEXT, PopupConfiguration.GoogleGiftConfig().ElementBackgroundSprite, PopupConfiguration.GoogleGiftConfig().ElementBackgroundMaterial, false);
		background.SetColor(color);

		background.gameObject.transform.SetParent(element.transform);
		background.gameObject.name = "Background";

		// Written to the sharedMaterial, so every cell's background, and anything else using
		// ElementBackgroundMaterial, gets these clipping values.
		background.gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat("_ClippingHeight", 0.49f);
		background.gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat("_ClippingOffsetY", 0.36f);

		content.transform.SetParent(element.transform);
		// The content sits just in front of the background, by 0.001, so it draws over it.
		content.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ContentOffset.x, PopupConfiguration.GoogleGiftConfig().ContentOffset.y, -0.001f);

		element.transform.SetParent(mElementRoot.transform);
	    element.transform.localPosition = new Vector3(offset.x, offset.y, -0.03f);
	}

	/// <summary>
	/// The label is a UnityEngine.UI Text parented to mCanvasRoot rather than to the cell, so the
	/// cell rectangle is converted into canvas units here.
	/// </summary>
	private GameObject CreateName(string name, Rect rect)
	{
		GameObject nameContent = new GameObject("Name");
		Text label = nameContent.AddComponent<Text>();
		label.text = name;

		label.fontSize = PopupConfiguration.GoogleGiftConfig().NameFontSize;
		label.font = PopupConfiguration.GoogleGiftConfig().NameFont;
		label.color = PopupConfiguration.GoogleGiftConfig().NameColor;
		label.alignment = TextAnchor.MiddleLeft;
		label.material = PopupConfiguration.GoogleGiftConfig().NameMaterial;


		// Changes the shader on label.material, the configured NameMaterial, and then sets its
		// clipping values.
		label.material.shader = Shader.Find("Custom/ClippingMatrixTextShader");
		label.material.SetFloat("_ClippingWidth", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		label.material.SetFloat("_ClippingHeight", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		label.material.SetFloat("_ClippingOffsetX", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		label.material.SetFloat("_ClippingOffsetY", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		label.material.SetFloat("_FadeModifier", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);

		// For example, with NameMultiplier 100, NameOffset (−20, 10) and rect (1.5, 2.7), the
		// label goes to (130, 280).
		Vector3 position = new Vector3(
		PopupConfiguration.GoogleGiftConfig().NameOffset.x + PopupConfiguration.GoogleGiftConfig().NameMultiplier * rect.x,
		PopupConfiguration.GoogleGiftConfig().NameOffset.y + PopupConfiguration.GoogleGiftConfig().NameMultiplier * rect.y,
		-0.100f);
		// These replace the config values set above, so only the clipping width, the x offset and
		// the fade modifier come from the config.
		label.material.SetFloat("_ClippingHeight", 0.50f);
		label.material.SetFloat("_ClippingOffsetY", 0.355f);

		nameContent.transform.SetParent(mCanvasRoot.transform);
		nameContent.transform.localPosition = position;
		nameContent.transform.localScale = Vector3.one;
		nameContent.GetComponent<RectTransform>().sizeDelta = PopupConfiguration.GoogleGiftConfig().NameSize;
		// Added so that Update keeps feeding the material the popup's matrix.
		mTextMaterials.Add(label.material);

		// For some reason I have to force a refresh on the label!
		StartCoroutine(FixLabel(label));
		return nameContent;
	}

	/// <summary>
	/// Builds a framed icon: an outer stretch box, an inner one inset inside it, and the sprite
	/// inside the inner box. Each layer is 0.1 in front of its parent.
	/// </summary>
	private GameObject CreateIcon(Sprite sprite)
	{
		GameObject icon = new GameObject("Icon");

		StretchBox outlineStretch = new StretchBox(
			PopupConfiguration.GoogleGiftConfig().IconFrameSize.x,
			PopupConfiguration.GoogleGiftConfig().IconFrameSize.y,
			FONT_SIZE_TEXT, PopupConfiguration.GoogleGiftConfig().IconFrameSprite, PopupConfiguration.GoogleGiftConfig().IconFrameMaterial, false);
		// With an IconFrameSize of 1×1 and an IconFrameBorder of 0.1, the inner box is 0.8×0.8 and
		// is placed at (0.1, 0.1) inside the outer box.
		StretchBox innerStretch = new StretchBox(
			PopupConfiguration.GoogleGiftConfig().IconFrameSize.x - PopupConfiguration.GoogleGiftConfig().IconFrameBorder * 2,
			PopupConfiguration.GoogleGiftConfig().IconFrameSize.y - PopupConfiguration.GoogleGiftConfig().IconFrameBorder * 2,
			FONT_SIZE_TEXT,
			PopupConfiguration.GoogleGiftConfig().IconFrameSprite,
			PopupConfiguration.GoogleGiftConfig().IconFrameMaterial,
			false);

		outlineStretch.SetColor(PopupConfiguration.GoogleGiftConfig().IconFrameOuterColor);
		outlineStretch.gameObject.transform.SetParent(icon.gameObject.transform);
		outlineStretch.gameObject.transform.localPosition = new Vector3(0, 0, -0.1f);
		innerStretch.SetColor(PopupConfiguration.GoogleGiftConfig().IconFrameInnerColor);
		innerStretch.gameObject.transform.SetParent(outlineStretch.gameObject.transform);
		innerStretch.gameObject.transform.localPosition = new Vector3(
			PopupConfiguration.GoogleGiftConfig().IconFrameBorder,
			PopupConfiguration.GoogleGiftConfig().IconFrameBorder,
			-0.1f);

		GameObject spriteContent = new GameObject("Sprite");
		SpriteRenderer iconSprite = spriteContent.AddComponent<SpriteRenderer>();
		iconSprite.sprite = sprite;
		// The scale equals IconSize, and the position adds half of IconSize, so for a centre-pivot
		// sprite IconOffset marks its lower-left corner.
		spriteContent.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().IconSize.x,
		                                                PopupConfiguration.GoogleGiftConfig().IconSize.y, 1);
		spriteContent.transform.SetParent(innerStretch.gameObject.transform);
		spriteContent.transform.localPosition = new Vector3(
		PopupConfiguration.GoogleGiftConfig().IconOffset.x + PopupConfiguration.GoogleGiftConfig().IconSize.x / 2.0f,
		PopupConfiguration.GoogleGiftConfig().IconOffset.y + PopupConfiguration.GoogleGiftConfig().IconSize.y / 2.0f,
		-0.1f);
		// Shares ButtonStretchBoxMaterial, which Init placed in mTextMaterials, so this sprite
		// also receives the matrix.
		iconSprite.sharedMaterial = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial;

		icon.transform.localPosition = new Vector3(
		PopupConfiguration.GoogleGiftConfig().IconFrameOffset.x,
		PopupConfiguration.GoogleGiftConfig().IconFrameOffset.y,
		-0.1f);
		return icon;
	}

	/// <summary>
	/// Builds header text fitted into HeaderSize and switches its shader to the clipping text
	/// shader.
	/// </summary>
	private GameObject CreateHeader(string text)
	{
		GameObject header = new GameObject("header");
		GameObject textContent = Popup.CreateText(text, PopupConfiguration.GoogleGiftConfig().HeaderMaterial);
		textContent.transform.SetParent(header.transform);
		Popup.FitTextBoxInSpace(textContent.GetComponent<CCText>(), PopupConfiguration.GoogleGiftConfig().HeaderSize.x, PopupConfiguration.GoogleGiftConfig().HeaderSize.y, 1);

		Renderer renderer = textContent.GetComponent<Renderer>();
		// Reading Renderer.material creates an instance for this renderer, so each header adds its
		// own material to mTextMaterials.
		renderer.material.shader = Shader.Find("Custom/ClippingMatrixTextShader");
		renderer.material.SetFloat("_ClippingWidth", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		renderer.material.SetFloat("_ClippingHeight", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		renderer.material.SetFloat("_ClippingOffsetX", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		renderer.material.SetFloat("_ClippingOffsetY", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		renderer.material.SetFloat("_FadeModifier", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);
		// Replaces the configured clipping height and y offset set just above.
		renderer.material.SetFloat("_ClippingHeight", 0.5f);
		renderer.material.SetFloat("_ClippingOffsetY", 0.355f);

		mTextMaterials.Add(renderer.material);

		header.transform.localPosition = new Vector3(
		PopupConfiguration.GoogleGiftConfig().HeaderOffset.x,
		PopupConfiguration.GoogleGiftConfig().HeaderOffset.y,
		-0.1f);

		return header;
	}

	/// <summary>
	/// Adds one box per positive amount, in the fixed order HappyStars, Wool, Wood, Petal. It then
	/// centres the boxes on the group origin, and with no positive amounts the group stays empty.
	/// </summary>
	private GameObject CreateResources(Request request)
	{
		GameObject resources = new GameObject("resources");

		List<GameObject> resourceObjects = new List<GameObject>();

		if (request.HappyStarAmount > 0)
		{
			int amount = request.HappyStarAmount;
			resourceObjects.Add(CreateResource(amount, Resource.HappyStars));
		}

		if (request.WoolAmount > 0)
		{
			int amount = request.WoolAmount;
			resourceObjects.Add(CreateResource(amount, Resource.Wool));
		}

		if (request.WoodAmount > 0)
		{
			int amount = request.WoodAmount;
			resourceObjects.Add(CreateResource(amount, Resource.Wood));
		}

		if (request.PetalAmount > 0)
		{
			int amount = request.PetalAmount;
			resourceObjects.Add(CreateResource(amount, Resource.Petal));
		}

		for (int i = 0; i < resourceObjects.Count; i++)
		{
			GameObject resource = resourceObjects[i];
			resource.transform.SetParent(resources.transform);

			// if there is an odd number
			if (resourceObjects.Count % 2 == 1)
			{
				// With an odd count the middle box sits at 0, and x falls as i rises. For three
				// boxes the steps are +1, 0 and −1, so the first resource is on the right.
				resource.transform.localPosition = new Vector3((resourceObjects.Count / 2 - i) * (PopupConfiguration.GoogleGiftConfig().ResourceSize.x + PopupConfiguration.GoogleGiftConfig().ResourcesSpacing), 0, 0);
			}
			// even
			else
			{
				// With an even count the offset is (i − count/2 + 0.5) steps, so x rises with i.
				// For two boxes this gives −0.5 and +0.5, and for four it gives −1.5, −0.5, 0.5
				// and 1.5, so the first resource is on the left.
				int signMultiplicator = -(resourceObjects.Count / 2 - i);
				float xOffset = signMultiplicator * (PopupConfiguration.GoogleGiftConfig().ResourceSize.x + PopupConfiguration.GoogleGiftConfig().ResourcesSpacing);
				xOffset += 0.5f * (PopupConfiguration.GoogleGiftConfig().ResourceSize.x + PopupConfiguration.GoogleGiftConfig().ResourcesSpacing);
				resource.transform.localPosition = new Vector3(xOffset, 0, 0);
			}
		}

		resources.transform.localPosition = new Vector3(
		PopupConfiguration.GoogleGiftConfig().ResourcesOffset.x,
		PopupConfiguration.GoogleGiftConfig().ResourcesOffset.y,
		-0.1f);

		return resources;
	}

	/// <summary>
	/// One resource box: a stretch box in the resource's background colour, an icon and the amount
	/// text. Both the icon and the text get clipping materials that are added to mTextMaterials.
	/// </summary>
	private GameObject CreateResource(int amount, Resource res)
	{

		GameObject resource = new GameObject("resource");

		ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(res);

		StretchBox box = new StretchBox(PopupConfiguration.GoogleGiftConfig().ResourceSize.x, PopupConfiguration.GoogleGiftConfig().ResourceSize.y, 0.05f, PopupConfiguration.GoogleGiftConfig().ResourceStretchBoxSprite, PopupConfiguration.GoogleGiftConfig().ResourceStretchBoxMaterial, false);
		box.SetColor(graphics.backgroundColor);


		GameObject resIconObject = new GameObject("icon");
		resIconObject.transform.SetParent(box.gameObject.transform);
		SpriteRenderer icon = resIconObject.AddComponent<SpriteRenderer>();
		icon.sprite = graphics.IconWithshadow;
		resIconObject.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ResourceIconOffset.x,
		                                                    PopupConfiguration.GoogleGiftConfig().ResourceIconOffset.y,
		                                                    -0.1f);
		resIconObject.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().ResourceIconSize,
		                                                 PopupConfiguration.GoogleGiftConfig().ResourceIconSize, 1);

		// icon.material instantiates a material for this renderer, so changing its shader leaves
		// the other sprites untouched.
		icon.material.shader = Shader.Find("Custom/ClippingMatrixSprite");
		icon.material.SetFloat("_ClippingWidth", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		icon.material.SetFloat("_ClippingHeight", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		icon.material.SetFloat("_ClippingOffsetX", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		icon.material.SetFloat("_ClippingOffsetY", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		icon.material.SetFloat("_FadeModifier", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);
		icon.material.SetFloat("_ClippingHeight", 0.5f);
		icon.material.SetFloat("_ClippingOffsetY", 0.355f);

		mTextMaterials.Add(icon.material);


		// Concatenating with string.Empty turns the int amount into its decimal text.
		GameObject textContent = Popup.CreateText(string.Empty + amount, graphics.amountMaterial);
		textContent.GetComponent<CCText>().Font = graphics.priceFont;
		Popup.FitTextBoxInSpace(textContent.GetComponent<CCText>(), PopupConfiguration.GoogleGiftConfig().ResourceTextSize.x,
		                        PopupConfiguration.GoogleGiftConfig().ResourceTextSize.y, FONT_SIZE_TEXT);
		textContent.GetComponent<CCText>().Alignment = CCText.AlignmentMode.Center;

		Renderer renderer = textContent.GetComponent<Renderer>();
		renderer.material.shader = Shader.Find("Custom/ClippingMatrixTextShader");
		renderer.material.SetFloat("_ClippingWidth", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		renderer.material.SetFloat("_ClippingHeight", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		renderer.material.SetFloat("_ClippingOffsetX", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		renderer.material.SetFloat("_ClippingOffsetY", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		renderer.material.SetFloat("_FadeModifier", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);
		renderer.material.SetFloat("_ClippingHeight", 0.5f);
		renderer.material.SetFloat("_ClippingOffsetY", 0.355f);

		mTextMaterials.Add(renderer.material);

		textContent.transform.SetParent(box.gameObject.transform);
		textContent.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ResourceTextOffset.x, PopupConfiguration.GoogleGiftConfig().ResourceTextOffset.y, -0.1f);
		box.gameObject.transform.SetParent(resource.transform);

		return resource;
	}

	/// <summary>
	/// Builds a reject button and an accept button. Their handlers receive the request together
	/// with both buttons, so either one can disable and later re-enable the pair.
	/// </summary>
	private GameObject CreateIngoingButtons(SocialGamingManager.Request request)
	{
		GameObject buttons = new GameObject("buttons");


		GameObject rejectBtn = null;
		GameObject acceptBtn = null;

		// The lambdas capture the acceptBtn and rejectBtn variables, not their current values.
		// They run only on a tap, after the two assignments below, so they see both buttons.
		System.Action<GameObject> acceptAction = (go) => { AcceptRequest(request, acceptBtn, rejectBtn); };
		System.Action<GameObject> dismissAction = (go) => { DismissRequest(request, acceptBtn, rejectBtn); };

		rejectBtn = CreateButton(Language.Get("T_GIFT_REJECT"),  dismissAction);
		acceptBtn = CreateButton(Language.Get("T_GIFT_ACCEPT"),  acceptAction);

		rejectBtn.transform.SetParent(buttons.transform);
		acceptBtn.transform.SetParent(buttons.transform);

		float spacing = PopupConfiguration.GoogleGiftConfig().ButtonsIngoingSpacing;
		float width = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.x;
		float height = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.y;

		// Each button's root is its centre. With spacing 0.2 and width 1, reject spans −0.6..0.4
		// and accept spans 0.6..1.6, which leaves exactly the spacing between them.
		rejectBtn.transform.localPosition = new Vector3(-0.5f * spacing, 0.5f * height, 0);
		acceptBtn.transform.localPosition = new Vector3(0.5f * spacing + width, 0.5f * height, 0);

		buttons.transform.localPosition = new Vector3(
		PopupConfiguration.GoogleGiftConfig().ButtonsIngoingOffset.x,
		PopupConfiguration.GoogleGiftConfig().ButtonsIngoingOffset.y,
		-0.1f);
		return buttons;
	}

	/// <summary>
	/// Builds a centred button whose tap calls handler only while its flag in mButtonMappings is
	/// true. Its root is the key for the background, spinner and success entries that EnableButton,
	/// DisableButton, ShowSpinner and HideSpinner look up.
	/// </summary>
	private GameObject CreateButton(string text, System.Action<GameObject> handler)
	{
		GameObject root = new GameObject("button");
		// Dictionary.Add throws on a duplicate key, but every root here is a new object, so each
		// button gets its own entries.
		mButtonMappings.Add(root, true);

		// General
		StretchBox background = new StretchBox(
			PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.x,
			PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.y,
			PopupConfiguration.GoogleGiftConfig().ButtonStretchboxBorder,
			PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSprite,
			PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial,
			false);

		background.gameObject.transform.SetParent(root.transform);
		// Shifted back by half its size, so the root is the visual centre of the button.
		background.gameObject.transform.localPosition = new Vector3(-background.width * 0.5f, -background.height * 0.5f, 0f);

		mStretchBoxMappings.Add(root, background);

		GameObject textObject = Popup.CreateText(text, PopupConfiguration.GoogleGiftConfig().ButtonTextMaterial);
		textObject.transform.SetParent(background.gameObject.transform);
		textObject.GetComponent<CCText>().Alignment = CCText.AlignmentMode.Center;
		textObject.GetComponent<CCText>().HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		textObject.GetComponent<CCText>().VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.FitTextBoxInSpace(textObject.GetComponent<CCText>(), PopupConfiguration.GoogleGiftConfig().ButtonTextSize.x,
		                        PopupConfiguration.GoogleGiftConfig().ButtonTextSize.y, 1);
		// Half of the box size, which places the centred text in the middle of the background.
		textObject.transform.localPosition = new Vector3(
		PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.x * 0.5f,
		PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.y * 0.5f,
		-0.1f);

		Renderer renderer = textObject.GetComponent<Renderer>();
		renderer.material.shader = Shader.Find("Custom/ClippingMatrixTextShader");
		renderer.material.SetFloat("_ClippingWidth", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		renderer.material.SetFloat("_ClippingHeight", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		renderer.material.SetFloat("_ClippingOffsetX", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		renderer.material.SetFloat("_ClippingOffsetY", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		renderer.material.SetFloat("_FadeModifier", PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);
		renderer.material.SetFloat("_ClippingHeight", 0.5f);
		renderer.material.SetFloat("_ClippingOffsetY", 0.355f);

		mTextMaterials.Add(renderer.material);

		// A BoxCollider is centred on its object by default, so this collider covers the centred
		// background.
		BoxCollider collider = root.gameObject.AddComponent<BoxCollider>();
		collider.size = new Vector3(background.width, background.height, FONT_SIZE_TEXT);

		ModularInputHandler priorityReceiver = root.gameObject.AddComponent<ModularInputHandler>();
		priorityReceiver.SetPriority(12100f);

		ButtonInputHandler buttonReceiver = root.gameObject.AddComponent<ButtonInputHandler>();
		buttonReceiver.ShouldBounce(true);

		// Runs when a tap ends. While DisableButton has cleared the flag, taps are ignored, which
		// keeps a second accept or reject from being sent during a pending one.
		buttonReceiver.OnInputEnd = () =>
		{
			if (mButtonMappings[root])
			{
				handler(root);
			}
		};

		// Links the button to the popup's scroll area, which is why mScrollArea has to exist
		// before Init builds any buttons.
		ScrollableButton scrollableButton = root.gameObject.AddComponent<ScrollableButton>();
		scrollableButton.scrollArea = mScrollArea;

		// Spinner
		GameObject spinner = new GameObject("Spinner");

		// Placed in front of the button, at z −1, and stays hidden until ShowSpinner activates it.
		SpriteRenderer renderer2 = spinner.AddComponent<SpriteRenderer>();
		renderer2.sprite = PopupConfiguration.GoogleGiftConfig().ButtonSpinnerSprite;
		spinner.transform.SetParent(root.transform);
		spinner.transform.localPosition = new Vector3(0, 0, -1f);
		spinner.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().ButtonSpinnerSize,
		                                           PopupConfiguration.GoogleGiftConfig().ButtonSpinnerSize, 1);

		mSpinnerMappings.Add(root, spinner);
		spinner.SetActive(false);
		spinner.layer = LayerMask.NameToLayer("UI");


		// Success
		GameObject success = new GameObject("Success");

		// Shown by a success callback once RequestManager reports the request as sent.
		renderer2 = success.AddComponent<SpriteRenderer>();
		renderer2.sprite = PopupConfiguration.GoogleGiftConfig().ButtonSuccessSprite;
		renderer2.sharedMaterial = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial;
		success.transform.SetParent(root.transform);
		success.transform.localPosition = new Vector3(0, 0, -1f);
		success.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().ButtonSuccessSize,
		                                           PopupConfiguration.GoogleGiftConfig().ButtonSuccessSize, 1);

		mSuccessMappings.Add(root, success);
		success.SetActive(false);
		success.layer = LayerMask.NameToLayer("UI");


		return root;
	}

	/// <summary>
	/// Sets the flag and an alpha of 1 on the background. A button not made by CreateButton has no
	/// stretch-box entry, and the lookup throws KeyNotFoundException.
	/// </summary>
	public void EnableButton(GameObject button)
	{
		mButtonMappings[button] = true;
		StretchBox box = mStretchBoxMappings[button];
		Color col = box.GetColor();
		col.a = 1;
		box.SetColor(col);
	}

	/// <summary>
	/// Clears the flag and makes the background fully transparent, leaving the spinner or success
	/// icon as the visible part.
	/// </summary>
	public void DisableButton(GameObject button)
	{
		mButtonMappings[button] = false;
		StretchBox box = mStretchBoxMappings[button];
		Color col = box.GetColor();
		col.a = 0;
		box.SetColor(col);
	}

	/// <summary>
	/// Shows a background sprite at once, then fills in the player's picture when RequestManager
	/// delivers it.
	/// </summary>
	private GameObject CreatePlayerIcon(SocialGamingManager.PlayerProfile player)
	{
		GameObject playerIconRoot = new GameObject("player_icon");

		GameObject background = new GameObject("background");
		background.transform.SetParent(playerIconRoot.transform);
		SpriteRenderer backgroundRenderer = background.AddComponent<SpriteRenderer>();
		backgroundRenderer.sprite = PopupConfiguration.GoogleGiftConfig().PlayerIconBackground;
		// The scale is the target size divided by the sprite's texture-rect pixel size. For
		// example, a target of 64 on a 128-pixel-wide rect gives 0.5.
		backgroundRenderer.gameObject.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().PlayerIconBackgroundTargetSize / PopupConfiguration.GoogleGiftConfig().PlayerIconBackground.textureRect.width, PopupConfiguration.GoogleGiftConfig().PlayerIconBackgroundTargetSize / PopupConfiguration.GoogleGiftConfig().PlayerIconBackground.textureRect.height, 1);
		backgroundRenderer.sharedMaterial = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial;
		background.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().PlayerIconBackgroundOffset.x,
		                                                 PopupConfiguration.GoogleGiftConfig().PlayerIconBackgroundOffset.y,
		                                                 -0.1f);

		GameObject iconObject = new GameObject("icon");
		iconObject.transform.SetParent(background.transform);
		SpriteRenderer renderer = iconObject.AddComponent<SpriteRenderer>();
		renderer.sharedMaterial = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial;

		// The callback may arrive after the popup has closed, which the mClosed check covers.
		RequestManager.RequestPlayerIcon(player, (icon) =>
		                                 {
			if (mClosed) return;

			// With no picture loaded, the icon object is removed and only the background remains.
			if (icon == null)
			{
				GameObject.Destroy(renderer.gameObject);
				// nothing could be loaded, using default icon
			}
			else
			{
				// Uses the whole texture with a centre pivot and scales it so that its width and
				// height each map to PlayerIconTargetSize. For example, a 256-pixel texture with a
				// target of 64 is scaled by 0.25.
				renderer.sprite = Sprite.Create(icon, new Rect(0.0f, 0.0f, icon.width, icon.height), new Vector2(0.5f, 0.5f));
				renderer.gameObject.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().PlayerIconTargetSize / icon.width, PopupConfiguration.GoogleGiftConfig().PlayerIconTargetSize / icon.height, 1);
			}
		});
		iconObject.transform.localPosition = new Vector3(
		PopupConfiguration.GoogleGiftConfig().PlayerIconOffset.x,
		PopupConfiguration.GoogleGiftConfig().PlayerIconOffset.y,
		-0.1f);

		return playerIconRoot;
	}
	#region Action Handling
	/// <summary>
	/// Locks both buttons and starts the accept spinner. Type-0 requests are accepted with no
	/// costs. Other requests are paid from stock, or through a gem purchase when resources are
	/// missing.
	/// </summary>
	public void AcceptRequest(SocialGamingManager.Request request, GameObject acceptButton, GameObject dismissButton)
	{
		DisableButton(acceptButton);
		DisableButton(dismissButton);
		ShowSpinner(acceptButton);

		if ((int) request.Type == REWARD_REQUEST_TYPE)
		{
			// Clears any callbacks left from an earlier attempt on the same request, because
			// adding a second entry for the same key would throw.
			RemoveOldHandlers(request);

			mSuccessHandlers.Add(request, () =>
			                     {
				HideSpinner(acceptButton);
				mSuccessMappings[acceptButton].SetActive(true);
			});


			mFailureHandlers.Add(request, () =>
			                     {
				HideSpinner(acceptButton);
				EnableButton(acceptButton);
				EnableButton(dismissButton);
			});

			RequestManager.AcceptRequest(request, null);
		}
		else
		{
			// Compares each requested amount with the player's stock and records the shortfall of
			// each resource that HasResource reports as insufficient.
			Request data = new Request { Bytes = request.Data };
			List<ShopItem.CurrencyPrices> prices = new List<ShopItem.CurrencyPrices>();
			if (!GlobalGameObjects.ResourceManager.HasResource(Resource.HappyStars, data.HappyStarAmount))
			{
				// For example, a wish for 10 wool when the player owns 4 adds a Wool price of 6.
				int missingResources = data.HappyStarAmount - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars];
				prices.Add(new ShopItem.CurrencyPrices(Resource.HappyStars, missingResources));
			}

			if (!GlobalGameObjects.ResourceManager.HasResource(Resource.Wool, data.WoolAmount))
			{
				int missingResources = data.WoolAmount - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];
				prices.Add(new ShopItem.CurrencyPrices(Resource.Wool, missingResources));
			}

			if (!GlobalGameObjects.ResourceManager.HasResource(Resource.Wood, data.WoodAmount))
			{
				int missingResources = data.WoodAmount - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood];
				prices.Add(new ShopItem.CurrencyPrices(Resource.Wood, missingResources));
			}

			if (!GlobalGameObjects.ResourceManager.HasResource(Resource.Petal, data.PetalAmount))
			{
				int missingResources = data.PetalAmount - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Petal];
				prices.Add(new ShopItem.CurrencyPrices(Resource.Petal, missingResources));
			}

			// Every cost starts at zero, Gem included. Resources left at zero are not charged when
			// the request is accepted.
			Dictionary<Resource, int> realCosts = new Dictionary<Resource, int>
			{
				{Resource.Gem, 0},
				{Resource.HappyStars, 0},
				{Resource.Wool, 0},
				{Resource.Wood, 0},
				{Resource.Petal, 0},

			};

			if (prices.Count != 0)
			{
				List<ShopItem.CurrencyPrices> allPrices = new List<ShopItem.CurrencyPrices>
				{
					new ShopItem.CurrencyPrices(Resource.HappyStars, data.HappyStarAmount),
					new ShopItem.CurrencyPrices(Resource.Wool, data.WoolAmount),
					new ShopItem.CurrencyPrices(Resource.Wood, data.WoodAmount),
					new ShopItem.CurrencyPrices(Resource.Petal, data.PetalAmount)
				};
				// The gem cost is computed from the full requested amounts, not just the
				// shortfall.
				int gemCost = ResourceManager.GetGemCostForMissingResources(allPrices);

				// Only resources that fall short are set, and each is set to the player's whole
				// current stock of it. In the wool example the Wool cost becomes 4, and the gems
				// cover the missing 6.
				foreach (ShopItem.CurrencyPrices data2 in prices)
				{

					int originalAmount = GlobalGameObjects.ResourceManager.ResourceAmounts[data2.resource];
					realCosts[data2.resource] = originalAmount;
				}

				ResourceManager.CreatePayWithGemsPopup(() =>
				                                       {
					// On payment, the overview reopens with the current queue minus this request
					// (matched by identifier), but only if any other request remains. The request
					// is then accepted with the adjusted costs.
					List<RequestHandlerQueueItem> list = RequestDisplay.instance.Queue.ToList();
					list.Remove(list.FirstOrDefault((q) => q.socialRequest.RequestIdentifier.Equals(request.RequestIdentifier)));
					if (list.Count > 0)
					{
						PopupQueue.CreatePopup<PopupGoogleGiftOverview>(new PopupQueue.PopupGoogleGiftOverviewParameters { Queue = new Queue<RequestHandlerQueueItem>(list) });
					}
					RequestManager.AcceptRequest(request, realCosts);
				},
				                                       () =>
				                                       {
					// If payment is declined, the overview reopens with the full current queue.
					PopupQueue.CreatePopup<PopupGoogleGiftOverview>(new PopupQueue.PopupGoogleGiftOverviewParameters { Queue = RequestDisplay.instance.Queue });
				}, gemCost, prices.ToArray(), true);
				// Closes at once, while the gem popup is open. No callbacks are registered on this
				// path, so this instance shows no success or failure for the request.
				ClosePopup();
			}
			else
			{
				// Nothing is missing, so the full requested amounts are charged.
				realCosts[Resource.HappyStars] = data.HappyStarAmount;
				realCosts[Resource.Wool] = data.WoolAmount;
				realCosts[Resource.Wood] = data.WoodAmount;
				realCosts[Resource.Petal] = data.PetalAmount;

				RemoveOldHandlers(request);

				mSuccessHandlers.Add(request, () =>
				                     {
					HideSpinner(acceptButton);
					mSuccessMappings[acceptButton].SetActive(true);
				});

				mFailureHandlers.Add(request, () =>
				                     {
					HideSpinner(acceptButton);
					EnableButton(acceptButton);
					EnableButton(dismissButton);
				});



				RequestManager.AcceptRequest(request, realCosts);
			}


		}
	}

	/// <summary>
	/// Locks both buttons and spins on the reject button. Success shows the check mark there,
	/// failure re-enables both buttons, and then RequestManager is asked to dismiss the request.
	/// </summary>
	public void DismissRequest(SocialGamingManager.Request request, GameObject acceptButton, GameObject dismissButton)
	{
		DisableButton(acceptButton);
		DisableButton(dismissButton);
		ShowSpinner(dismissButton);

		RemoveOldHandlers(request);

		mSuccessHandlers.Add(request, () =>
		                     {
			HideSpinner(dismissButton);
			mSuccessMappings[dismissButton].SetActive(true);
		});


		mFailureHandlers.Add(request, () =>
		                     {
			HideSpinner(dismissButton);
			EnableButton(acceptButton);
			EnableButton(dismissButton);
		});

		RequestManager.DismissRequest(request);
	}

	/// <summary>
	/// Removes at most one success entry and one failure entry whose key has the same
	/// RequestIdentifier as request, so a retry with a different object for the same request can
	/// register fresh callbacks.
	/// </summary>
	private void RemoveOldHandlers(SocialGamingManager.Request request)
	{
		var handler = mSuccessHandlers.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
		if (!handler.Equals(default(KeyValuePair<SocialGamingManager.Request, System.Action>)))
		{
			mSuccessHandlers.Remove(handler.Key);
		}

		handler = mFailureHandlers.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
		if (!handler.Equals(default(KeyValuePair<SocialGamingManager.Request, System.Action>)))
		{
			mFailureHandlers.Remove(handler.Key);
		}
	}

	/// <summary>
	/// Turns the spinner 180 degrees per real second (clockwise, given the negative angle) using
	/// unscaled time, because Create stopped the time scale. The loop ends the frame after
	/// HideSpinner deactivates the spinner.
	/// </summary>
	IEnumerator Spinn(GameObject spinner)
	{
		while (spinner.activeInHierarchy)
		{
			float rotation = -180.0f * RealTimesystem.RealDeltaTime;
			spinner.transform.Rotate(Vector3.forward, rotation);
			yield return null;
		}
	}

	/// <summary>
	/// Each call starts a new rotation coroutine, which runs until the spinner is deactivated.
	/// </summary>
	private void ShowSpinner(GameObject button)
	{
		GameObject spinner = mSpinnerMappings[button];
		spinner.SetActive(true);
		StartCoroutine(Spinn(spinner));
	}

	private void HideSpinner(GameObject button)
	{
		GameObject spinner = mSpinnerMappings[button];
		spinner.SetActive(false);
	}
	#endregion
	/// <summary>
	/// Removes all five subscriptions made in Init before removing the popup, then restarts the
	/// time scale that Create stopped.
	/// </summary>
	public override void ClosePopup()
	{
		RequestDisplay.instance.RequestCountChanged -= this.RequestDisplay_RequestCountChanged;
		RequestManager.SentRequest -= this.RequestManager_SentRequest;
		RequestManager.FailedToSendRequest -= this.RequestManager_FailedToSendRequest;
		Config.OnAdsEnabled -= ReopenPopup;
		Config.OnAdsDisabled -= ReopenPopup;

		Popup.RemovePopup(gameObject);
		Popup.RestartTimeScale();
	}
	#endregion

	#region Partially ScrollArea

	/// <summary>
	/// Called by the scrollbar with its position and passed straight to the scroll area.
	/// </summary>
	public void ForceScroll(float value)
	{
		mScrollArea.ForcePosition(value);
	}
	#endregion

	/// <summary>
	/// Runs on this popup, deactivating the label one frame after it is created and reactivating it
	/// on the next frame.
	/// </summary>
	IEnumerator FixLabel(Text label)
	{
		yield return null;    // skip a frame
		label.gameObject.SetActive(false);
		yield return null;    // skip a frame
		label.gameObject.SetActive(true);
	}
}
