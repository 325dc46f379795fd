/*
 * Shows a sprite for one gamepad button as a child of this object while controller 0's gamepad is
 * active, and enlarges it by a fifth while that button is held. Activation callbacks move a
 * counter of active pads. The sprite object is built on the first activation and is only shown or
 * hidden after that.
 */
using UnityEngine;

/**
 * Helper class to display a button sprite while a gamepad is active,
 * enlarged while the specified GamePadButton is pressed.
 */
public class GamePadButtonHint : MonoBehaviour
{
	public GamePadButton button;
	private Vector3 _scale = Vector3.one;
	private Vector3 _offset;
	private GameObject mSpriteCarrier;
	/// <summary>
	/// Activation adds one and deactivation subtracts one. The sprite is shown when the count rises
	/// from zero or below, and hidden once it falls back to zero or below.
	/// </summary>
	private int mActiveGamepadCount;

	public Vector3 spriteOffset
	{
		get 
        {
			return _offset;
		} set 
        {
			_offset = value;
			if (mSpriteCarrier != null) 
            {
				mSpriteCarrier.transform.localPosition = value;
			}
		}
	}

	public Vector3 scale
	{
		get 
        {
			return _scale;
		} set 
        {
			if (mSpriteCarrier != null) 
            {
				mSpriteCarrier.transform.localScale = value;
			}
            _scale = value;
		}
	}

	void Start()
    {
		for (int controllerID = 0; controllerID < 1; controllerID++) 
        {
			GamePad gamePad = GamePadController.GetGamePad(controllerID);
			gamePad.becomeActiveCallback += OnGamePadBecameActive;
			gamePad.becomeInactiveCallback += OnGamePadBecameInactive;

			// The callback only fires on later changes, so a pad that is already active at startup
			// is handled by calling the handler directly.
			if (gamePad.IsActive()) 
            {
				OnGamePadBecameActive();
			}
		}
	}

	void OnGamePadBecameActive() 
    {
		if (mActiveGamepadCount <= 0)
        {
			AddGamePadButton();
		}
		mActiveGamepadCount++;
	}

	void OnDestroy()
    {
		for (int controllerID = 0; controllerID < 1; controllerID++) 
        {
			GamePad gamePad = GamePadController.GetGamePad(controllerID);
			if (gamePad != null) 
            {
				// Unsubscribing keeps the pad from calling into this component after it has been
				// destroyed.
				gamePad.becomeActiveCallback -= OnGamePadBecameActive;
				gamePad.becomeInactiveCallback -= OnGamePadBecameInactive;
			}
		}
	}

	void OnGamePadBecameInactive()
    {
		mActiveGamepadCount--;
		if (mActiveGamepadCount <= 0) 
        {
			RemoveGamePadButton();
		}
	}

	void AddGamePadButton()
    {
		// Built once, with the current scale, offset and this object's layer. Later activations
		// only re-enable it.
		if (mSpriteCarrier == null) 
        {
			mSpriteCarrier = new GameObject("gamepad_button_hint_carrier");
			mSpriteCarrier.AddComponent<SpriteRenderer>().sprite = GlobalGameObjects.GamePadHints.GetSpriteForButton(button);
			mSpriteCarrier.transform.parent = this.gameObject.transform;
			mSpriteCarrier.transform.localScale = scale;
			mSpriteCarrier.transform.localPosition = spriteOffset;
			mSpriteCarrier.layer = this.gameObject.layer;
		} else
        {
			mSpriteCarrier.SetActive(true);
		}
	}

	void RemoveGamePadButton()
    {
		if (mSpriteCarrier != null) 
        {
			mSpriteCarrier.SetActive(false);
		}
	}

	void Update()
    {
		// The pressed buttons arrive as a bit mask, so any bit shared with the button value counts
		// as pressed. A scale of (1,1,1) becomes (1.2,1.2,1.2), then returns to scale on the first
		// frame after release.
		if ((GamePadController.GetPressedButtons() & (int)button) != 0) 
        {
			if (mSpriteCarrier != null) 
            {
				mSpriteCarrier.transform.localScale = scale * 1.2f;
			}
		} else
        {
			if (mSpriteCarrier != null) 
            {
				mSpriteCarrier.transform.localScale = scale;
			}
		}
	}
}
