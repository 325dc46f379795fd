/*
 * Builds and runs a daily reward popup that shows the day's gems, a counter of consecutive days
 * and an accept button, and can also show an offer to double the reward through an interstitial.
 * Create lays out the rows from top to bottom, adding to a running height, and then adds the
 * optional offer message below the panel. The gem sprites are kept in mGems until closing, when
 * copies of them fly to the resource display. The offer message shares its tween, scales and open
 * flag between GetMessage, OpenMessage, HideMessage and ClosePopupWithMessage. All timing uses
 * RealTimesystem.RealDeltaTime or Helper.WaitForRealSeconds rather than Time.deltaTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using miberen;
using galrerel;
using UnityEngine;

public class PopupDailyReward : Popup
{
	/// <summary>
	/// Filled by GetGemDisplay in layout order, and read by AnimateGemsToResourceDisplay, which
	/// destroys each entry.
	/// </summary>
	private List<GameObject> mGems;

	/// <summary>
	/// Tween component on the offer message root, set only by GetMessage, so it exists only when
	/// the double offer is shown.
	/// </summary>
	private TweenComponent messageTween;

	/// <summary>
	/// Loading spinner on the offer button. It stays inactive until ShowInterstitial finds no
	/// interstitial ready after asking to show one.
	/// </summary>
	private GameObject mSpinner;

	private GameObject mPlayButton;

	/// <summary>
	/// Icon renderer whose bounds Create reads to work out mMaxMessageScale and mMinMessageScale.
	/// </summary>
	private SpriteRenderer mMessageIconRenderer;

	/// <summary>
	/// Becomes true only after an open animation has fully run, and false after a close animation
	/// or an instant hide. A close request made while the message is still opening finds it false.
	/// </summary>
	private bool mMessageOpened;

	private Vector3 mMaxMessageScale = Vector3.zero;

	/// <summary>
	/// Minimum scale has zero height, so the message opens and closes vertically while keeping its
	/// width.
	/// </summary>
	private Vector3 mMinMessageScale = Vector3.zero;

	/// <summary>
	/// Spins the spinner 180 degrees per second of real delta time, only while it is active.
	/// </summary>
	private void Update()
	{
		if (this.mSpinner != null && this.mSpinner.activeSelf)
		{
			float d = -180f * RealTimesystem.RealDeltaTime;
			this.mSpinner.transform.Rotate(Vector3.forward, d);
		}
	}

	/// <summary>
	/// Builds the whole popup. When the double offer is shown, the caller receives it with the
	/// message already attached and its open animation scheduled.
	/// </summary>
	public static Popup Create(PopupQueue.PopupDailyRewardParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 size = Popup.DEFAULT_SIZE;
		size.x *= 0.8f;
		size.y *= 0.8f;
		// The offer is shown only if the reward is not already doubled, the double daily module
		// type is not "dummy" and an interstitial is ready now.
		bool showDoubleOffer = !param.doubledReward && AbstractManager<InterstitialManager, InterstitialConnector, InterstitialManager.Delegate>.Instance.GetModuleType("AdColonyDoubleDaily") != "dummy" && GlobalGameObjects.InterstitialManager.IsDoubleDailyInterstitialReady();
		int layer = LayerMask.NameToLayer("UI");
		float padding = 0.08f;
		float currentHeight = padding;
		float backgroundAlpha = 0.4f;
		GameObject root = new GameObject("PopupRoot");
		PopupDailyReward popupDailyReward = root.AddComponent<PopupDailyReward>();
		popupDailyReward.mPauseGame = param.ShouldPause;
		float height;
		GameObject headline = Popup.CreateHeadline(size, Language.Get("T_DAILY_REWARD"), out height);
		headline.transform.parent = root.transform;
		headline.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
		currentHeight += height + padding;
		// The gem row is 0.3 tall and centred 0.15 below the running height, but only 0.25 is
		// added to the height.
		GameObject gemDisplay = popupDailyReward.GetGemDisplay(param.gemAmount, size.x * 0.8f, 0.3f);
		gemDisplay.transform.parent = root.transform;
		gemDisplay.transform.localPosition = new Vector3(0f, -currentHeight - 0.15f, -1f);
		currentHeight += 0.25f + padding;
		// This row is only the accept button. GetButtons puts it at 0.375 of the width right of
		// centre, and its callback, pause flag and border arguments are not used there.
		GameObject buttons = popupDailyReward.GetButtons(size, 0.2f, new Action(popupDailyReward.ClosePopup), false, 0f);
		buttons.transform.parent = root.transform;
		// The x expression is zero, so the button root sits on the popup's centre line.
		buttons.transform.localPosition = new Vector3(size.x * 0.5f - size.x * 0.5f, -currentHeight - Popup.FONT_SIZE_TEXT, -5f);
		GameObject counterObject = popupDailyReward.GetCounterObject(param.maxDays, param.consecutiveDay, size.x * 0.7f, Popup.FONT_SIZE_TEXT);
		counterObject.transform.parent = root.transform;
		// The counter's left edge is at 0.075 of the width right of the popup's left edge. With
		// its width of 0.7 it ends at 0.275 of the width right of centre, which leaves room for
		// the button at 0.375.
		counterObject.transform.localPosition = new Vector3(size.x * 0.075f - size.x * 0.5f, -currentHeight - Popup.FONT_SIZE_TEXT, -5f);
		currentHeight += 0.25f + padding;
		// The background is built last because its height is the sum currentHeight collected from all rows
		// above it.
		GameObject background = popupDailyReward.CreateBackground(new Vector2(size.x, currentHeight), backgroundAlpha);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -currentHeight, 0f);
		size.y = currentHeight;
		Popup.PlaceInMidOfScreen(root, true);
		// Lifts the popup by half its height, or by two thirds when the offer is shown, which
		// leaves more space below it for the message.
		root.transform.position = root.transform.position + Vector3.up * currentHeight * ((!showDoubleOffer) ? 0.5f : 0.666666687f);
		if (showDoubleOffer)
		{
			GameObject message = popupDailyReward.GetMessage();
			message.transform.parent = root.transform;
			float iconHeight = 0.5f * Config.GetAvailableScreenHeight(true);
			// The icon bounds must be read here, before the message scale is set to zero below.
			// Zero bounds would make this a division by zero. The resulting scale makes the icon
			// half the available screen height tall.
			popupDailyReward.mMaxMessageScale = Vector3.one * (iconHeight / popupDailyReward.mMessageIconRenderer.bounds.size.y);
			popupDailyReward.mMinMessageScale = new Vector3(1f, 0f, 1f) * (iconHeight / popupDailyReward.mMessageIconRenderer.bounds.size.y);
			// The message is centred horizontally on the popup and placed halfway between the
			// background's position and the lower screen edge.
			message.transform.position = new Vector3(root.transform.position.x, (background.transform.position.y + ScreenHelper.GetScreenLowerLeftCorner(true).y) * 0.5f, 0f);
			// The message starts hidden at zero scale. The coroutine started in GetMessage waits
			// 0.5 real seconds before tweening it, so the scales set just above are ready by then.
			message.transform.localScale = Vector3.zero;
		}
		// GetComponentsInChildren<Transform>() without includeInactive skips inactive objects, so
		// the inactive spinner is not reached here. This is why CreateSpinner sets its layer
		// itself.
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		int i = 0;
		int count = componentsInChildren.Length;
		while (i < count)
		{
			Transform t = componentsInChildren[i];
			t.gameObject.layer = layer;
			i++;
		}
		GoogleAnalyticsHandler.LogView("DAILY_REWARD_POPUP");
		return popupDailyReward;
	}

	/// <summary>
	/// Asks for the interstitial. If none is ready afterwards, it disables the offer button, greys
	/// it out with a new copy of the button material so the shared material is left as it is, and
	/// shows the spinner.
	/// </summary>
	private void ShowInterstitial()
	{
		GlobalGameObjects.InterstitialManager.ShowDoubleDailyInterstitial();
		if (!GlobalGameObjects.InterstitialManager.IsDoubleDailyInterstitialReady())
		{
			this.mPlayButton.GetComponent<BoxCollider>().enabled = false;
			Material sharedMaterial = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			sharedMaterial.SetFloat("_Saturation", 0f);
			this.mPlayButton.GetComponent<SpriteRenderer>().material = sharedMaterial;
			this.mSpinner.SetActive(true);
		}
	}

	/// <summary>
	/// Opening tweens from mMinMessageScale to mMaxMessageScale with elastic easing, and closing
	/// tweens back linearly. This depends on messageTween, which GetMessage creates.
	/// </summary>
	public void PlayMessageAnimation(float time, bool open)
	{
		if (open)
		{
			base.StartCoroutine(this.messageTween.Run(new Tween[]
			{
				new TweenValueScale(this.messageTween.gameObject.transform, this.mMinMessageScale, this.mMaxMessageScale, time, Tween.TweenType.kTweenElasticOut)
			}));
		}
		else
		{
			base.StartCoroutine(this.messageTween.Run(new Tween[]
			{
				new TweenValueScale(this.messageTween.gameObject.transform, this.mMaxMessageScale, this.mMinMessageScale, time, Tween.TweenType.kTweenLinear)
			}));
		}
	}

	/// <summary>
	/// Waits invoke real seconds if invoke is positive, runs the animation, waits for its length,
	/// and only then records the new open state in mMessageOpened.
	/// </summary>
	private IEnumerator OpenMessage(float time, bool open, float invoke = 0f)
	{
		if (invoke > 0f)
		{
			yield return base.StartCoroutine(Helper.WaitForRealSeconds(invoke));
		}
		this.PlayMessageAnimation(time, open);
		yield return base.StartCoroutine(Helper.WaitForRealSeconds(time));
		this.mMessageOpened = open;
		yield break;
	}

	/// <summary>
	/// Builds the offer message: a full-width band, the double reward icon, a speech bubble holding
	/// the text, and the offer button with its spinner. It then schedules the message to open.
	/// </summary>
	private GameObject GetMessage()
	{
		GameObject message = new GameObject("Message");
		this.messageTween = message.AddComponent<TweenComponent>();
		this.messageTween.destroyOnFinish = false;
		float availableScreenHeight = Config.GetAvailableScreenHeight(true);
		float screenWidth = (float)Screen.width;
		float screenHeight = (float)Screen.height * availableScreenHeight;
		// The band width comes from the UI camera's visible width, orthographicSize * 2 times the
		// aspect ratio, divided by densityScale and the available height fraction.
		Vector2 bandSize = new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2f * (screenWidth / screenHeight) / ScreenData.densityScale / availableScreenHeight, 0.15f);
		// The band is twice bandSize.x wide and is shifted left by bandSize.x, so it is centred on
		// the message.
		StretchBox background = new StretchBox(bandSize.x * 2f, bandSize.y, Popup.FONT_SIZE_TEXT, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
		background.gameObject.transform.parent = message.transform;
		background.gameObject.transform.localPosition = new Vector3(-bandSize.x, -0.5f * bandSize.y, -1f);
		GameObject icon = new GameObject("Icon");
		icon.transform.parent = message.transform;
		icon.transform.localScale = Vector3.one * 0.25f;
		icon.transform.localPosition = new Vector3(0f, 0f, -1.1f);
		this.mMessageIconRenderer = icon.AddComponent<SpriteRenderer>();
		this.mMessageIconRenderer.sprite = PopupConfiguration.DailyRewardDoubleIcon();
		GameObject speechBubble = new GameObject("SpeechBubble");
		speechBubble.transform.parent = icon.transform;
		StretchBox stretchBox = new StretchBox(Popup.DEFAULT_SIZE.x * 0.8f, 2.25f * bandSize.y, 0.365f, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox.gameObject.transform.parent = speechBubble.transform;
		stretchBox.gameObject.transform.localPosition = Vector3.zero;
		float textureWidth = PopupConfiguration.SpeechbubbleStretchbox().textureRect.width;
		float textureHeight = PopupConfiguration.SpeechbubbleStretchbox().textureRect.height;
		// The tail offset scales with the speech bubble texture's width-to-height ratio. It is
		// used both here and when the icon is shifted at the end.
		float tailOffset = 0.12166667f * textureWidth / textureHeight;
		float x = 0.5f * this.mMessageIconRenderer.sprite.bounds.size.x - tailOffset * speechBubble.transform.localScale.x;
		speechBubble.transform.localPosition = new Vector3(x, -0.6f, 0.05f);
		GameObject buttonCarrier = new GameObject("Button");
		buttonCarrier.transform.parent = speechBubble.transform;
		this.mPlayButton = BasicButton.CreateButton("ButtonDoubleReward", PopupConfiguration.DailyRewardDoubleButton(), delegate
		{
			this.ShowInterstitial();
		}, buttonCarrier.transform, BasicButton.DEFAULT_PRIORITY, true);
		this.mPlayButton.transform.parent = buttonCarrier.transform;
		this.mPlayButton.transform.localScale = Vector3.one * 0.25f;
		this.mPlayButton.transform.localPosition = Vector3.zero;
		// The button carrier sits near the bubble's right end, 0.75 of the button's drawn width
		// (sprite width times 0.25) in from the box width.
		buttonCarrier.transform.localPosition = new Vector3(stretchBox.width - 0.75f * this.mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * this.mPlayButton.transform.localScale.x, 0.1975f, -1.15f);
		this.CreateSpinner(buttonCarrier);
		GameObject textbox = new GameObject("Textbox");
		textbox.transform.parent = speechBubble.transform;
		// The text gets the space from the bubble's left edge to the button carrier, less one
		// button width.
		float textBoxWidth = buttonCarrier.transform.localPosition.x - stretchBox.gameObject.transform.localPosition.x - this.mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * this.mPlayButton.transform.localScale.x;
		textbox.transform.localPosition = new Vector3(0.5f * textBoxWidth + 0.3f * this.mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * this.mPlayButton.transform.localScale.x, buttonCarrier.transform.localPosition.y, -1.15f);
		CCText cCText = Helper.CreateText(textbox, GlobalGameObjects.PopupProvider.materialSpeechBubble, Language.Get("T_DOUBLE_REWARD"));
		Popup.FitTextBoxInSpace(cCText, textBoxWidth, stretchBox.height - 0.15f, 1f);
		// The icon moves left by half of the bubble width minus the tail offset, so the bubble,
		// which is the icon's child, ends up roughly centred.
		icon.transform.localPosition = new Vector3(-(0.5f * (stretchBox.width - tailOffset)), icon.transform.localPosition.y, icon.transform.localPosition.z);
		// Opens over 0.25 s after a 0.5 s delay. The delay gives Create time to fill in the scales
		// this animation reads.
		base.StartCoroutine(this.OpenMessage(0.25f, true, 0.5f));
		return message;
	}

	/// <summary>
	/// Places the spinner on the button carrier at the button's spot, slightly in front, and leaves
	/// it inactive.
	/// </summary>
	protected void CreateSpinner(GameObject root)
	{
		this.mSpinner = new GameObject("Spinner");
		this.mSpinner.layer = LayerMask.NameToLayer("UI");
		this.mSpinner.transform.parent = root.transform;
		this.mSpinner.transform.localPosition = new Vector3(0f, -0.005f, -0.3f);
		SpriteRenderer spriteRenderer = this.mSpinner.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.DailyRewardDoubleSpinner();
		this.mSpinner.transform.localScale = Vector3.one * 0.175f;
		this.mSpinner.SetActive(false);
	}

	/// <summary>
	/// Builds the accept button, which closes the popup with the reward. It also registers this
	/// button as the popup's default input handler.
	/// </summary>
	protected GameObject GetButtons(Vector2 popupSize, float height, Action callback, bool shouldPauseGame, float borderDistance)
	{
		GameObject buttonRoot = new GameObject("ButtonRoot");
		GameObject buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), delegate()
		{
			base.StartCoroutine(this.ClosePopupWithMessage());
		}, buttonRoot.transform, BasicButton.DEFAULT_PRIORITY, true);
		buttonYes.transform.parent = buttonRoot.transform;
		// Bounds are read before any scaling, so the button ends up height units tall, which is
		// 0.2 from Create.
		buttonYes.transform.localScale = Vector3.one * height / buttonYes.GetComponent<Renderer>().bounds.size.y;
		buttonYes.transform.localPosition = new Vector3(popupSize.x * 0.375f, 0f, -1f);
		this.defaultInputHandler = buttonYes.GetComponent<InputHandler>();
		return buttonRoot;
	}

	/// <summary>
	/// Builds the gem panel. The whole panel is clickable and closes the popup with the reward,
	/// just like the accept button.
	/// </summary>
	protected GameObject GetGemDisplay(int gems, float width, float height)
	{
		GameObject displayCarrier = new GameObject("GemDisplayCarrier");
		BoxCollider boxCollider = displayCarrier.AddComponent<BoxCollider>();
		boxCollider.size = new Vector2(width, height);
		displayCarrier.AddComponent<ModularInputHandler>().SetPriority(12000f);
		ButtonInputHandler buttonInputHandler = displayCarrier.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += new ButtonInputHandler.InputEndDelegate(this.ClosePopup);
		buttonInputHandler.ShouldBounce(false);
		StretchBox stretchBox = new StretchBox(width, height, 0.04f, PopupConfiguration.EnvironmentStretchboxBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox.gameObject.transform.parent = displayCarrier.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(-width / 2f, -height / 2f, -0.1f);
		float inset = 0.02f;
		// The inner box is 0.02 smaller, inset by half of that on each side, tinted light blue and
		// drawn in front of the outer box.
		new StretchBox(width - inset, height - inset, 0.04f, PopupConfiguration.EnvironmentStretchboxBack(), PopupConfiguration.PopupBackgroundMaterial(), false)
		{
			gameObject = 
			{
				transform = 
				{
					parent = displayCarrier.transform,
					localPosition = new Vector3(-width / 2f + inset / 2f, -height / 2f + inset / 2f, -0.15f)
				}
			}
		}.SetColor(new Color(0.8784314f, 0.9490196f, 1f));
		Sprite gemSprite = PopupConfiguration.RewardGem();
		Vector3 gemCentre = new Vector3(width / 2f, height / 2f, -0.1f);
		float offset = 0f;
		float pairScale = 1f;
		// Three glow sprites are stacked at the panel centre, and each one is turned by its own
		// endless Rotate coroutine.
		for (int i = 0; i < 3; i++)
		{
			GameObject glow = new GameObject("glowCarrier");
			SpriteRenderer spriteRenderer = glow.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = PopupConfiguration.RewardGlow();
			glow.transform.parent = stretchBox.gameObject.transform;
			glow.transform.localPosition = new Vector3(width / 2f, height / 2f, -0.5f);
			base.StartCoroutine(this.Rotate(glow));
		}
		this.mGems = new List<GameObject>();
		float shrinkParity = 0f;
		if (gems % 2 == 0)
		{
			// Gem spacing is width * min(0.15, 1/gems). Even counts shift the centre right by half
			// a step to keep the row symmetric. With 4 gems the x positions are 0.075w, -0.075w,
			// 0.225w and -0.225w. With 0 gems, 1f/0 is infinity, min gives 0.15, and the loop does
			// not run.
			gemCentre.x += 0.5f * width * Mathf.Min(0.15f, 1f / (float)gems);
			// shrinkParity chooses which index parity shrinks the next gems, so each mirrored pair gets
			// the same scale. With 4 gems the scales are 1, 1, 0.85, 0.85. With 3 gems they are 1,
			// 0.85, 0.85.
			shrinkParity = 1f;
		}
		for (int j = 0; j < gems; j++)
		{
			GameObject gem = new GameObject("gem " + j);
			SpriteRenderer spriteRenderer2 = gem.AddComponent<SpriteRenderer>();
			spriteRenderer2.sprite = gemSprite;
			gem.transform.parent = stretchBox.gameObject.transform;
			// Even indices go right of the centre and odd indices go left, with offset growing
			// only after each even index. This produces mirrored pairs.
			gem.transform.localPosition = gemCentre + new Vector3(((j % 2 != 0) ? -1 : 1) * offset, 0f, -3f);
			// The scale is capped at 1 so a small sprite is never blown up. It is then reduced by
			// the pair factor pairScale and by 0.8.
			gem.transform.localScale = Mathf.Clamp01(Mathf.Min(width / spriteRenderer2.bounds.size.x, height / spriteRenderer2.bounds.size.y)) * pairScale * Vector3.one * 0.8f;
			this.mGems.Add(gem);
			// Started after the gem is positioned, so AnimateGem bobs it around its layout
			// position.
			base.StartCoroutine(PopupDailyReward.AnimateGem(gem, j));
			GameObject gemShadow = new GameObject("gemShadow");
			gemShadow.transform.parent = gem.transform;
			// The shadow is offset 0.1 down and set back in z by FONT_SIZE_TEXT, so it is drawn
			// behind its gem.
			gemShadow.transform.localPosition = new Vector3(0f, -0.1f, Popup.FONT_SIZE_TEXT);
			gemShadow.transform.localScale = Vector3.one;
			SpriteRenderer spriteRenderer3 = gemShadow.AddComponent<SpriteRenderer>();
			spriteRenderer3.sprite = gemSprite;
			spriteRenderer3.color = new Color(0f, 0f, 0f, 0.3f);
			if (j % 2 == 0)
			{
				offset += width * Mathf.Min(0.15f, 1f / (float)gems);
			}
			if (j % 2 == shrinkParity)
			{
				pairScale -= 0.15f;
			}
		}
		return displayCarrier;
	}

	/// <summary>
	/// Turns the object at 50 degrees per second of accumulated real time, forever, until the
	/// coroutines are stopped.
	/// </summary>
	private IEnumerator Rotate(GameObject go)
	{
		float duration = 1f;
		float timer = 0f;
		float angle = 0f;
		float angularVelocity = 50f;
		for (;;)
		{
			yield return new WaitForEndOfFrame();
			timer += RealTimesystem.RealDeltaTime;
			angle = timer / duration * angularVelocity;
			go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		}
	}

	public static IEnumerator AnimateGem(GameObject gem, int position)
	{
		Vector3 defaultGemheight = gem.transform.localPosition;
		// (position + 1) / 2 is integer division, so indices 0; 1 and 2; 3 and 4 get phase steps
		// 0, 1 and 2. Each mirrored pair therefore bobs in step.
		float timer = (1f - (float)((position + 1) / 2) * 0.04f) * Mathf.PI;
		float duration = 1f;
		float magnitude = 0.01f;
		while (true)
		{
			timer += RealTimesystem.RealDeltaTime;
			// Bobs 0.01 up and down around the start position, with a period of one second.
			gem.transform.localPosition = defaultGemheight + new Vector3(0f, magnitude * Mathf.Sin(timer / duration * Mathf.PI * 2f), 0f);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Draws a bar filled in proportion to currentAmount / maxAmount, with a day number in each of
	/// maxAmount equal slots.
	/// </summary>
	protected GameObject GetCounterObject(int maxAmount, int currentAmount, float width, float height)
	{
		GameObject counterCarrier = new GameObject("counter carrier");
		StretchBox stretchBox = new StretchBox(width, height, 0.15f, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox.gameObject.transform.parent = counterCarrier.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(0f, -height / 2f, 0f);
		// The fill is the bar width times the fraction times 0.98. For example, day 3 of 7 fills
		// 3/7 * 0.98 of the width, starting 0.01 of the width in from the left.
		new StretchBox(width * ((float)currentAmount / (float)maxAmount) * 0.98f, height - 0.02f, 0f, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false)
		{
			gameObject = 
			{
				transform = 
				{
					parent = counterCarrier.transform,
					localPosition = new Vector3(width * 0.01f, -height / 2f + 0.01f, -0.1f)
				}
			}
		}.SetColor(new Color(0.4509804f, 0.7019608f, 0.9254902f));
		int i = 1;
		while (i <= maxAmount)
		{
			// Past days are drawn twice, with the inner and the outer outline material. The outer
			// one is at z -1 so it sits in front.
			if (i < currentAmount)
			{
				float slotWidth = width / (float)maxAmount;
				float numberHeight = height * 1.2f;
				GameObject innerOutline = new GameObject("inner outline " + i);
				Popup.FitTextBoxInSpace(Helper.CreateText(innerOutline, PopupConfiguration.DailyRewardOutlineMaterialInner(), i.ToString()), slotWidth, numberHeight, 1f);
				innerOutline.transform.parent = stretchBox.gameObject.transform;
				// Slot centres are at width * (i - 0.5) / maxAmount. With 5 days they fall at 0.1,
				// 0.3, 0.5, 0.7 and 0.9 of the width.
				innerOutline.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -0.05f);
				GameObject outerOutline = new GameObject("outer outline " + i);
				Popup.FitTextBoxInSpace(Helper.CreateText(outerOutline, PopupConfiguration.DailyRewardOutlineMaterialOuter(), i.ToString()), slotWidth, numberHeight, 1f);
				outerOutline.transform.parent = stretchBox.gameObject.transform;
				outerOutline.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -1f);
			}
			else
			{
				if (i == currentAmount)
				{
					float slotWidth = width / (float)maxAmount;
					// The current day fits into 1.6 times the bar height, compared with 1.2 for
					// past days and 1.0 for later days, so it is drawn largest.
					float numberHeight = height * 1.6f;
					GameObject currentDayNumber = new GameObject("inner outline " + i);
					Popup.FitTextBoxInSpace(Helper.CreateText(currentDayNumber, PopupConfiguration.DailyRewardHighlightedMaterial(), i.ToString()), slotWidth, numberHeight, 1f);
					currentDayNumber.transform.parent = stretchBox.gameObject.transform;
					currentDayNumber.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -1f);
				}
				else
				{
					float slotWidth = width / (float)maxAmount;
					float numberHeight = height * 1f;
					GameObject laterDayNumber = new GameObject("inner outline " + i);
					CCText cCText = Helper.CreateText(laterDayNumber, PopupConfiguration.DailyRewardLaterMaterial(), i.ToString());
					Popup.FitTextBoxInSpace(cCText, slotWidth, numberHeight, 1f);
					laterDayNumber.transform.parent = stretchBox.gameObject.transform;
					laterDayNumber.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -0.05f);
				}
			}
			i++;
		}
		return counterCarrier;
	}

	/// <summary>
	/// Always hides the spinner. It touches the message only when mMessageOpened is true, either
	/// zeroing its scale at once or running a 0.125 s close.
	/// </summary>
	public void HideMessage(bool instant = false)
	{
		if (this.mSpinner != null)
		{
			this.mSpinner.SetActive(false);
		}
		if (this.mMessageOpened)
		{
			if (instant)
			{
				this.messageTween.transform.localScale = Vector3.zero;
				this.mMessageOpened = false;
			}
			else
			{
				base.StartCoroutine(this.OpenMessage(0.125f, false, 0f));
			}
		}
	}

	/// <summary>
	/// Closes the message first if it is open and waits for that. It then sends the gems flying,
	/// updates the consecutive days, raises the dialog callback, stops every coroutine, aborts the
	/// interstitial and removes the popup.
	/// </summary>
	private IEnumerator ClosePopupWithMessage()
	{
		if (this.mMessageOpened)
		{
			base.StartCoroutine(this.OpenMessage(0.125f, false, 0f));
			yield return base.StartCoroutine(Helper.WaitForRealSeconds(0.125f));
		}
		this.AnimateGemsToResourceDisplay();
		GlobalGameObjects.DailyRewardManager.UpdateConsecutiveDays();
		if (GlobalGameObjects.DialogSystem.onDailyRewardEnded != null)
		{
			GlobalGameObjects.DialogSystem.onDailyRewardEnded();
		}
		base.StopAllCoroutines();
		GlobalGameObjects.InterstitialManager.AbortDoubleDailyInterstitial();
		Popup.RemovePopup(base.gameObject);
		yield break;
	}

	public override void ClosePopup()
	{
		base.StartCoroutine(this.ClosePopupWithMessage());
	}

	/// <summary>
	/// Removes the popup without flying the gems, updating the day count, calling the callback or
	/// aborting the interstitial.
	/// </summary>
	public void ClosePopupWithoutReward()
	{
		base.StopAllCoroutines();
		Popup.RemovePopup(base.gameObject);
	}

	/// <summary>
	/// Each gem is replaced by a clone, which includes its shadow child. The clone copies the gem's
	/// world position, rotation and local scale and then flies to the gem display in the HUD. The
	/// original is destroyed.
	/// </summary>
	private void AnimateGemsToResourceDisplay()
	{
		foreach (GameObject gem in this.mGems)
		{
			GameObject flyingGem = UnityEngine.Object.Instantiate<GameObject>(gem);
			flyingGem.transform.position = gem.transform.position;
			flyingGem.transform.localScale = gem.transform.localScale;
			flyingGem.transform.rotation = gem.transform.rotation;
			FlyTowardsRessourceDisplay flyTowardsRessourceDisplay = flyingGem.AddComponent<FlyTowardsRessourceDisplay>();
			flyTowardsRessourceDisplay.isInHud = true;
			flyTowardsRessourceDisplay.resourceType = Resource.Gem;
			flyTowardsRessourceDisplay.Init(Resource.Gem);
			UnityEngine.Object.Destroy(gem);
		}
	}
}
