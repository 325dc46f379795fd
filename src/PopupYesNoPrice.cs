using System;
using UnityEngine;

/// <summary>
/// A yes/no question with a price tag between the No and Yes buttons. The tag shows each price's
/// resource icon and amount; paying is left to CallbackConfirm, which knows what is bought.
/// </summary>
public class PopupYesNoPrice : PopupYesNo
{
	public static Popup Create(PopupQueue.PopupYesNoPriceParameters param)
	{
		return Build<PopupYesNoPrice>(param, null, "YES_NO_PRICE_POPUP");
	}

	/// <summary>
	/// Builds a price popup of type T, stacked downwards: the title, the part that middle makes
	/// (none when null), the price tag between the No and Yes buttons, and the background.
	/// </summary>
	protected static T Build<T>(PopupQueue.PopupYesNoPriceParameters param, Func<T, Vector2, GameObject> middle, string view) where T : PopupYesNoPrice
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector2 size = DEFAULT_SIZE;
		int layer = LayerMask.NameToLayer("UI");
		float currentHeight = DEFAULT_PADDING;
		GameObject root = new GameObject("PopupRoot");
		T popup = root.AddComponent<T>();
		popup.mPauseGame = param.ShouldPause;

		float height;
		GameObject title = CreateHeadline(size, param.Title, out height);
		title.transform.parent = root.transform;
		title.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
		currentHeight += height + DEFAULT_PADDING * DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON;

		GameObject content = middle != null ? middle(popup, size) : null;
		if (content != null)
		{
			content.transform.parent = root.transform;
			height = content.GetComponentInChildren<Renderer>().bounds.size.y;
			content.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
			currentHeight += height + DEFAULT_PADDING;
		}

		float priceTagHeight;
		GameObject priceTag = popup.CreatePriceTag(param.Prices, out priceTagHeight);
		priceTag.transform.parent = root.transform;

		GameObject buttons = popup.GetButtons(size, BUTTON_HEIGHT, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, BACKGROUND_BORDER);
		buttons.transform.parent = root.transform;
		float rowHeight = Mathf.Max(BUTTON_HEIGHT, priceTagHeight);
		buttons.transform.localPosition = new Vector3(0f, -currentHeight - rowHeight * 0.5f, -1.1f);
		currentHeight += rowHeight + DEFAULT_PADDING;
		popup.PlacePriceTagBetweenButtons(priceTag, buttons);
		currentHeight += DEFAULT_PADDING;

		GameObject background = popup.CreateBackground(new Vector2(size.x, currentHeight), BACKGROUND_BORDER);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -currentHeight, 0f);
		popup.customInputPreventer = background.GetComponent<Renderer>();

		popup.FinishLayout(root, currentHeight, layer, title, content, priceTag, buttons, background);
		popup.backbuttonCallback += param.CallbackCancel;
		GoogleAnalyticsHandler.LogView(view);
		return popup;
	}

	/// <summary>Puts the price tag midway between the first two buttons of the row.</summary>
	protected void PlacePriceTagBetweenButtons(GameObject priceTag, GameObject buttons)
	{
		ButtonInputHandler[] buttonInputs = buttons.GetComponentsInChildren<ButtonInputHandler>();
		if (buttonInputs.Length >= 2)
		{
			priceTag.transform.position = (buttonInputs[0].transform.position + buttonInputs[1].transform.position) * 0.5f;
		}
	}

	/// <summary>
	/// One row of "amount icon" pairs, one per price, centred on the tag's origin. height is the
	/// height of the row.
	/// </summary>
	protected GameObject CreatePriceTag(ShopItem.CurrencyPrices[] prices, out float height)
	{
		GameObject priceRoot = new GameObject("PriceTag");
		float rowHeight = 0.15f;
		float gap = 0.03f;
		height = rowHeight;
		if (prices == null || prices.Length == 0)
		{
			return priceRoot;
		}

		GameObject[] entries = new GameObject[prices.Length];
		float[] widths = new float[prices.Length];
		float totalWidth = 0f;
		for (int i = 0; i < prices.Length; i++)
		{
			ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[i].resource);
			GameObject entry = new GameObject("Price_" + prices[i].resource);
			entry.transform.parent = priceRoot.transform;

			GameObject amountObject = new GameObject("Amount");
			CCText amount = amountObject.AddComponent<CCText>();
			amount.transform.parent = entry.transform;
			amount.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
			amount.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			amount.Alignment = CCText.AlignmentMode.Right;
			amount.Text = prices[i].amount.ToString();
			amount.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialChallengeReward;
			amount.Font = GlobalGameObjects.PopupProvider.fontChallengeReward;
			amount.Color = Color.white;
			FitTextBoxInSpace(amount, 0.4f, rowHeight * 0.9f, 0.15f);
			float textWidth = amount.GetComponent<Renderer>().bounds.size.x;

			GameObject iconObject = new GameObject("Icon");
			iconObject.transform.parent = entry.transform;
			SpriteRenderer icon = iconObject.AddComponent<SpriteRenderer>();
			icon.sprite = graphics != null ? graphics.IconWithshadow : null;
			float iconHeight = icon.bounds.size.y;
			if (iconHeight > Mathf.Epsilon)
			{
				iconObject.transform.localScale = Vector3.one * (rowHeight * 1.2f / iconHeight);
			}
			float iconWidth = icon.bounds.size.x;

			// The amount ends at x = textWidth and the icon follows after a small gap.
			amount.transform.localPosition = new Vector3(textWidth, 0f, -0.05f);
			iconObject.transform.localPosition = new Vector3(textWidth + gap + iconWidth * 0.5f, 0f, -0.05f);

			entries[i] = entry;
			widths[i] = textWidth + gap + iconWidth;
			totalWidth += widths[i];
			height = Mathf.Max(height, icon.bounds.size.y);
		}
		totalWidth += gap * 2f * (prices.Length - 1);

		float x = -totalWidth * 0.5f;
		for (int i = 0; i < entries.Length; i++)
		{
			entries[i].transform.localPosition = new Vector3(x, 0f, -0.1f);
			x += widths[i] + gap * 2f;
		}
		return priceRoot;
	}
}
