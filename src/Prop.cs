using galrerel;
using UnityEngine;

/// <summary>
/// Root component of a prop placed on the pasture (toys, deco objects, trees, ...). Its
/// poolType tells which prop it is; the interactive parts sit on its children
/// (InteractiveProp, BounceOnTap, RollTarget). A long press on the prop picks it up to be moved
/// again (TutorialMoveObjects); its dustbin button asks to remove it from the pasture.
/// </summary>
public class Prop : Item
{
	private void Start()
	{
		LongPressable longPress = GetComponent<LongPressable>();
		if (longPress != null)
		{
			longPress.callbackSuccess += OnLongPress;
		}
	}

	private void OnLongPress(Vector3 screenPosition)
	{
		// The press that picked it up goes on dragging it.
		ModularInputHandler handler = GetComponent<ModularInputHandler>();
		handler.GiveInputsToHandler(PlaceablePropInputHandler.CreateObject(gameObject, null, null, OnDustBin, null, true));
	}

	private void OnDustBin()
	{
		PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters
		{
			Title = Language.Get("T_REMOVE_OBJECT_FROM_PASTURE_QUESTION"),
			CallbackConfirm = () => ObjectPool.GetInstance().TryToPoolObject(gameObject),
			AddBackgroundPlane = true,
		});
	}
}
