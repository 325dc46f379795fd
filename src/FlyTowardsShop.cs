/*
 * Moves an object toward the shop HUD button over 0.5 seconds of scaled time, then gives one
 * charge of the assigned item and destroys itself. The target screen point is fixed at Start and
 * mapped into the world 13 units in front of the main camera each frame.
 */
using UnityEngine;

public class FlyTowardsShop : MonoBehaviour {

	float mTimer = 0;
	float mDuration = 0.5f;
	Vector3 mStartingPosition = Vector3.zero;
	Vector3 mTargetPosition = Vector3.zero;
	Vector3 mTargetScreenPosition = Vector3.zero;
	ItemEnum mItem = ItemEnum.PlaceHolder;

	// Use this for initialization
	void Start () {
		mStartingPosition = transform.position;
		mTargetScreenPosition = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ShopHud.openShopHudButtonPosition);
		mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition + new Vector3(0f, 0f, 13f));
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.timeScale <= 0) {
			return;
		}

		// With a duration of 0.5, mTimer reaches 1 after half a second.
		mTimer += Time.deltaTime / mDuration;
		mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition + new Vector3(0f, 0f, 13f));
		transform.position = Vector3.Lerp(mStartingPosition, mTargetPosition, mTimer);
		if (mTimer >= 1) {
			// PlaceHolder means SetItem was never called, so no charge is granted.
			if (mItem != ItemEnum.PlaceHolder) {
				GlobalGameObjects.ShopItemHolder.GetItem(mItem).AddCharges(1);
			}
			Destroy(gameObject);
		}
	}

	public void SetItem(ItemEnum item) {
		mItem = item;
	}
}
