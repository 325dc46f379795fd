using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/PlaceableObjectInputHandler")]
public abstract class PlaceableObjectInputHandler : InputHandler
{
    protected bool mCanBeUsed;
    protected ShopItem mItem;

    /// <summary>
    /// This commands the subclasss to react in the way input begin.
    /// </summary>
    protected abstract void InputBegin();
    /// <summary>
    /// This commands the subclass to react in the way input ended
    /// </summary>
    protected abstract void InputEnd();
    /// <summary>
    /// This commands the subclass how to react in the way the cursor moved in dependency of the possibility to use that subclass
    /// </summary>
    /// <param name="screenPosition"></param>
    /// <param name="movement"></param>
    protected abstract void InputUpdate(Vector3 screenPosition, Vector3? movement = null);

    /// <summary>
    /// Get the target position for that screen position
    /// </summary>
    /// <param name="screenPosition"></param>
    /// <returns></returns>
    public abstract Vector3 GetTargetPosition(Vector3 screenPosition);

    public override bool WantsToClaim()
    {
        // Refuses a second claim while any touch, mouse or controller input is held, so one drag
        // owns the object.
        if (mClaimedTouches.Count > 0 || mClaimedMouseInputs.Count > 0 || mClaimedControllerInput.Count > 0)
            return false;
		//Do not need me. Always living in the input world.
        return true;
    }
    //We always place objects. We're always allowed to do this
    protected override float GetInputValue(Vector3 screenPosition) { return 1; }

    protected override void MouseBegin(int button) { InputBegin(); }
    protected override void MouseEnded(int button) { InputEnd(); }
    /// <summary>
	/// Handles the mouse update for the placeable object. here only the default mouse update is used.
    /// </summary>
	protected override void MouseUpdate(int button, Vector3 delta)
	{
        InputUpdate(Input.mousePosition);
	}

    protected override void TouchBegin(int fingerId) { InputBegin(); }
    protected override void TouchEnded(int fingerId, Touch t) { InputEnd(); }
    protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        InputUpdate(new Vector3(touch.position.x, touch.position.y, 0));
    }

    protected override void GamePadBegin(int index) { InputBegin(); }
	protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        base.GamePadUpdate(gamePad, movement);
        // Gamepad has no cursor, so the object's current screen point plus the stick movement
        // becomes the new target; this assumes the main camera projects the object.
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);
        InputUpdate(screenPosition + movement, movement);
    }

    /// <summary>
    /// Set up basic variables, needed before the placeable object gets to the GamePadBegin- MouseBegin- or TouchBegin- function.
    /// </summary>
    /// <param name="item"></param>
    public virtual void Init(ShopItem item)
    {
        mItem = item;
    }

    public void PlaceAtPastureFront()
    {
        WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;

        // Projects a point 2 units inside the pasture's near edge (worldMin.y used as world z),
        // then centres it horizontally.
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(new Vector3(0, 0, worldConstraints.worldMin.y + 2.0f));
        screenPosition.x = (Screen.width * 0.5f);
		screenPosition.z = 0;

        InputUpdate(screenPosition);
    }

    public void PlaceInPastureCenter()
    {
        WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;

        // Midpoint between worldMin.y and worldMax.y on the world z axis, e.g. -10 and 10 give 0,
        // centred horizontally on screen.
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(new Vector3(0, 0, (worldConstraints.worldMin.y + worldConstraints.worldMax.y) * 0.5f));
        screenPosition.x = (Screen.width * 0.5f);
        screenPosition.z = 0;

        InputUpdate(screenPosition);
    }
}
