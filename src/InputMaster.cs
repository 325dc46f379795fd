/*
 * Routes touch, mouse and gamepad presses to InputHandler objects each frame. A press starts in
 * TouchUpdate, MouseUpdate or GamePadUpdate, which raycast through HitTargets and FindTargets to
 * pick either a handler that claims the input or one that is only told of a hit. Claiming handlers
 * join mClaimedHandler and get UpdateInputs every frame until ReleaseClaimedInput queues them for
 * removal at the end of Update. BlockAllInputs keeps a nesting counter that stops all of this
 * while above zero. After the input pass, the back key goes to the highest-priority back-button
 * receiver or to a fallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("CloudsAndSheep/Interact/InputMaster")]
public class InputMaster : MonoBehaviour {
    public const float VALUE_NOT_INTERESTED = 10000000.0f;
    /// <summary>
    /// Cached in Start and used by FindUiTarget, while HitTargets reads GlobalGameObjects.UICamera
    /// directly.
    /// </summary>
    private Camera mUiCamera;
    /// <summary>
    /// Handler on defaultGameObject that claims a touch or mouse press when no raycast target is
    /// found; fetched again lazily while still null.
    /// </summary>
    private ModularInputHandler mFallbackInputHandler;
    /// <summary>
    /// Set when a touch began in the current frame so MouseUpdate skips mouse buttons; reset at the
    /// top of each unblocked Update.
    /// </summary>
    private bool mTouchDownThisTick;
    public GameObject defaultGameObject;
    private List<InputHandler> _currentlyActiveInputHandlers;
    /// <summary>
    /// Handlers currently owning an input; each gets UpdateInputs every frame. Removal goes through
    /// mRemoveClaimedHandler so this list is changed only at the end of Update.
    /// </summary>
    private List<InputHandler> mClaimedHandler;
    private List<InputHandler> mRemoveClaimedHandler;
    /// <summary>
    /// When set, the main-camera pass of HitTargets returns only this handler or nothing.
    /// </summary>
    private InputHandler mExclusiveHandler;
    /// <summary>
    /// Kept sorted by descending back-button priority, so index 0 receives the back press.
    /// </summary>
    private List<IBackButtonReceiver> mBackButtonReceiver = new List<IBackButtonReceiver>();
    /// <summary>
    /// Number of BlockAllInputs(true) calls not yet matched by BlockAllInputs(false); input
    /// processing runs only at zero.
    /// </summary>
    private int mBlockInputsCounter = 0;

    public List<InputHandler> CurrentlyActiveInputHandlers {
        get {
            // Created lazily so handlers can register before Start runs.
            if (_currentlyActiveInputHandlers == null) {
                _currentlyActiveInputHandlers = new List<InputHandler>();
            }
            return _currentlyActiveInputHandlers;
        }
    }

    // Use this for initialization
    void Start() {
        mUiCamera = GlobalGameObjects.UICamera;
        mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
        mClaimedHandler = new List<InputHandler>();
        mRemoveClaimedHandler = new List<InputHandler>();

        GamePadController.Init();
    }

    public void RegisterInputHandler(InputHandler that) {
        // Duplicates are ignored, so a handler appears at most once.
        if (!CurrentlyActiveInputHandlers.Contains(that)) {
            CurrentlyActiveInputHandlers.Add(that);
        }
    }

    public void RemoveInputHandler(InputHandler that) {
        CurrentlyActiveInputHandlers.Remove(that);
    }

    public void BlockAllInputs(bool blockInputs) {
        if (blockInputs) {
            // Each block call adds one level; e.g. two blocks then two unblocks restore input only
            // on the second unblock, when the count goes from 1 to 0.
            mBlockInputsCounter++;

            if (mBlockInputsCounter > 0) {
                for (int i = mClaimedHandler.Count - 1; i >= 0; --i) {
                    // Only handlers not tied to a gamepad are released; gamepad-claimed handlers
                    // keep their claim through the block.
                    if (mClaimedHandler[i].GetClaimedGamepadIndex() < 0) {
                        // Release all input from the handler
                        mClaimedHandler[i].ReleaseAllInputs(false);
                        // Only queues the removal, so mClaimedHandler is not modified while this
                        // loop walks it.
                        ReleaseClaimedInput(mClaimedHandler[i]);
                    }
                }
            }
            List<GamePad> gamePads = GamePadController.GetActiveGamePads();
            for (int i = 0; i < gamePads.Count; ++i) {
                // Every active gamepad cursor is blocked on each block call, nested ones included.
                gamePads[i].SetCursorBlocked(true);
            }
        } else {
            int prevBlockCountVal = mBlockInputsCounter;
            // Clamped at zero, so an extra unblock leaves the count at zero and, with
            // prevBlockCountVal also zero, changes nothing.
            mBlockInputsCounter = Mathf.Max(mBlockInputsCounter - 1, 0);

            // Cursors are restored only on the transition from blocked to unblocked.
            if (mBlockInputsCounter == 0 && prevBlockCountVal > 0) {
                List<GamePad> gamePads = GamePadController.GetActiveGamePads();
                for (int i = 0; i < gamePads.Count; ++i) {
                    gamePads[i].SetCursorBlocked(false);
                    // Each cursor hands its inputs to the shop's gamepad handler when the shop is
                    // showing, otherwise to the main menu default handler if that is enabled; if
                    // neither holds, no handover is made.
                    if (GlobalGameObjects.ShopHud.IsShopOnScreen()) {
                        gamePads[i].GetCursorInputHandler().GiveInputsToHandler(GlobalGameObjects.ShopHud.GetGamePadInputHandler());
                    } else if (GlobalGameObjects.MainMenuController.GetDefaultHandler().enabled) {
                        gamePads[i].GetCursorInputHandler().GiveInputsToHandler(GlobalGameObjects.MainMenuController.GetDefaultHandler());
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update() {
        // While blocked nothing runs, the removal pass included, so releases queued before or
        // during the block take effect once input resumes.
        if (mBlockInputsCounter > 0) {
            return;
        }
        mTouchDownThisTick = false;

        if (mFallbackInputHandler == null) {
            mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
        }

        // Touch runs before the mouse so mTouchDownThisTick is already set when MouseUpdate checks
        // it.
        if (Input.touchCount > 0) {
            TouchUpdate();
        }

        if (Input.mousePresent) {
            MouseUpdate();
        }

        // Gamepads are polled every frame, but presses are read only when InControl reports at
        // least one device.
        GamePadController.UpdateGamePads();
        if (InControl.InputManager.Devices.Count > 0) {
            GamePadUpdate();
        }

        // Drops registered entries that compare equal to null, such as destroyed Unity objects.
        for (int order = 0; order < CurrentlyActiveInputHandlers.Count; order++) {
            InputHandler handler = CurrentlyActiveInputHandlers[order];
            if (handler == null) {
                CurrentlyActiveInputHandlers.Remove(handler);
            }
        }

        if (mClaimedHandler.Count > 0) {
            InputHandler handler = null;
            // Pops null entries off the end until the last element is a live handler or the list
            // is empty.
            do {
                handler = mClaimedHandler[mClaimedHandler.Count - 1];
                if (handler == null) {
                    mClaimedHandler.RemoveAt(mClaimedHandler.Count - 1);
                }
            } while (handler == null && mClaimedHandler.Count > 0);

            if (handler != null) {
                bool isHandled = false;
                // Updates handlers from the front up to and including that last live handler,
                // removing null entries met on the way and stepping i back so the next entry is
                // not skipped.
                for (int i = 0; i < mClaimedHandler.Count && !isHandled; ++i) {
                    isHandled = mClaimedHandler[i] == handler;
                    InputHandler h = mClaimedHandler[i];
                    if (h != null) {
                        h.UpdateInputs();
                    } else {
                        mClaimedHandler.RemoveAt(i);
                        --i;
                    }
                }

                if (!isHandled) {
                    Debug.LogWarning("Couldn't find target element.");
                }
            }
        }

        // Applies queued releases after all UpdateInputs calls; a handler released and reclaimed
        // in the same frame was already taken off this queue by ClaimInputHandler.
        for (int i = mRemoveClaimedHandler.Count - 1; i >= 0; --i) {
            InputHandler handler = mRemoveClaimedHandler[i];

            mClaimedHandler.Remove(handler);
            mRemoveClaimedHandler.RemoveAt(i);
        }

        // In debug builds, while the gamepad-input window mode is on, the back key is not handled.
        bool isCheatKeyHandled = HandleCheatKey();
        if (!isCheatKeyHandled) {
            HandleBackKey();
        }
    }

    public void ReleaseAllInputs(bool callInputEndMethods) {
        // Walks backwards and only queues removals, so every claimed handler is released once.
        for (int handlerIndex = mClaimedHandler.Count - 1; handlerIndex >= 0; --handlerIndex) {
            mClaimedHandler[handlerIndex].ReleaseAllInputs(callInputEndMethods);
            ReleaseClaimedInput(mClaimedHandler[handlerIndex]);
        }
    }

    public void OnBackKeyFallback() {
        // Back presses during a state transition do nothing.
        if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Transition) {
            return;
        }
        // The first argument tells the settings menu whether the game is in the Menu state.
        GlobalGameObjects.MainMenuController.OpenSettingsMenu(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu, false);
    }

    void HandleBackKey() {
        bool isBackKeyDown = false;
        // Escape or B on any active gamepad counts as a single back press for the frame.
        isBackKeyDown |= Input.GetKeyDown(KeyCode.Escape);
        List<GamePad> gamepads = GamePadController.GetActiveGamePads();
        for (int i = gamepads.Count - 1; i >= 0; --i) {
            isBackKeyDown |= gamepads[i].GetButtonDown(GamePadButton.kButtonB);
        }
        if (isBackKeyDown) {
            // Receivers are tried from index 0, the highest priority; dead ones reported by IsNull
            // are removed from the front until a live one is found. If all are dead, the fallback
            // runs instead of closing the shop.
            if (mBackButtonReceiver.Count > 0) {
                IBackButtonReceiver receiver = mBackButtonReceiver[0];
                while (receiver.IsNull()) {
                    mBackButtonReceiver.RemoveAt(0);
                    if (mBackButtonReceiver.Count > 0) {
                        receiver = mBackButtonReceiver[0];
                    } else {
                        break;
                    }
                }
                if (!receiver.IsNull()) {
                    receiver.OnBackButtonPressed();
                } else {
                    OnBackKeyFallback();
                }
            } else if (GlobalGameObjects.ShopHud.shopVisible) {
                GlobalGameObjects.ShopHud.CloseShop();
            } else {
                OnBackKeyFallback();
            }
        }
    }

    bool HandleCheatKey() {
        // Release builds return false here, so the back key is always processed there.
        if (!Debug.isDebugBuild) {
            return false;
        }
        bool var = false;
        List<GamePad> gamepads = GamePadController.GetActiveGamePads();
        for (int i = gamepads.Count - 1; i >= 0; --i) {
            // Pushing the right stick on any active gamepad toggles the gamepad-input window mode.
            var |= gamepads[i].GetButtonDown(GamePadButton.kButtonPushAnalogRight);
        }
        if (var) {
            OnScreenWindowManager.instance.GamePadInput = !OnScreenWindowManager.instance.GamePadInput;
            OnScreenWindowManager.instance.GamepadInputToggleWindows();
        }
        // Returns the flag itself rather than whether it toggled, so the back key stays suppressed
        // every frame while the mode is on.
        return OnScreenWindowManager.instance.GamePadInput;
    }

    public void ReleaseClaimedInput(InputHandler handler) {
        // Queued once; the actual removal from mClaimedHandler happens at the end of Update.
        if (!mRemoveClaimedHandler.Contains(handler)) {
            mRemoveClaimedHandler.Add(handler);
        }
    }

    public ModularInputHandler GetFallbackInputHandler() {
        // Fetched lazily in case this is called before Start.
        if (mFallbackInputHandler == null) {
            mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
        }
        return mFallbackInputHandler;
    }

    private delegate void InputAction(InputHandler arg);

    private void FindTargets(Ray ray, Vector3 screenpos, ref InputHandler bestInput, ref InputHandler hitInput) {
        // Considers only the RaycastOnly, UI and Clouds layers within 100 units.
        RaycastHit[] hits = Physics.RaycastAll(ray, 100.0f, LayerMask.GetMask(new string[] { "RaycastOnly", "UI", "Clouds" }));
        // Scores start at zero, so a candidate needs a strictly positive value to be chosen, and
        // ties keep the earlier hit.
        float bestInputPriority = 0.0f;
        float bestHitInput = 0.0f;
        float bestHitParentInputPriority = 0.0f;
        InputHandler bestParentInput = null;
        float bestHighestInputPrio = 0.0f;
        for (int i = 0; i < hits.Length; ++i) {
            RaycastHit hit = hits[i];
            InputHandler candidate = hit.collider.gameObject.GetComponent<InputHandler>();
            if (candidate == null) {
                candidate = GetHandlerFromInputCollider(hit.collider);
            }
            // Skips handlers that already have a user input, handlers that stop on pause while
            // paused, and hits outside the handler's InputArea unless the collider is tagged
            // IgnoreInputArea.
            if (candidate != null && !candidate.HasUserInput()) {
                if (GlobalGameObjects.PauseHandler.IsPaused() && !candidate.ContinueOnPause()) {
                    continue;
                }
                if (!hit.collider.CompareTag("IgnoreInputArea")) {
                    InputArea inputArea = candidate.GetInputArea();
                    if (inputArea != null && !inputArea.IsAreaHit(hit.point)) {
                        continue;
                    }
                }
                // A claiming candidate competes for bestInput by its screen-position value and
                // separately for bestParentInput by GetPriority; if it does not win bestInput it
                // falls through and may still become the hit target.
                if (candidate.WantsToClaim()) {
                    float candidatePriority = candidate.GetPrioritizedInputValue(screenpos);
                    float candidateParentPriority = candidate.GetPriority();
                    if (candidateParentPriority > bestHighestInputPrio) {
                        bestHighestInputPrio = candidateParentPriority;
                        bestParentInput = candidate;
                    }
                    if (candidatePriority > bestInputPriority) {
                        bestInputPriority = candidatePriority;
                        bestInput = candidate;
                        bestHitParentInputPriority = candidateParentPriority;
                        continue;
                    }
                }
                // Hit targets are scored only while no claim target has been found yet, as
                // priority over distance: priority 5 at distance 2 scores 2.5 and beats priority 6
                // at distance 4, which scores 1.5.
                if (bestInput == null) {
                    float candidateHit = candidate.GetPriority() / hit.distance;
                    if (candidateHit > bestHitInput) {
                        bestHitInput = candidateHit;
                        hitInput = candidate;
                    }
                }
            }
        }
        // If the chosen claimer's own priority is below 10000 but some claiming candidate reached
        // 10000, that candidate replaces it; e.g. claimers with priorities 3 and 12000 give
        // bestInput the 12000 one even when the first had the higher prioritized value.
        if (bestHitParentInputPriority < 10000.0f && bestHighestInputPrio >= 10000.0f) {
            bestInput = bestParentInput;
        }
    }

    private InputHandler HitTargets(Vector3 screenpos, InputMaster.InputAction hit, bool onlyHit = false, bool onlyHud = false) {
        screenpos.z = float.MinValue;

        InputHandler target = null;
        InputHandler hitTarget = null;

        // Pass 1 casts from the UI camera, and a claim target wins over a hit target.
        Ray ray = GlobalGameObjects.UICamera.ScreenPointToRay(screenpos);

        // Pass 1
        FindTargets(ray, screenpos, ref target, ref hitTarget);

        // With onlyHit, a claim target yields null and a hit target is returned after the hit
        // callback runs; without it, only claim targets are returned, so callers get a handler to
        // claim only when onlyHit is false.
        if (target != null) {
            return onlyHit ? null : target;
        } else if (hitTarget != null) {
            if (hit != null) {
                hit(hitTarget);
            }
            return onlyHit ? hitTarget : null;
        }

        // onlyHud stops after the UI-camera pass.
        if (onlyHud) {
            return null;
        }

        ray = Camera.main.ScreenPointToRay(screenpos);

        // Pass 2
        {
            // Pass 2 casts from the main camera against every layer except ColorZone.
            RaycastHit[] rayHits = Physics.RaycastAll(ray, 100.0f, ~LayerMask.GetMask(new string[] { "ColorZone" }));
            // With an exclusive handler, only the first hit belonging to it matters: it is
            // returned if its InputArea accepts the point, otherwise null, and no hit callback
            // runs in this case.
            if (mExclusiveHandler != null) {
                for (int i = 0; i < rayHits.Length; ++i) {
                    RaycastHit rayHit = rayHits[i];
                    InputHandler candidate = rayHit.collider.gameObject.GetComponent<InputHandler>();
                    if (candidate == null) {
                        candidate = GetHandlerFromInputCollider(rayHit.collider);
                    }
                    if (candidate != null && !candidate.HasUserInput()) {
                        if (candidate.GetInstanceID() == mExclusiveHandler.GetInstanceID()) {
                            if (!rayHit.collider.CompareTag("IgnoreInputArea")) {
                                InputArea inputArea = candidate.GetInputArea();
                                if (inputArea != null && !inputArea.IsAreaHit(rayHit.point)) {
                                    return null;
                                }
                            }
                            return candidate;
                        }
                    }
                }
                return null;
            } else if (mExclusiveHandler == null) {
                // Reuses the same ref variables, which are still null because pass 1 found
                // nothing.
                FindTargets(ray, screenpos, ref target, ref hitTarget);
            }

            // Same return rules as pass 1.
            if (target == null && hitTarget != null) {
                hit(hitTarget);
                if (onlyHit) {
                    return hitTarget;
                }
            }

            return onlyHit ? null : target;
        }
    }

    private InputHandler FindUiTarget(Vector3 screenpos) {
        // Unlike FindTargets, this looks only at the UI layer, keeps handlers that already have
        // user input and ignores InputArea; the highest positive prioritized value wins.
        Ray ray = mUiCamera.ScreenPointToRay(screenpos);
        RaycastHit[] hits = Physics.RaycastAll(ray, 100.0f, LayerMask.GetMask(new string[] { "UI" }));
        float targetPriority = 0.0f;
        InputHandler target = null;
        for (int i = 0; i < hits.Length; ++i) {
            RaycastHit hit = hits[i];
            InputHandler candidate = hit.collider.gameObject.GetComponent<InputHandler>();
            if (candidate == null) {
                candidate = GetHandlerFromInputCollider(hit.collider);
            }

            if (candidate != null) {
                if (GlobalGameObjects.PauseHandler.IsPaused() && !candidate.ContinueOnPause()) {
                    continue;
                }
                if (candidate.WantsToClaim()) {
                    float candidatePriority = candidate.GetPrioritizedInputValue(screenpos);

                    if (candidatePriority > targetPriority) {
                        targetPriority = candidatePriority;
                        target = candidate;
                    }
                }
            }
        }

        return target;
    }

    private InputHandler GetHandlerFromInputCollider(Collider source) {
        InputHandler target = null;

        // Lets a collider on another object route its hits to the handler its InputCollider
        // references; null when there is none.
        InputCollider val = source.gameObject.GetComponent<InputCollider>();
        if (val != null) {
            if (val.handler != null) {
                target = val.handler;
            }
        }

        return target;
    }

    private void GamePadUpdate() {
        List<GamePad> gamepads = GamePadController.GetActiveGamePads();
        for (int i = 0; i < gamepads.Count; ++i) {
            GamePad gamepad = gamepads[i];
            // Only a gamepad held by its own cursor handler and not occupied can start a new
            // interaction.
            if (gamepad.IsClaimedBy(gamepad.GetCursorInputHandler()) && !gamepad.IsOccupied()) {
                // The target claims the controller input, and the cursor handler passes its inputs
                // on to it.
                InputAction action = delegate(InputHandler inputHandler) {
                    inputHandler.ClaimControllerInput(gamepad.GetIndex());
                    gamepad.GetCursorInputHandler().GiveInputsToHandler(inputHandler);
                };
                InputAction hit = delegate(InputHandler inputHandler) {
                    inputHandler.HitControllerInput(gamepad.GetIndex());
                };
                if (gamepad.GetButtonDown(GamePadButton.kButtonA)) {
                    // A highlighted object is claimed directly; otherwise the cursor position is
                    // raycast with onlyHit, so targets are only told of a hit and nothing is
                    // claimed.
                    InputHandler highlightedObject = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(gamepad.GetCursorInputHandler());
                    if (highlightedObject != null) {
                        action(highlightedObject);
                        ClaimInputHandler(highlightedObject);
                    } else {
                        HitTargets(gamepad.GetCursorScreenPosition(false), hit, true);
                    }
                }
            }
            // While the shop's gamepad handler holds the pad, A claims the UI target under the
            // shop's highlighted position; the current claimee releases its inputs and is queued
            // for removal before the new handler claims.
            if (gamepad.IsClaimedBy(GlobalGameObjects.ShopHud.GetGamePadInputHandler())) {
                InputAction action = delegate(InputHandler inputHandler) {
                    inputHandler.ClaimControllerInput(gamepad.GetIndex());
                };
                if (gamepad.GetButtonDown(GamePadButton.kButtonA)) {
                    // A null hit callback is accepted here because pass 1 checks for it and
                    // onlyHud returns before pass 2.
                    InputHandler highlightedObject = HitTargets(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), null, onlyHud: true);
                    if (highlightedObject != null) {
                        gamepad.GetClaimee().ReleaseAllInputs(false);
                        ReleaseClaimedInput(gamepad.GetClaimee());
                        action(highlightedObject);
                        ClaimInputHandler(highlightedObject);
                    }
                }
            }
        }
    }

    private void TouchUpdate() {
        bool inputRegistered = false;
        for (int i = 0; i < Input.touchCount; ++i) {
            Touch touch = Input.GetTouch(i);

            // Only touches that begin this frame start an interaction.
            if (touch.phase == TouchPhase.Began) {
                if (!OnScreenWindowManager.instance.InputIsOnWindow(Input.mousePosition)) {
                    // Screen y starts at the bottom, so this drops touches in the band above the
                    // available height; e.g. with height 1000 and a fraction of 0.9, y must be
                    // below 900.
                    if (touch.position.y < Screen.height * Config.GetAvailableScreenHeight(true)) {
                        mTouchDownThisTick = true;

                        Vector3 pos = new Vector3(touch.position.x, touch.position.y, 0.0f);

                        InputAction action = delegate (InputHandler inputHandler) {
                            inputHandler.ClaimTouch(touch);
                        };
                        InputAction hit = delegate (InputHandler inputHandler) {
                            inputHandler.HitTouch(touch.fingerId);
                        };

                        // A claim target takes the touch; a hit-only target was already notified
                        // inside HitTargets and leaves hitInput null, so the fallback handler also
                        // gets the touch.
                        InputHandler hitInput = HitTargets(pos, hit);
                        if (hitInput != null) {
                            action(hitInput);
                            ClaimInputHandler(hitInput);
                        } else if (!GlobalGameObjects.PauseHandler.IsPaused() || mFallbackInputHandler.ContinueOnPause()) {
                            // Use default behavior
                            action(mFallbackInputHandler);
                            ClaimInputHandler(mFallbackInputHandler);
                        }

                        // Any accepted touch, claimed or not, switches gamepads off.
                        inputRegistered = true;
                    }
                }
            }
        }
        if (inputRegistered) {
            DeactivateGamePads();
        }
    }

    private void MouseUpdate() {
        bool inputRegistered = false;
        // Checks the left, right and middle buttons.
        for (int btnId = 0; btnId < 3; ++btnId) {
            if (btnId == 0) {
                // Any touch this frame ends the whole method before a button is read, so mouse
                // buttons are ignored and gamepads stay active while the screen is touched.
                if (mTouchDownThisTick || Input.touchCount > 0) {
                    return;
                }
            }

            if (Input.GetMouseButtonDown(btnId)) {
                if (!OnScreenWindowManager.instance.InputIsOnWindow(Input.mousePosition)) {
                    if (Input.mousePosition.y < Screen.height * Config.GetAvailableScreenHeight(true)) {
                        // btnId is shared by these delegates, but they run synchronously inside
                        // HitTargets during this iteration, so each sees the current button.
                        InputAction action = delegate (InputHandler inputHandler) {
                            inputHandler.ClaimMouseInput(btnId);
                        };
                        InputAction hit = delegate (InputHandler inputHandler) {
                            inputHandler.HitMouseInput(btnId);
                        };

                        // Same claim-or-fallback rule as for touches.
                        InputHandler hit1 = HitTargets(Input.mousePosition, hit);
                        if (hit1 != null) {
                            action(hit1);
                            ClaimInputHandler(hit1);
                        } else if (!GlobalGameObjects.PauseHandler.IsPaused() || mFallbackInputHandler.ContinueOnPause()) {
                            // Use default behavior
                            action(mFallbackInputHandler);
                            ClaimInputHandler(mFallbackInputHandler);
                        }

                        inputRegistered = true;
                    }
                }
            }
        }
        if (inputRegistered) {
            DeactivateGamePads();
        }
    }

    private void DeactivateGamePads() {
        List<GamePad> gamepads = GamePadController.GetActiveGamePads();
        for (int i = 0; i < gamepads.Count; ++i) {
            gamepads[i].SetIsActive(false);
        }
    }

    bool HandleUiTarget(Vector3 screenPosition, InputAction action) {
        // Claims the UI-layer target with the given action and reports whether one was found, with
        // no fallback handler involved.
        InputHandler hit = FindUiTarget(screenPosition);
        if (hit != null) {
            action(hit);
            ClaimInputHandler(hit);
            return true;
        }
        return false;
    }

    public void ClaimInputHandler(InputHandler handler) {
        // Null handlers are never added, duplicates are ignored, and a pending release is
        // cancelled so a reclaimed handler stays in the list.
        if (!mClaimedHandler.Contains(handler) && handler != null) {
            mClaimedHandler.Add(handler);
        }
        if (mRemoveClaimedHandler.Contains(handler)) {
            mRemoveClaimedHandler.Remove(handler);
        }
    }

    public void SetExclusiveHandler(InputHandler handler) {
        // Passing null restores normal main-camera targeting.
        mExclusiveHandler = handler;
    }

    public bool HasExclusiveHandler() {
        return mExclusiveHandler != null;
    }

    public bool HasActiveInputs() {
        // Returns true at the first claimed handler that counts: a CursorInputHandler only with an
        // interact module, a ShopGamePadInputHandler never, any other type always. The exact type
        // comparison puts subclasses of these two among the other types.
        for (int c = 0; c < mClaimedHandler.Count; ++c) {
            bool isValid = true;
            if (mClaimedHandler[c].GetType() == typeof(CursorInputHandler)) {
                if (!((CursorInputHandler)mClaimedHandler[c]).HasInteractModule()) {
                    isValid = false;
                }
            } else if (mClaimedHandler[c].GetType() == typeof(ShopGamePadInputHandler)) {
                isValid = false;
            }
            if (isValid) {
                return true;
            }
        }
        return false;
    }

    public void AddBackButtonReceiver(IBackButtonReceiver receiver) {
        // Duplicates are ignored, and each add re-sorts the whole list.
        if (!mBackButtonReceiver.Contains(receiver)) {
            mBackButtonReceiver.Add(receiver);
            mBackButtonReceiver.Sort(new BackButtonReceiverComparer());
        }
    }

    public void RemoveBackButtonReceiver(IBackButtonReceiver receiver) {
        mBackButtonReceiver.Remove(receiver);
    }
}

public class BackButtonReceiverComparer : IComparer<IBackButtonReceiver> {
    public int Compare(IBackButtonReceiver x, IBackButtonReceiver y) {
        // Higher priority sorts first: priorities 5 and 2 compare as -1, putting 5 at index 0.
        // Equal priorities give 0, and List.Sort is not stable, so their relative order is not
        // fixed.
        return x.GetBackButtonPriority() == y.GetBackButtonPriority() ? 0 : x.GetBackButtonPriority() > y.GetBackButtonPriority() ? -1 : 1;
    }
}
