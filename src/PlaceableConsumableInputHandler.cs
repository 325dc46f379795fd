/*
 * Turns a consumable shop item into a draggable icon on the UI layer that follows mouse, touch or
 * gamepad input and, on release, applies the item to whatever input handler lies under it.
 * CreateObject builds the object and calls Init before GetTargetPosition, since Init sets the UI
 * camera that GetTargetPosition needs. When input begins, the icon shrinks and moves onto the UI
 * camera's plane, and each update keeps it under the cursor. When input ends, either
 * onConsumableUsed or onConsumableAborted fires, and the icon is then destroyed.
 */
using UnityEngine;

public class PlaceableConsumableInputHandler : PlaceableObjectInputHandler {

	private SpriteRenderer mRenderer;
	private Camera mUiCamera;

	public delegate void OnConsumableUsed();
	public delegate void OnConsumableAborted();

	public OnConsumableUsed onConsumableUsed;
	public OnConsumableUsed onConsumableAborted;

	public static PlaceableConsumableInputHandler CreateObject(ShopItem item, Vector3? screenPosition = null)
	{
		// Any non-consumable or null item yields null, so callers must check the result.
		if (item == null || item.itemType != ShopItem.ShopItemType.kTypeConsumableItem)
			return null;
        
		GameObject obj = new GameObject();
		//activate collider
		obj.layer = LayerMask.NameToLayer("UI");

		SpriteRenderer renderer = obj.AddComponent<SpriteRenderer>();
		renderer.sprite = item.icon;

		obj.AddComponent<BoxCollider>();

		PlaceableConsumableInputHandler inputHandler = obj.AddComponent<PlaceableConsumableInputHandler>();
		inputHandler.Init(item);
        
		if (screenPosition.HasValue)
		{
			obj.transform.position = inputHandler.GetTargetPosition(screenPosition.Value);
		}
        
		return inputHandler;
	}

	/// <summary>
	/// Init the gameobject to be controlable. 
	/// 
	/// </summary>
	/// <param name="item"></param>
	public override void Init(ShopItem item)
	{
		base.Init(item);
		mUiCamera = GlobalGameObjects.UICamera;
	}

	/// <summary>
	/// Play the set up animation to give the user some beauty, after that the user can actually control the object
	/// </summary>
	protected override void InputBegin()
	{
		mRenderer = GetComponentInChildren<SpriteRenderer>();
		mRenderer.gameObject.layer = LayerMask.NameToLayer("UI");

		transform.localScale = Vector3.one * 0.3f;

		// The position is turned into screen space with the main camera and back with the UI
		// camera, so the icon keeps its screen spot but sits 0.5 units in front of the UI camera.
		Vector3 final = Camera.main.WorldToScreenPoint(transform.position);
		final.z = 0.5f;

		transform.position = mUiCamera.ScreenToWorldPoint(final);
	}

	protected override void InputUpdate(Vector3 screenPosition, Vector3? movement = null)
	{	
		transform.position = GetTargetPosition(screenPosition);
	}

	protected override void InputEnd()
	{
		Vector3 position = mUiCamera.WorldToScreenPoint(transform.position);
		Ray ray = Camera.main.ScreenPointToRay(position);

		RaycastHit[] hit = Physics.RaycastAll(ray, 100, LayerMask.GetMask(new string[] { "CollideWithSheep", "Items"}));

		// Starting at 0 means a handler scoring 0 or less is never chosen. On equal scores, the
		// earlier hit in the returned array wins.
		float approximateBestValue = 0f;
		InputHandler bestHandler = null;

		foreach (RaycastHit h in hit)
		{
			InputHandler handler = h.collider.gameObject.GetComponent<InputHandler>();
			if (handler != null)
			{
				float value = handler.GetPrioritizedInputValue(position);
				if (value > approximateBestValue)
				{
					approximateBestValue = value;
					bestHandler = handler;
				}
			}
		}


		if (bestHandler != null) {
			mItem.ActivateItem(bestHandler, false);

			if (onConsumableUsed != null)
				onConsumableUsed();
		} else
		{
			if (onConsumableAborted != null)
				onConsumableAborted();
		}

		//destroy eg. throw away the consumable 
		Destroy(gameObject);
	}

	public override Vector3 GetTargetPosition(Vector3 screenPosition)
	{
		// The same 0.5 depth as InputBegin, so the icon does not jump in depth while dragged.
		screenPosition.z = 0.5f;

		return mUiCamera.ScreenToWorldPoint(screenPosition);
	}
	
}
