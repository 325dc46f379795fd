/*
 * Handles gamepad input for a popup: it activates itself on Start and adds the handlers found by
 * its PopupGamePadModule to its own set. Each gamepad update goes first to the base navigation and
 * then to that module. The resource shop may open only when the popup can process inputs and
 * CanOpenResourceShop(true) has been called, and inputs are released on destroy unless the
 * application has quit or a scene is loading.
 */
using UnityEngine;

public class PopupInputhandler : GamepadUIBaseInputHandler{
	//===================================================================================
	//GENERAL
	//===================================================================================
	/*********************************************************
	 * Reference to the current popup
	 * *******************************************************/
	public Popup popup;

	public PopupGamePadModule module;

	private bool mAllowResourceShopToBeOpened = false;

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected override void Start(){
		base.Start();
		Activate();
	}

	protected override void OnDestroy()
	{
		if (!Config.applicationHasQuit && !SceneManager.isLoadingScene)
			ReleaseInputs();
	}

	public override void FindInputHandlers()
	{
		base.FindInputHandlers();
		
		// Passed by ref, so the module can replace the array rather than only fill it.
		module.FindInputHandler(ref mInputHandlers);
	}
	
	protected override void GamePadUpdate (GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);
		module.GamePadUpdate(gamePad, movement);
	}
	
	public void CanOpenResourceShop(bool canOpenResourceShop)
	{
		mAllowResourceShopToBeOpened = canOpenResourceShop;
	}
	
	protected override bool AllowResourceShopToBeOpened ()
	{
		return popup.CanProcessInputs() && mAllowResourceShopToBeOpened;
	}
}
