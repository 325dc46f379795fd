using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows the debug windows (OnScreenWindow components among its children) and steers them with
/// the gamepad. A main window lists one button per debug window; pressing one shows or hides that
/// window and moves the gamepad highlight into it. While GamePadInput is on, the
/// OnScreenInputModule on this object holds the gamepads and turns stick, A, X, B and the right
/// stick into GamepadInput* calls here; InputMaster toggles it with a press of the right stick
/// (debug builds only) and asks InputIsOnWindow so that touches and clicks on a window do not
/// reach the world.
/// </summary>
public class OnScreenWindowManager : MonoBehaviour {

    public const float BUTTON_HEIGHT = 40f;
    public const float MAIN_WINDOW_WIDTH = 220f;
    /// <summary>
    /// Pixels a window moves per frame while the right stick drags it.
    /// </summary>
    public const float DRAG_SPEED = 10f;

    private static OnScreenWindowManager sInstance;

    /// <summary>
    /// The manager of the scene; one without windows is made if the scene has none, so the input
    /// checks always have an answer.
    /// </summary>
    public static OnScreenWindowManager instance {
        get {
            if (sInstance == null && !Config.applicationHasQuit) {
                sInstance = FindObjectOfType<OnScreenWindowManager>();
                if (sInstance == null) {
                    sInstance = new GameObject("OnScreenWindowManager").AddComponent<OnScreenWindowManager>();
                }
            }
            return sInstance;
        }
    }

    private List<OnScreenWindow> mWindows = new List<OnScreenWindow>();
    private List<OnScreenButton> mMainButtons = new List<OnScreenButton>();
    private Rect mMainRect = new Rect(0, 20, MAIN_WINDOW_WIDTH, BUTTON_HEIGHT);

    private OnScreenInputModule mInputModule;
    private bool mGamePadInput = false;
    private bool mShowWindows = false;

    /// <summary>
    /// Window whose elements hold the highlight; null while it is in the main window.
    /// </summary>
    private OnScreenWindow mCurrentWindow;
    private OnScreenElement mCurrentElement;

    /// <summary>
    /// Whether the gamepads steer the debug windows. Setting it hands the pads to the input module
    /// or gives them back.
    /// </summary>
    public bool GamePadInput {
        get { return mGamePadInput; }
        set {
            if (mGamePadInput == value) {
                return;
            }
            mGamePadInput = value;
            // The module takes and gives back the pads through the scene's InputMaster.
            if (mInputModule != null && GlobalGameObjects.InputMaster != null) {
                GamePadController.Init();
                if (value && mInputModule.enabled) {
                    // Still enabled from the start: the pads are taken on enabling.
                    mInputModule.enabled = false;
                }
                mInputModule.enabled = value;
            }
        }
    }

    void Awake() {
        if (sInstance == null) {
            sInstance = this;
        }

        // The module must have run its Start before the first enable that should take the pads,
        // so it begins enabled and is turned off after the first frame (see Start).
        mInputModule = GetComponent<OnScreenInputModule>();
        if (mInputModule == null) {
            mInputModule = gameObject.AddComponent<OnScreenInputModule>();
        }

        FindWindows();
    }

    IEnumerator Start() {
        yield return null;
        if (mInputModule != null && mInputModule.enabled != mGamePadInput && GlobalGameObjects.InputMaster != null) {
            GamePadController.Init();
            mInputModule.enabled = mGamePadInput;
        }
    }

    void OnDestroy() {
        if (sInstance == this) {
            sInstance = null;
        }
    }

    /// <summary>
    /// Collects the windows among the children and builds one main-window button per window.
    /// </summary>
    public void FindWindows() {
        mWindows = new List<OnScreenWindow>(GetComponentsInChildren<OnScreenWindow>(true));
        mMainButtons.Clear();
        for (int i = 0; i < mWindows.Count; i++) {
            OnScreenWindow window = mWindows[i];
            OnScreenButton button = new OnScreenButton();
            button.text = window.windowTitle;
            button.callback = () => { ToggleWindow(window); };
            mMainButtons.Add(button);
        }
        for (int i = 0; i < mMainButtons.Count; i++) {
            if (i > 0) {
                mMainButtons[i].gamepadNeighbours.Add(GamePadDirection.Up, mMainButtons[i - 1]);
            }
            if (i < mMainButtons.Count - 1) {
                mMainButtons[i].gamepadNeighbours.Add(GamePadDirection.Down, mMainButtons[i + 1]);
            }
        }
        mMainRect.height = (BUTTON_HEIGHT + 12f) * mMainButtons.Count + BUTTON_HEIGHT + 12f;
        mMainRect.x = Screen.width - MAIN_WINDOW_WIDTH - 20f;
    }

    public bool AreWindowsShown() {
        return mShowWindows;
    }

    public OnScreenElement GetHighlightedElement() {
        return mCurrentElement;
    }

    public OnScreenWindow GetSelectedWindow() {
        return mCurrentWindow;
    }

    /// <summary>
    /// Shows the window and moves the highlight to its first element, or hides it and moves the
    /// highlight back to the main window.
    /// </summary>
    public void ToggleWindow(OnScreenWindow window) {
        if (window == null) {
            return;
        }
        if (window.visible) {
            window.visible = false;
            SelectMainWindow(window);
        } else {
            window.visible = true;
            SelectWindow(window);
        }
    }

    private void SelectWindow(OnScreenWindow window) {
        mCurrentWindow = window;
        Highlight(window.firstSelected);
    }

    /// <summary>
    /// Puts the highlight on the main window's button of the given window, or on its first button.
    /// </summary>
    private void SelectMainWindow(OnScreenWindow fromWindow) {
        mCurrentWindow = null;
        int index = fromWindow != null ? mWindows.IndexOf(fromWindow) : -1;
        if (index < 0 || index >= mMainButtons.Count) {
            index = 0;
        }
        Highlight(mMainButtons.Count > 0 ? mMainButtons[index] : null);
    }

    private void Highlight(OnScreenElement element) {
        if (mCurrentElement != null) {
            mCurrentElement.OnGamepadInactive();
        }
        mCurrentElement = element;
        if (mCurrentElement != null) {
            mCurrentElement.OnGamepadActive();
        }
    }

    //===================================================================================
    //GAMEPAD
    //===================================================================================
    /// <summary>
    /// Shows or hides all windows; shown, the highlight starts in the main window.
    /// </summary>
    public void GamepadInputToggleWindows() {
        mShowWindows = !mShowWindows;
        if (mShowWindows) {
            // Windows added since the last time are picked up here.
            if (GetComponentsInChildren<OnScreenWindow>(true).Length != mWindows.Count) {
                FindWindows();
            }
            SelectMainWindow(mCurrentWindow);
        } else {
            Highlight(null);
            mCurrentWindow = null;
        }
    }

    private void Move(GamePadDirection direction) {
        if (!mShowWindows || mCurrentElement == null) {
            return;
        }
        // GamepadInput has already moved the active flag to the element it returns.
        mCurrentElement = mCurrentElement.GamepadInput(direction);
    }

    public void GamepadInputUp() {
        Move(GamePadDirection.Up);
    }

    public void GamepadInputDown() {
        Move(GamePadDirection.Down);
    }

    public void GamepadInputLeft() {
        Move(GamePadDirection.Left);
    }

    public void GamepadInputRight() {
        Move(GamePadDirection.Right);
    }

    public void GamepadInputClick() {
        if (!mShowWindows || mCurrentElement == null) {
            return;
        }
        mCurrentElement.OnGamepadClick();
    }

    /// <summary>
    /// Moves the highlight from a window back to its button in the main window.
    /// </summary>
    public void GamepadInputHighlightMainWindow() {
        if (!mShowWindows) {
            return;
        }
        SelectMainWindow(mCurrentWindow);
    }

    /// <summary>
    /// Hides the selected window; in the main window it hides all windows and gives the gamepads
    /// back to the game.
    /// </summary>
    public void GamepadInputHide() {
        if (!mShowWindows) {
            return;
        }
        if (mCurrentWindow != null) {
            OnScreenWindow window = mCurrentWindow;
            window.visible = false;
            SelectMainWindow(window);
        } else {
            GamepadInputToggleWindows();
            GamePadInput = false;
        }
    }

    /// <summary>
    /// Moves the selected window (or the main window) by direction (GUI coordinates, y down),
    /// keeping it on screen.
    /// </summary>
    public void GamepadInputDrag(Vector2 direction) {
        if (!mShowWindows) {
            return;
        }
        if (mCurrentWindow != null) {
            mCurrentWindow.rect = MoveRect(mCurrentWindow.rect, direction);
        } else {
            mMainRect = MoveRect(mMainRect, direction);
        }
    }

    private static Rect MoveRect(Rect rect, Vector2 direction) {
        rect.x = Mathf.Clamp(rect.x + direction.x * DRAG_SPEED, 0f, Mathf.Max(0f, Screen.width - rect.width));
        rect.y = Mathf.Clamp(rect.y + direction.y * DRAG_SPEED, 0f, Mathf.Max(0f, Screen.height - rect.height));
        return rect;
    }

    //===================================================================================
    //TOUCH AND MOUSE
    //===================================================================================
    /// <summary>
    /// True if a shown window lies under the screen position (pixels, y up).
    /// </summary>
    public bool InputIsOnWindow(Vector3 screenPosition) {
        if (!mShowWindows) {
            return false;
        }
        if (mMainButtons.Count > 0 && mMainRect.Contains(new Vector2(screenPosition.x, Screen.height - screenPosition.y))) {
            return true;
        }
        for (int i = 0; i < mWindows.Count; i++) {
            if (mWindows[i] != null && mWindows[i].visible && mWindows[i].ContainsScreenPosition(screenPosition)) {
                return true;
            }
        }
        return false;
    }

    //===================================================================================
    //DRAWING
    //===================================================================================
    void OnGUI() {
        if (!mShowWindows) {
            return;
        }

        GUILayout.BeginVertical();
        for (int i = 0; i < mMainButtons.Count; i++) {
            mMainButtons[i].Draw();
        }
        GUILayout.EndVertical();

        for (int i = 0; i < mWindows.Count; i++) {
            if (mWindows[i] != null && mWindows[i].visible) {
                mWindows[i].Draw(i);
            }
        }
    }
}
