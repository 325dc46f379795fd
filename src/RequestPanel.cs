/*
 * Lets the player build a wish for up to four resources with sliders and send it. Each amount is
 * kept in a byte-backed property whose setter also moves its slider and updates its label, so the
 * slider callbacks and OnEnable keep value, slider and label in step. Send packs the current
 * amounts into a Request and passes it to RequestManager together with the panel's icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequestPanel : MonoBehaviour
{
	public Texture2D requestIcon;

	public Slider happyStarSlider;
	public Slider woolSlider;
	public Slider woodSlider;
	public Slider petalSlider;

	public Text happyStarAmount;
	public Text woolStarAmount;
	public Text woodStarAmount;
	public Text petalStarAmount;
	/// <summary>
	/// Backing field; change it only through the property so the slider and label follow.
	/// </summary>
	private byte mInternalHappyStarAmount;
	private byte mHappyStarAmount { 
		get {
			return mInternalHappyStarAmount;
		}
		set {
			mInternalHappyStarAmount = value;
			happyStarSlider.value = value;
			happyStarAmount.text = "" + value;
		}
	}

	private byte mInternalWoolAmount;
	private byte mWoolAmount { 
		get {
			return mInternalWoolAmount;
		}
		set {
			mInternalWoolAmount = value;
			woolSlider.value = value;
			woolStarAmount.text = "" + value;
		}
	}
	private byte mInternalWoodAmount;
	private byte mWoodAmount { 
		get {
			return mInternalWoodAmount;
		}
		set {
			mInternalWoodAmount = value;
			woodSlider.value = value;
			woodStarAmount.text = "" + value;
		}
	}
	private byte mInternalPetalAmount;
	private byte mPetalAmount { 
		get {
			return mInternalPetalAmount;
		}
		set {
			mInternalPetalAmount = value;
			petalSlider.value = value;
			petalStarAmount.text = "" + value;
		}
	}

	/// <summary>
	/// Every time the panel is enabled, all amounts start at zero.
	/// </summary>
	protected void OnEnable()
	{
		mHappyStarAmount = 0;
		mWoolAmount = 0;
		mWoodAmount = 0;
		mPetalAmount = 0;
	}

	/// <summary>
	/// The slider value is truncated to a byte, so a value of 3.7 is stored and shown as 3.
	/// </summary>
	public void HappyStarAmountChanged()
	{
		mHappyStarAmount = (byte)happyStarSlider.value;
	}

	public void WoolAmountChanged()
	{
		mWoolAmount = (byte)woolSlider.value;
	}

	public void WoodAmountChanged()
	{
		mWoodAmount = (byte)woodSlider.value;
	}

	public void PetalAmountChanged()
	{
		mPetalAmount = (byte)petalSlider.value;
	}

	/// <summary>
	/// Sends the amounts currently held, not the raw slider values.
	/// </summary>
	public void Send()
	{
		Request request = new Request(mHappyStarAmount, mWoolAmount, mWoodAmount, mPetalAmount);
		RequestManager.Send(request, requestIcon);
	}	
}
