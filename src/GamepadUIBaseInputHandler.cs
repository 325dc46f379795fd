/*
 * A base input handler for gamepad-driven UI. When activated, it takes each active gamepad from
 * whichever handler held it, remembers that holder and the pad's cursor position, and moves a
 * four-corner highlight frame between child input handlers in response to d-pad or left-stick
 * input. Activate has to run first: it claims input, builds the frame, subscribes to pad activity
 * callbacks and highlights the default handler. GamePadUpdate throttles directional moves and
 * forwards the A button to the highlighted handler, while a coroutine re-places the frame every
 * frame. ReleaseInputs undoes Activate, handing pads back and restoring cursor positions; mouse or
 * touch input drops the gamepad claim and rebuilds the frame.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GamepadUIBaseInputHandler : InputHandler {
	protected InputHandler[] mInputHandlers;
	protected InputHandler mHighlightedInputHandler;
	/// <summary>
	/// Set after a directional move so that holding a direction does not jump every frame;
	/// GamePadUpdate clears it when input returns to zero or after 0.3 seconds.
	/// </summary>
	protected bool mAlreadyMoved = false;
	protected float mTimeSinceLastMove = 0f;
	/// <summary>
	/// Recorded once in Activate (only while null), restored to the pads in ReleaseInputs, and
	/// copied into a shop handler's stored positions when inputs are given to one.
	/// </summary>
	public Dictionary<int, Vector2> cursorScreenPositions;

	private SpriteRenderer[] mHighlightCursorParts;
	protected GameObject mHighLightCursorCarrier;
	public InputHandler defaultInputHandler;
	private Coroutine mCursorWobbleCoroutine;
	/// <summary>
	/// Makes the first GamePadUpdate after a pad wakes swallow its input, so the input that woke
	/// the pad does not also move the highlight.
	/// </summary>
	private bool mBecameActiveRecently;

	protected Dictionary<int, InputHandler> mGamePadIndexToInitialClaimee = new Dictionary<int, InputHandler>(); //Contains the defaul claimee of a gamepad.  The key is the gamepad number, the value is the claimee before this InputHandler claimed the inputs.


	protected enum Direction {
		left,
		right,
		up,
		down
	}

	protected override void Start() {
		base.Start();
		gameObject.layer = LayerMask.NameToLayer("UI");
	}


	public void Activate() {
		GlobalGameObjects.InputMaster.ClaimInputHandler(this);

		//Setup indicator for the currently highlighted inputhandler
		SetupHighlighting();

		// Positions are captured only on the first activation, so a re-activation keeps the
		// positions from before the first claim.
		if (cursorScreenPositions == null) {
			cursorScreenPositions = new Dictionary<int, Vector2>();
			// The loop visits gamepad index 0 only.
			for (int i = 0; i < 1; i++) {
				GamePad gamePad = GamePadController.GetGamePad(i);
				InputHandler gamePadClaimee = gamePad.GetClaimee();
				//Just a workaround to display the proper gamepad pointer in the shop popup
				if (gamePadClaimee != null && gamePadClaimee is ShopGamePadInputHandler) {
					cursorScreenPositions.Add(gamePad.GetIndex(), GlobalGameObjects.ShopHud.cursorScreenPositionBeforeOpeningShop[gamePad.GetIndex()]);  
					continue;
				}
				cursorScreenPositions.Add(gamePad.GetIndex(), gamePad.GetCursorScreenPosition(true)); //The key is the gamepad number, the value is the cursor screen position before this InputHandler claimed the inputs.
			}
		}
		
		for (int i = 0; i < 1; i++) {
			GamePad gamePad = GamePadController.GetGamePad(i);
			gamePad.becomeActiveCallback += new GamePad.BecomeActiveCallback(OnGamePadBecameActive);
			gamePad.becomeInactiveCallback += new GamePad.BecomeInactiveCallback(OnGamePadBecameInactive);
		}

		// A pad held by another handler is taken through that holder's GiveInputsToHandler, and
		// the holder is remembered for ReleaseInputs; a free pad is claimed directly.
		foreach (GamePad gamePad in GamePadController.GetActiveGamePads()) {
			if (gamePad.IsClaimed()) {
				InputHandler gamePadClaimee = gamePad.GetClaimee();
				// When a pad is already held by another gamepad UI, store that UI's own initial
				// claimee if it recorded one, so closing nested popups hands the pad back past all
				// of them rather than to the inner popup.
				if (gamePadClaimee != null && gamePadClaimee is GamepadUIBaseInputHandler) {
					InputHandler outerInitialClaimee;
					if ((gamePad.GetClaimee() as GamepadUIBaseInputHandler).mGamePadIndexToInitialClaimee.TryGetValue(gamePad.GetIndex(), out outerInitialClaimee))
						gamePadClaimee = outerInitialClaimee;
				}
				mGamePadIndexToInitialClaimee.Add(gamePad.GetIndex(), gamePadClaimee);
				gamePad.GetClaimee().GiveInputsToHandler(this);
			}
			else
				ClaimControllerInput(gamePad.GetIndex());
		}

		// Without a claimed pad there is nothing to highlight yet; OnGamePadBecameActive finds the
		// handlers later.
		if (mClaimedControllerInput.Count > 0) {
			FindInputHandlers();
			if (defaultInputHandler == null && mInputHandlers.Length > 0)
			defaultInputHandler = mInputHandlers[0];

			HighlightInputHandler(defaultInputHandler);
		}
	}

	public virtual void FindInputHandlers() {
		// The search includes inactive children, then keeps only those that are active and enabled
		// and carry a UIInputModule; the reverse loop lets RemoveAt run without skipping entries.
		List<ModularInputHandler> gamepadUIInputHandlers = new List<ModularInputHandler>(GetComponentsInChildren<ModularInputHandler>(true));
		for (int i = gamepadUIInputHandlers.Count - 1; i >= 0; i--) {
			if (!gamepadUIInputHandlers[i].isActiveAndEnabled || gamepadUIInputHandlers[i].GetComponent<UIInputModule>() == null)
				gamepadUIInputHandlers.RemoveAt(i);
		}
		mInputHandlers = gamepadUIInputHandlers.ToArray();
	}
	
	protected override void MouseBegin(int mouseBtn) {
		base.MouseBegin(mouseBtn);
		
		// Mouse input drops the gamepad claim. The frame is then destroyed and rebuilt, so the
		// wobble restarts cleanly once a pad is claimed again.
		int claimedGamepadIndex = GetClaimedGamepadIndex();
		if (claimedGamepadIndex >= 0) {
			ReleaseControllerInput(claimedGamepadIndex);
		}

		if (mCursorWobbleCoroutine != null)
			StopCoroutine(mCursorWobbleCoroutine);

		Destroy(mHighLightCursorCarrier);
		SetupHighlighting();
	}

	protected override void TouchBegin(int fingerId) {
		base.TouchBegin(fingerId);
		
		int claimedGamepadIndex = GetClaimedGamepadIndex();
		if (claimedGamepadIndex >= 0) {
			ReleaseControllerInput(claimedGamepadIndex);
		}

		if (mCursorWobbleCoroutine != null)
			StopCoroutine(mCursorWobbleCoroutine);

		Destroy(mHighLightCursorCarrier);
		SetupHighlighting();
	}

	public override void ClaimControllerInput(int number){
		base.ClaimControllerInput (number);

		HighlightInputHandler (defaultInputHandler);
	}

	/// <summary>
	/// For pad 0, any current holder other than this handler is recorded, overwriting an older
	/// record, before its inputs are taken. Handlers are looked up lazily, and the popup's own
	/// default is preferred over the first handler found.
	/// </summary>
	protected virtual void OnGamePadBecameActive() {
		for (int i = 0; i < 1; i++) {
			GamePad gamePad = GamePadController.GetGamePad(i);
			if (gamePad.IsActive() && !gamePad.IsClaimedBy(this)) {
				if (gamePad.GetClaimee() != null) {
					if (mGamePadIndexToInitialClaimee.ContainsKey(i))
						mGamePadIndexToInitialClaimee[i] = gamePad.GetClaimee();
					else
						mGamePadIndexToInitialClaimee.Add(i, gamePad.GetClaimee());
					gamePad.GetClaimee().GiveInputsToHandler(this);
				}
				else
					ClaimControllerInput(gamePad.GetIndex());
			}
		}

		if (mInputHandlers == null) {
			FindInputHandlers();
			Popup popup = GetComponent<Popup>();
			if (popup != null) {
				defaultInputHandler = popup.GetDefaultInputHandler();
			}
			if (defaultInputHandler == null && mInputHandlers.Length > 0)
				defaultInputHandler = mInputHandlers[0];
		}
		
		HighlightInputHandler(defaultInputHandler);

		// Read and cleared by the next GamePadUpdate.
		mBecameActiveRecently = true;
	}
	
	protected virtual void OnGamePadBecameInactive() {
		HighlightInputHandler(null);
	}
	
	/// <summary>
	/// Skipped while the application quits or a scene loads, since input release would touch global
	/// objects being torn down.
	/// </summary>
	protected override void OnDestroy() {
		if (!Config.applicationHasQuit && !SceneManager.isLoadingScene)
			ReleaseInputs();
	}
	
	/// <summary>
	/// Order matters: coroutines stop and the frame is destroyed first. Pads go back to their
	/// remembered holders before ReleaseAllInputs and before the map is cleared, and callbacks are
	/// unsubscribed before cursor positions are restored.
	/// </summary>
	public void ReleaseInputs() {
		StopAllCoroutines();
		
		DestroyImmediate(mHighLightCursorCarrier);
		mCursorWobbleCoroutine = null;

		foreach (GamePad gamePad in GamePadController.GetActiveGamePads()) {
			// Goes through this class's GiveInputsToHandler, so a shop holder also gets its cursor
			// positions back.
			if (mGamePadIndexToInitialClaimee.Keys.Contains(gamePad.GetIndex()))
				if (gamePad.GetCursorInputHandler() != null)
					GiveInputsToHandler(mGamePadIndexToInitialClaimee[gamePad.GetIndex()]);
		}

		ReleaseAllInputs(false);
		mGamePadIndexToInitialClaimee.Clear();
		
		if (GlobalGameObjects.InputMaster != null)
			GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);

		for (int i = 0; i < 1; i++) {
			GamePad gamePad = GamePadController.GetGamePad(i);
			if (gamePad != null) {
				gamePad.becomeActiveCallback -= new GamePad.BecomeActiveCallback(OnGamePadBecameActive);
				gamePad.becomeInactiveCallback -= new GamePad.BecomeInactiveCallback(OnGamePadBecameInactive);

				// We need that check as ReleaseInputs might get called, after the mouse and touch positions were not already created by UpdateInputFromKeyboardOrTouch.  Happened in latest ios crashes.
				// Scenario: First touch with game start without clicking anywhere.  Touch on play screen leads to starting the game
				if (cursorScreenPositions == null)
					continue;
				if (cursorScreenPositions.Keys.Contains(gamePad.GetIndex()))
					gamePad.SetCursorScreenPosition(cursorScreenPositions[gamePad.GetIndex()], true);
				else
					gamePad.SetCursorScreenPosition(new Vector2(Screen.width/2, Screen.height/2), true);
			}
		}
	}
	
	public override void GiveInputsToHandler(InputHandler handler) {
		base.GiveInputsToHandler(handler);
		
		ShopGamePadInputHandler shopInputHandler = handler as ShopGamePadInputHandler;
		// Hand the stored cursor positions back to the shop so its cursors continue where they were before
		if (shopInputHandler != null) {
			foreach (int id in cursorScreenPositions.Keys) {
				shopInputHandler.GetShopHud().cursorScreenPositionBeforeOpeningShop[id] = cursorScreenPositions[id];
			}
		}
	}

	/// <summary>
	/// Builds a carrier under the UI camera holding four corner sprites, each under its own
	/// arrowCarrier. The placeholder local position of 100 is replaced by
	/// AdjustHighlightingForSize. The update coroutine starts before the parts are filled; this
	/// works because the coroutine first waits for the end of the frame.
	/// </summary>
	protected void SetupHighlighting() {
		mHighLightCursorCarrier = new GameObject ("cursorCarrier");
		mHighLightCursorCarrier.transform.parent = GlobalGameObjects.UICamera.transform;
		mHighLightCursorCarrier.layer = LayerMask.NameToLayer("UI");
		mHighLightCursorCarrier.transform.localPosition = Vector3.zero;
		mHighLightCursorCarrier.transform.localScale = Vector3.one;
		
		mHighlightCursorParts = new SpriteRenderer[4];
		StartCoroutine(UpdateCursorHighlight());
		
		for (int i = 0; i < 4; i++) {
			GameObject arrowCarrier = new GameObject("arrowCarrier");
			mHighlightCursorParts[i] = new GameObject(""+i).AddComponent<SpriteRenderer>();
			mHighlightCursorParts[i].sprite = PopupConfiguration.HighlightFrames()[i];
			mHighlightCursorParts[i].gameObject.layer = LayerMask.NameToLayer("UI");
			mHighlightCursorParts[i].gameObject.transform.parent = arrowCarrier.transform;
			mHighlightCursorParts[i].transform.localScale = Vector3.one * 0.2f;
			mHighlightCursorParts[i].transform.localPosition = Vector3.one * 100;
			arrowCarrier.transform.parent = mHighLightCursorCarrier.transform;
			arrowCarrier.transform.localPosition = Vector3.zero;
		}
	} 
	
	/// <summary>
	/// Parts 0 to 3 are top-left, top-right, bottom-left and bottom-right. For example, size (2,1)
	/// gives corners (-1,0.5), (1,0.5), (-1,-0.5) and (1,-0.5), all at z -0.1.
	/// </summary>
	protected void AdjustHighlightingForSize(Vector2 size) {
		//Use a minimum size to deal with negative sized objects that exist currently.
		float minSize = .1f;
		size.x = Mathf.Max (size.x, minSize);
		size.y = Mathf.Max (size.y, minSize);
		mHighlightCursorParts[0].transform.localPosition = new Vector3(-size.x/2.0f, size.y/2.0f, -.1f);
		mHighlightCursorParts[1].transform.localPosition = new Vector3(size.x/2.0f, size.y/2.0f, -.1f);
		mHighlightCursorParts[2].transform.localPosition = new Vector3(-size.x/2.0f, -size.y/2.0f, -.1f);
		mHighlightCursorParts[3].transform.localPosition = new Vector3(size.x/2.0f, -size.y/2.0f, -.1f);
	}
	
	protected virtual void OnDirectionalInput(float x, float y) {
		if ((x == 0 && y == 0) || mAlreadyMoved || (mInputHandlers.Length == 0)) {
			return;
		}
		
		InputHandler highlightedInputHandler = GetInputHandlerWithGamepadInput(x, y);

		if (highlightedInputHandler != null) {
			HighlightInputHandler(highlightedInputHandler);
			mAlreadyMoved = true;
		}
	}
	
	/// <summary>
	/// Scores each usable candidate by the squared cosine between the input and its direction from
	/// the highlighted centre, divided by the distance. For input (1,0), a candidate at (2,0)
	/// scores 1/2 = 0.5 and one at (1,1) scores 0.5/1.414 ≈ 0.35, so the first wins. One at (0,1)
	/// has cosine 0, at or below 0.1, and is skipped.
	/// </summary>
	protected InputHandler GetInputHandlerWithGamepadInput(float x, float y) {
		float smallestAngle = 0; //Best score between gamepad input and direction to a candidate
		InputHandler bestMatch = null;
		
		Vector3 highlightedCenter = (mHighlightedInputHandler != null) ? mHighlightedInputHandler.GetComponent<Collider>().bounds.center : Vector3.zero; //For cursor controlled elements we take the mouse position as center of our search
		foreach (InputHandler inputHandler in mInputHandlers) {
			Collider collider = inputHandler != null ? inputHandler.GetComponent<Collider>() : null;
			if (inputHandler == null || 
			    !inputHandler.isActiveAndEnabled || 
			    !inputHandler.offerToGamepad || 
			    !collider.enabled)
			{
				continue;
			}
			
			Vector2 direction = collider.bounds.center - highlightedCenter;
			
			float value = Vector2.Dot(new Vector2(x, y).normalized, direction.normalized);
			// A zero-length direction is the highlighted element itself or one sharing its centre.
			if (value <= 0.1f || direction.sqrMagnitude == 0)
				continue;
			
			value = value*value;
			value /= direction.magnitude;
			if (value > smallestAngle) {
				smallestAngle = value;
				bestMatch = inputHandler;
			}
		}
		return bestMatch;
	}
	
	/// <summary>
	/// Moves the frame only for an active handler while at least one pad is active. Null hides the
	/// frame, and an inactive non-null handler leaves the frame unchanged.
	/// </summary>
	public virtual void HighlightInputHandler(InputHandler ih) {
		if (mHighLightCursorCarrier == null) //This should no longer happen
			SetupHighlighting();
		
		if (ih != null && ih.isActiveAndEnabled && GamePadController.GetActiveGamePads().Count > 0) {
			Vector3 size = ih.GetHighlightedSize();
			Vector3 position = ih.GetHighlightedPosition();

			AdjustHighlightingForSize(size);
			mHighLightCursorCarrier.SetActive(true);
			mHighLightCursorCarrier.transform.position = position;
			mHighLightCursorCarrier.transform.localScale = Vector3.one;
			mHighLightCursorCarrier.transform.rotation = ih.transform.rotation;
			mHighlightedInputHandler = ih;
		}
		else if (ih == null)
			mHighLightCursorCarrier.SetActive(false);
	}
	
	/// <summary>
	/// Runs while the frame exists. It re-places the frame at the end of each frame so it follows
	/// elements that move or resize, and starts the wobble once a gamepad is claimed, passing the
	/// corners in the order 1, 2, 3, 0.
	/// </summary>
	public IEnumerator UpdateCursorHighlight() {
		while (mHighLightCursorCarrier != null) {
			yield return new WaitForEndOfFrame();
			
			if (mHighlightedInputHandler != null)
				HighlightInputHandler(mHighlightedInputHandler);
			
			if (mCursorWobbleCoroutine == null && GetClaimedGamepadIndex() >= 0) {
				SpriteRenderer[] arrows = new SpriteRenderer[] { mHighlightCursorParts[1], 
																 mHighlightCursorParts[2],
																 mHighlightCursorParts[3],
																 mHighlightCursorParts[0] };
           			
				mCursorWobbleCoroutine = StartCoroutine(CursorInputHandler.Wobble(arrows, true));
			}
		}
	}
	
	public InputHandler GetHighlightedInputHandler() {
		return mHighlightedInputHandler;
	}

	protected override void GamePadUpdate(GamePad gamePad, Vector3 movement) {
		base.GamePadUpdate(gamePad, movement);
		if (mBecameActiveRecently) {
			mBecameActiveRecently = false;
			mTimeSinceLastMove = 0.0f;
			mAlreadyMoved = true;
		}
		else {
			mTimeSinceLastMove += RealTimesystem.RealDeltaTime;
			
			
			float dPadXAmount = gamePad.GetAxis(GamePadAxis.kAxisDPadX);
			float dPadYAmount = gamePad.GetAxis(GamePadAxis.kAxisDPadY);
			float leftAnalogXAmount = gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX);
			float leftAnalogYAmount = gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY);
			
			// The larger magnitude of d-pad and stick wins per axis, and its signed value is
			// passed on. For example, with d-pad X -1 and stick X 0.4, x is 1, which matches the
			// d-pad, so -1 is used.
			float x = Mathf.Max(Mathf.Abs(dPadXAmount), Mathf.Abs(leftAnalogXAmount));
			float y = Mathf.Max(Mathf.Abs(dPadYAmount), Mathf.Abs(leftAnalogYAmount));
			
			// Releasing the direction allows the next move at once, while holding it repeats a
			// move about every 0.3 seconds.
			if ((x == 0 && y == 0) || (mTimeSinceLastMove > 0.3f)) {
				mAlreadyMoved = false;
				mTimeSinceLastMove = 0.0f;
			}
			
			if (!mAlreadyMoved) {
				OnDirectionalInput(x == Mathf.Abs(dPadXAmount) ? dPadXAmount : leftAnalogXAmount, y == Mathf.Abs(dPadYAmount) ? dPadYAmount : leftAnalogYAmount);
			}
			
			
			if (gamePad.GetButtonDown(GamePadButton.kButtonA) && mHighlightedInputHandler != null) {
				mHighlightedInputHandler.HitControllerInput(gamePad.GetIndex());
			}
		}
	}
	
	protected override bool AllowScreenshot() {
		return false;
	}

	public override bool WantsToClaim ()
	{
		return true;
	}
}
