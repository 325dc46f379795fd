/*
 * The page is built through CreatePage and FinishPage of PopupSettingsPage. Between those calls it
 * places a toggle box, a description and an OK button. The toggle box reads
 * Config.AllowNotifications once, to choose the switch's starting position, its thumb icon and
 * which label is highlighted. After that, ToggleSwitch keeps the setting and the labels in step
 * with every change. The switch object's InputHandler becomes the page's defaultInputHandler.
 */
using UnityEngine;

/// <summary>
/// The notification setting opened from the settings: a headline with the notifications icon, a
/// short text and an off/on switch that writes Config.AllowNotifications at once. Closing (OK,
/// back, tap outside) runs CallbackClose and, like the other pages of the settings, reopens the
/// settings.
/// </summary>
public class PopupNotifications : PopupSettingsPage
{
	private Toggle mToggle;
	/// <summary>
	/// These are set in CreateToggleBox. UpdateLabels does nothing while either of them is still
	/// null.
	/// </summary>
	private CCText mTextOff;
	private CCText mTextOn;

	public static Popup Create(PopupQueue.PopupNotificationsParameters param)
	{
		// This is the page size in popup units, and every offset below is a fraction of it.
		Vector2 size = new Vector2(2f, 1.35f);
		float border;
		PopupNotifications popup = CreatePage<PopupNotifications>("Popup_Notifications", size, param.ShouldPause, param.CallbackClose, param.Target,
			param.Headline, PopupConfiguration.NotificationsHeadlineSize(), PopupConfiguration.NotificationsIcon(), new Vector4(0.68235294117f, 0.85490196078f, 1f, 1f), out border);
		popup.mReopenSettings = true;
		GameObject container = popup.gameObject;

		Vector2 toggleBoxSize = new Vector2(size.x * 0.8f, size.y * 0.225f);
		// The toggle is 0.5 wide and half the box height tall, and FONT_SIZE_TEXT is passed as the
		// box border. The box here is 1.6 × 0.30375, which makes the toggle 0.5 × 0.151875.
		GameObject toggleBox = popup.CreateToggleBox(toggleBoxSize, new Vector2(0.5f, toggleBoxSize.y * 0.5f), FONT_SIZE_TEXT);
		toggleBox.transform.parent = container.transform;
		// The box is centred horizontally at (2 - 1.6) * 0.5 = 0.2. Vertically it sits at 65% of
		// the leftover height, (1.35 - 0.30375) * 0.65 ≈ 0.68.
		toggleBox.transform.localPosition = new Vector3((size.x - toggleBoxSize.x) * 0.5f, (size.y - toggleBoxSize.y) * 0.65f, -0.1f);

		GameObject textObject = new GameObject("TextDescription");
		CCText description = textObject.AddComponent<CCText>();
		description.transform.parent = container.transform;
		description.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		description.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		SetUpTextBox(description, "T_NOTIFICATION_DESC", PopupConfiguration.NotificationTextDescription());
		FitTextBoxInSpace(description, size.x * 0.8f, size.y * 0.2f, FONT_SIZE_TEXT);
		// The description is centred at x 1 and y 0.4725, below the toggle box.
		description.gameObject.transform.localPosition = new Vector3(size.x * 0.5f, size.y * 0.35f, -0.075f);

		GameObject ok = new GameObject("Ok");
		ok.transform.SetParent(container.transform);
		BasicButton.CreateButton("ok", PopupConfiguration.ButtonAccept(), popup.OnCloseButton, ok.transform, BasicButton.DEFAULT_PRIORITY, true);
		ok.transform.localScale = Vector3.one * 0.275f;
		// The OK button is centred near the bottom at y 0.225. Its z of -2 puts it well ahead of
		// the other content's -0.1 to -0.075.
		ok.transform.localPosition = new Vector3(size.x * 0.5f, 0.225f, -2f);

		popup.FinishPage(size, "NOTIFICATIONS_POPUP");
		return popup;
	}

	/// <summary>
	/// "Off" left of the switch and "on" right of it; the label of the current state is drawn with
	/// the highlighted material.
	/// </summary>
	private GameObject CreateToggleBox(Vector2 boxSize, Vector2 toggleSize, float border)
	{
		GameObject container = new GameObject("ToggleBox");
		StretchBox background = new StretchBox(boxSize.x, boxSize.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		background.gameObject.transform.parent = container.transform;
		background.SetColor(new Color(0.99607843137f, 0.99607843137f, 0.85490196078f, 1f));

		bool isOn = Config.AllowNotifications;
		mTextOff = CreateLabel(container, "TextOff", "T_NOTIFICATION_OFF", CCText.HorizontalAnchorMode.Right, CCText.AlignmentMode.Right, boxSize);
		mTextOn = CreateLabel(container, "TextOn", "T_NOTIFICATION_ON", CCText.HorizontalAnchorMode.Left, CCText.AlignmentMode.Left, boxSize);
		UpdateLabels(isOn);

		// Both labels take the smaller of their two fitted scales, so "off" and "on" render at the
		// same size even when one text is longer.
		float scale = Mathf.Min(mTextOn.transform.localScale.y, mTextOff.transform.localScale.y);
		mTextOn.transform.localScale = Vector3.one * scale;
		mTextOff.transform.localScale = Vector3.one * scale;
		// Each label is lowered by half its scaled line height, which centres it vertically on the
		// box. The "off" label ends at 32.5% of the width and the "on" label starts at 67.5%.
		mTextOff.transform.localPosition = new Vector3(boxSize.x * 0.325f, boxSize.y * 0.5f - 0.5f * mTextOff.LineHeight * scale, -0.075f);
		mTextOn.transform.localPosition = new Vector3(boxSize.x * 0.675f, boxSize.y * 0.5f - 0.5f * mTextOn.LineHeight * scale, -0.075f);

		GameObject toggle = new GameObject("Toggle");
		toggle.transform.parent = container.transform;
		toggle.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		mToggle = toggle.AddComponent<Toggle>();
		// The first vector is 35% of the box width and a quarter of its height, which is (0.56,
		// 0.076) for the 1.6 × 0.30375 box. The start state and the thumb icon follow isOn, and
		// ToggleSwitch is passed as the change callback.
		mToggle.Init(new Vector2(boxSize.x * 0.5f - boxSize.x * 0.15f, boxSize.y * 0.25f),
			toggleSize,
			12000f,
			boxSize.y * FONT_SIZE_TEXT,
			PopupConfiguration.SettingsProgressbarBackground(),
			new Vector4(196 / 255f, 196 / 255f, 143 / 255f, 1f),
			PopupConfiguration.SettingsProgressbarBackground(),
			new Vector4(110 / 255f, 159 / 255f, 202 / 255f, 1f),
			PopupConfiguration.SettingsProgressbarThumb(),
			Vector4.one,
			isOn ? PopupConfiguration.NotificationsOn() : PopupConfiguration.NotificationsOff(),
			isOn,
			PopupConfiguration.SettingsProgressbarMaterial(),
			ToggleSwitch);
		defaultInputHandler = toggle.GetComponent<InputHandler>();
		return container;
	}

	private static CCText CreateLabel(GameObject parent, string name, string key, CCText.HorizontalAnchorMode anchor, CCText.AlignmentMode align, Vector2 boxSize)
	{
		GameObject labelObject = new GameObject(name);
		CCText label = labelObject.AddComponent<CCText>();
		label.transform.parent = parent.transform;
		label.HorizontalAnchor = anchor;
		label.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		label.Alignment = align;
		// Every label starts with the toggled-off material and the font for that material.
		// UpdateLabels later swaps only the renderer material, so the font is never changed again.
		Material material = PopupConfiguration.TextToggledOff();
		label.Text = galrerel.Language.Get(key);
		label.GetComponent<Renderer>().sharedMaterial = material;
		label.Font = BitmapManager.GetFont(material);
		label.Color = Color.white;
		// LineHeight is set only after fitting. CreateToggleBox then multiplies this 1.075 by the
		// shared scale to position the label.
		FitTextBoxInSpace(label, boxSize.x * 0.32f, boxSize.y * 0.4f, FONT_SIZE_TEXT);
		label.LineHeight = 1.075f;
		return label;
	}

	private void UpdateLabels(bool isOn)
	{
		// ToggleSwitch can run on any switch change. Without both labels nothing is recoloured,
		// but the setting has already been written.
		if (mTextOn == null || mTextOff == null)
		{
			return;
		}
		// The label for the current state gets TextToggledOn and the other gets TextToggledOff, so
		// exactly one side is highlighted.
		mTextOn.GetComponent<Renderer>().material = isOn ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff();
		mTextOff.GetComponent<Renderer>().material = isOn ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn();
	}

	/// <summary>Called by the switch on every change; the setting is written at once.</summary>
	public void ToggleSwitch(bool value)
	{
		// The setting is written first, so it changes even when the labels cannot be updated.
		Config.AllowNotifications = value;
		UpdateLabels(value);
	}
}
