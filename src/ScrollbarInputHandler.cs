/*
 * An input module that drives a Scrollbar on the same object as a ModularInputHandler. Touch maps
 * the finger's screen height across the collider's screen-space height onto the scrollbar value.
 * Mouse does the same but keeps the grab offset within the thumb and leaves out half a thumb at
 * each end. The gamepad scrolls at stick speed, and B hands inputs back to the handler that had
 * them. Its InputBegin, InputUpdate and InputEnd always return false, so the modular handler moves
 * on to the next module.
 */
using UnityEngine;

public class ScrollbarInputHandler : IInputModule 
{
	//===================================================================================
	//PRIVATE
	//===================================================================================
	private ModularInputHandler mInputHandler;
	private Scrollbar mScrollbar;
	private BoxCollider mCollider;

	/// <summary>
	/// The gamepad's previous claimee, recorded by HitControllerInput so that B can hand inputs
	/// back to it.
	/// </summary>
	private InputHandler mClaimee;

	private struct MoveDelta
	{
		public Vector3 vector;
		public float time;
	}

	public bool inputIsGamePad = false;
	private float mStartPosition = 0f;

	public float HEIGHT_CHANGE_MIN = 10f;
	public float DEPTH_CHANGE_MAX = 20f;
	public float minHeightOnDrag = 0.8f;
	public float fingerOffset = 1.5f;

	public Vector3 touchPosition = Vector3.zero;
	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected override void Start ()
	{
		base.Start ();
		mInputHandler = GetComponent<ModularInputHandler>();
		// Takes the owning handler's priority truncated to int, e.g. 12000.7 becomes 12000.
		priority = (int) mInputHandler.GetPriority();
		mScrollbar = GetComponent<Scrollbar>();
		mCollider= GetComponent<BoxCollider>();

		releaseGamepadOnAButtonRelease = false;
	}

	protected override void Init ()
	{
		base.Init ();
		priority = 300;
	}

	public override bool ContinueOnPause ()
	{
		return true;
	}
	
	public override float GetInputValue (Vector3 screenPosition)
	{
		return 1f;
	}

	public override bool TouchBegin (int fingerId)
	{
		Touch t;
		if (Helper.GetTouchByFingerId(fingerId, out t))
		{
			UnityEngine.Vector3 screenPos = new Vector3(t.position.x, t.position.y, 0f);
			
			// Normalises the finger height within the collider's screen span, e.g. min 100, max
			// 500 and finger 200 give 0.25. Positions outside the collider give values below 0 or
			// above 1 before SetValue.
			float tmp = (screenPos.y - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).y - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y);
			mScrollbar.SetValue(tmp, false);
			
			return InputBegin(screenPos);
		}
		return false;
	}

	public override bool TouchEnded (int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd (t.position, justCleanUp);
	}

	public override bool TouchUpdate (int fingerId, Vector3 movement, Touch touch)
	{
		// Same mapping as TouchBegin, applied on every move.
		float tmp = (touch.position.y - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).y - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y);
		mScrollbar.SetValue(tmp, false);
		return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0f), InputHandler.InputHeightMode.kModeDynamic);
	}

	public override bool MouseBegin(int buttonNumber)
	{
		// Records how far from the thumb centre the press landed, so that dragging keeps that
		// offset instead of snapping the thumb centre to the pointer.
		mStartPosition = ThumbHit();
		return InputBegin(Input.mousePosition);
	}
	
	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return InputEnd(Input.mousePosition, justCleanUp);
	}
	
	public override bool MouseUpdate(int mouseBtn, Vector3 movement)
	{
		// Half the thumb's height in screen pixels, found by projecting its extents and the origin
		// and subtracting.
		float offsetSize = GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().extents).y - GlobalGameObjects.UICamera.WorldToScreenPoint(UnityEngine.Vector3.zero).y;

		// The usable span excludes half a thumb at each end, e.g. min 100, max 500, offset 20,
		// start 0: mouse 120 gives 0 and mouse 480 gives 360 / 360 = 1.
		float tmp = (Input.mousePosition.y - (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y + offsetSize + mStartPosition)) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).y - offsetSize - (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).y + offsetSize));
		mScrollbar.SetValue(tmp, false);

		return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
	}

	private float ThumbHit()
	{
		float offsetSize = GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().extents).y - GlobalGameObjects.UICamera.WorldToScreenPoint(UnityEngine.Vector3.zero).y;
		
		// A hit is a press within half a thumb height of the thumb centre; it returns the signed
		// distance from that centre, otherwise 0.
		if (Input.mousePosition.y < GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().center).y + offsetSize && Input.mousePosition.y > GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().center).y - offsetSize)
		{
			return Input.mousePosition.y - GlobalGameObjects.UICamera.WorldToScreenPoint(mScrollbar.GetThumbColliderBounds().center).y;
		}
		
		return 0f;
	}

	public override void HitControllerInput (int number)
	{
		base.HitControllerInput (number);
		
		// The claimee is read before the inputs are handed to this module's handler, so it still
		// names the previous owner.
		mClaimee = GamePadController.GetGamePad(number).GetClaimee();
		GamePadController.GetGamePad(number).GetClaimee().GiveInputsToHandler(mInputHandler);
	}
	
	//===================================================================================
	//HIGHLIGHTING
	//===================================================================================
	public override System.Func<Vector3> GetHighlightPositionMethodPointer()
	{
		// A highlight is offered only while the owning handler holds some gamepad, mouse or touch
		// input; otherwise null lets another module or the base supply one.
		if (mInputHandler.GetClaimedGamepadIndex() < 0 && mInputHandler.GetClaimedMouseIndex() < 0 && mInputHandler.GetClaimedTouchIndex() < 0)
			return null;
		else
			return GetHighlightPosition;
	}
	
	public override System.Func<Vector3> GetHighlightSizeMethodPointer()
	{
		if (mInputHandler.GetClaimedGamepadIndex() < 0 && mInputHandler.GetClaimedMouseIndex() < 0 && mInputHandler.GetClaimedTouchIndex() < 0)
			return null;
		else
			return GetHighlightSize;
	}
	
	private Vector3 GetHighlightPosition()
	{	
		return mScrollbar.GetThumbColliderBounds().center;
	}
	
	private Vector3 GetHighlightSize()
	{
		return mScrollbar.GetThumbColliderBounds().size;
	}

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		float vertical = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadY) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY), -1, 1);

		float SCROLL_SPEED = 2f;
		
		// Any nonzero stick value scrolls, scaled by thumb size and real frame time, e.g. full
		// stick, thumb 0.25 and 0.02 s add 0.01.
		mScrollbar.SetValue(mScrollbar.GetValue() + vertical * mScrollbar.GetThumbSize() * SCROLL_SPEED * RealTimesystem.RealDeltaTime, false);		
		
		if(gamePad.GetButtonUp(GamePadButton.kButtonB))
		{
			// Releasing B returns the inputs to the handler recorded in HitControllerInput.
			mInputHandler.GiveInputsToHandler(mClaimee);
		}

		return UpdateRegularGamepadInput(gamePad, movement);
	}

	public override bool  GamePadBegin(int number)
	{
		inputIsGamePad = true;
		return InputBegin(Camera.main.WorldToScreenPoint(this.transform.position));
	}

	public override bool  GamePadEnd(int number, bool justCleanUp)
	{
		inputIsGamePad = false;
		return InputEnd(Camera.main.WorldToScreenPoint(this.transform.position), justCleanUp);
	}

	//===================================================================================
	//PRIVATE
	//===================================================================================
	private bool UpdateRegularGamepadInput(GamePad gamePad, Vector3 movement)
	{
		// Holding the right shoulder button, or pushing its axis past Config.AxisPressedRatio,
		// selects kModeFixZ instead of kModeFixY.
		if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) ||(Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio))
		{
			return InputUpdate(movement, Camera.main.WorldToScreenPoint(gameObject.transform.position) + movement, InputHandler.InputHeightMode.kModeFixZ);
		}
		else
		{
			return InputUpdate(movement, Camera.main.WorldToScreenPoint(gameObject.transform.position) + movement, InputHandler.InputHeightMode.kModeFixY);
		}
	}
	
	public bool InputBegin(Vector3 screenPos, object touchOffset = null)
	{
		return false;
	}
	
	private bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
	{
		return false;
	}

	private bool InputEnd(Vector3 screenPos, bool justCleanUp)
	{
		return false;
	}

	public override bool AllowResourceShopToBeOpened ()
	{	
		return false;
	}
	
	public override bool WantsToClaim ()
	{
		return true;
	}
}
