/*
 * Shows one incoming request or gift: a title chosen by whether it is a wish, the four resource
 * amounts, and an accept button. SetRequest must be called before the buttons are used, because
 * Accept, Dismiss and Later only invoke the handlers it stores.
 */
using UnityEngine;
using UnityEngine.UI;

using galrerel;
using SocialGamingManager = galrerel.SocialGamingManager;

public class ReceivedRequestPanel : MonoBehaviour
{
	public Text titleText;
	public Text happyStarAmountText;
	public Text woolAmountText;
	public Text woodAmountText;
	public Text petalAmountText;
	public Button acceptButton;

	private Request mRequest;

	private System.Action mAcceptHandler;
	private System.Action mDismissHandler;
	private System.Action mLaterHandler;

	public void SetRequest(Request request, System.Action acceptHandler, System.Action dismissHandler, System.Action laterHandler, bool isWish)
	{
		if (isWish)
			titleText.text = "A friend needs resources";
		else
			titleText.text = "A friends sends you resources";
		
		bool enableAcceptButton = true;
		var resources = GlobalGameObjects.ResourceManager.ResourceAmounts;
		// A wish can only be accepted if the player holds at least each requested amount. For
		// example, 5 wool requested with 3 in stock disables Accept. Gifts always leave Accept
		// enabled.
		if (isWish && (resources[Resource.HappyStars] < request.HappyStarAmount
			|| resources[Resource.Wool] < request.WoolAmount
			|| resources[Resource.Wood] < request.WoodAmount
			|| resources[Resource.Petal] < request.PetalAmount)) {
			enableAcceptButton = false;
		}

		acceptButton.interactable = enableAcceptButton;
		mRequest = request;
		mAcceptHandler = acceptHandler;
		mDismissHandler = dismissHandler;
		mLaterHandler = laterHandler;

		// Each amount is shown as a whole number through an int cast.
		happyStarAmountText.text = ""+(int)mRequest.HappyStarAmount;
		woolAmountText.text = ""+(int)mRequest.WoolAmount;
		woodAmountText.text = ""+(int)mRequest.WoodAmount;
		petalAmountText.text = ""+(int)mRequest.PetalAmount;
	}

	public void Accept()
	{
		mAcceptHandler();
	}

	public void Dismiss()
	{
		mDismissHandler();
	}

	public void Later()
	{
		mLaterHandler();
	}
}
