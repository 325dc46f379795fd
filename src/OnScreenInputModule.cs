/*
 * Routes gamepad 0 to the on-screen window manager while enabled. It takes the pad from whichever
 * handler holds it and records that handler per pad index. Left-stick pushes become one-step focus
 * moves, A, X and B become click, highlight and hide, and the right stick becomes continuous
 * window drags.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnScreenInputModule : GamepadUIBaseInputHandler {

	enum Direction : int { UP, DOWN, LEFT, RIGHT };
	/// <summary>
	/// Axis values within ±0.1 count as centred.
	/// </summary>
	const float DEADZONE = 0.1f;

	bool mStarted = false;

    protected void Awake() {
		mDirectionLocks = new Dictionary<Direction, bool>();
		mDirectionLocks.Add(Direction.UP, false);
		mDirectionLocks.Add(Direction.DOWN, false);
		mDirectionLocks.Add(Direction.LEFT, false);
		mDirectionLocks.Add(Direction.RIGHT, false);
	}
    protected override void Start() {
        base.Start();
		mStarted = true;
    }

    protected void OnEnable() {
		// Unity calls OnEnable before Start on first activation, so that first call returns early.
		// Input is only claimed on later re-enables.
		if(!mStarted) {
			return;
		}
        SetPriority(PRIORITY_PAUSE);

        GlobalGameObjects.InputMaster.ClaimInputHandler(this);

        // The loop bound of 1 covers only pad index 0.
        for (int index = 0; index < 1; index++) {
            GamePad gamePad = GamePadController.GetGamePad(index);
            gamePad.becomeActiveCallback += OnGamePadBecameActive;
        }
        // A pad already held by another handler has its holder recorded and is then asked to give
        // its inputs over; a free pad is claimed directly.
        foreach (GamePad gamePad in GamePadController.GetActiveGamePads()) {
            if (gamePad.IsClaimed()) {
                InputHandler claimee = gamePad.GetClaimee();
                // When another instance of this module already holds the pad, the claimee that
                // instance saved, if it saved one, is recorded instead, so releasing the inputs
                // returns them past the whole chain of modules.
                InputHandler initialClaimee;
                if (claimee != null && claimee is OnScreenInputModule && (claimee as OnScreenInputModule).mGamePadIndexToInitialClaimee.TryGetValue(gamePad.GetIndex(), out initialClaimee)) {
                    claimee = initialClaimee;
                }
                mGamePadIndexToInitialClaimee.Add(gamePad.GetIndex(), claimee);
                gamePad.GetClaimee().GiveInputsToHandler(this);
            }
            else {
                ClaimControllerInput(gamePad.GetIndex());
            }
        } 
    }

    protected void OnDisable() {
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);

        for (int index = 0; index < 1; index++) {
            GamePad gamePad = GamePadController.GetGamePad(index);
            gamePad.becomeActiveCallback -= OnGamePadBecameActive;
        }
        ReleaseInputs();
    }


	
    /// <summary>
    /// Movement is read straight from the axes in GamePadUpdate instead.
    /// </summary>
    protected override void OnDirectionalInput(float x, float y) {
    }

    protected override void GamePadBegin(int index) {
        base.GamePadBegin(index);
    }

    protected override void OnGamePadBecameActive() {
        // Pads that become active later go through the same hand-over.
        for(int index = 0; index < 1; index++) {
            GamePad gamePad = GamePadController.GetGamePad(index);
            if(gamePad.IsActive() && !gamePad.IsClaimedBy(this)) {
                if(gamePad.GetClaimee() != null) {
                    // Indexer assignment replaces an earlier record, whereas Dictionary.Add throws
                    // on a duplicate key.
                    if(mGamePadIndexToInitialClaimee.ContainsKey(index)) {
                        mGamePadIndexToInitialClaimee[index] = gamePad.GetClaimee();
                    }
                    else {
                        mGamePadIndexToInitialClaimee.Add(index, gamePad.GetClaimee());
                    }
                    gamePad.GetClaimee().GiveInputsToHandler(this);
                }
                else {
                    ClaimControllerInput(gamePad.GetIndex());
                }
            }
        }
    }
	
	/// <summary>
	/// One lock per direction makes a stick push fire a single step instead of one per frame.
	/// </summary>
	Dictionary<Direction, bool> mDirectionLocks;

    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement) {

		// Locks clear first, once the axis is back inside the deadzone on that side. For example,
		// X at 0.5 fires Right once and stays locked until X drops below 0.1.
		if(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) < DEADZONE) {
			mDirectionLocks[Direction.RIGHT] = false;
		}
		if(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) > -DEADZONE) {
			mDirectionLocks[Direction.LEFT] = false;
		}
		if(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) < DEADZONE) {
			mDirectionLocks[Direction.UP] = false;
		}
		if(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) > -DEADZONE) {
			mDirectionLocks[Direction.DOWN] = false;
		}
		

		if(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) > DEADZONE && !mDirectionLocks[Direction.RIGHT]) {
			OnScreenWindowManager.instance.GamepadInputRight();
			mDirectionLocks[Direction.RIGHT] = true;
		}
		if(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) < -DEADZONE && !mDirectionLocks[Direction.LEFT]) {
			OnScreenWindowManager.instance.GamepadInputLeft();
			mDirectionLocks[Direction.LEFT] = true;
		}
		if(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) > DEADZONE && !mDirectionLocks[Direction.UP]) {
			OnScreenWindowManager.instance.GamepadInputUp();
			mDirectionLocks[Direction.UP] = true;
		}
		if(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) < -DEADZONE && !mDirectionLocks[Direction.DOWN]) {
			OnScreenWindowManager.instance.GamepadInputDown();
			mDirectionLocks[Direction.DOWN] = true;
		}
		
		if(gamePad.GetButtonDown(GamePadButton.kButtonA)) {
			OnScreenWindowManager.instance.GamepadInputClick();
		}
		if(gamePad.GetButtonDown(GamePadButton.kButtonX)) {
			OnScreenWindowManager.instance.GamepadInputHighlightMainWindow();
		}
		if(gamePad.GetButtonDown(GamePadButton.kButtonB)) {
			OnScreenWindowManager.instance.GamepadInputHide();
		}
		
		// Drag has no lock, so it repeats every frame the right stick is pushed. Each axis is -1,
		// 0 or 1, so a diagonal gives, say, (1, -1).
		Vector2 dragVector = Vector2.zero;
		if(gamePad.GetAxis(GamePadAxis.kAxisRightAnalogX) > DEADZONE) {
			dragVector.x = 1f;
		}
		if(gamePad.GetAxis(GamePadAxis.kAxisRightAnalogX) < -DEADZONE) {
			dragVector.x = -1f;
		}
		// Y is inverted here: stick up yields -1, while left-stick up counts as Up above.
		if(gamePad.GetAxis(GamePadAxis.kAxisRightAnalogY) > DEADZONE) {
			dragVector.y = -1f;
		}
		if(gamePad.GetAxis(GamePadAxis.kAxisRightAnalogY) < -DEADZONE) {
			dragVector.y = 1f;
		}
		
		if(dragVector != Vector2.zero) {
			OnScreenWindowManager.instance.GamepadInputDrag(dragVector);
		}
    }
}
