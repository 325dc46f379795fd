using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base for modal popups: Start registers for back button input, wraps the popup in a root object
/// and scales it in; FadeOut reverses that and hands control back to the popup queue. Subclasses
/// decide what closing means in ClosePopup.
/// </summary>
public abstract class Popup : MonoBehaviour, IBackButtonReceiver, INullableUnityObject {

    public const float DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON = 1.75f;
    public const float FONT_SIZE_HEADLINE = 0.15f;
    public const float FONT_SIZE_RESOURCES = 0.15f;
    public const float FONT_SIZE_TEXT = 0.1f;

    public static Vector2 DEFAULT_SIZE = new Vector2(1.8f, 1.0f);

    public Renderer customInputPreventer;

    protected bool mPauseGame = false;

    protected string mSoundAppear = "sfx_popup_sign_appears";
    protected string mSoundDisappear = "sfx_popup_sign_disappears";

    protected Action mCancelCallback = null;

    protected GameObject mRoot;
    private GameObject mBackgroundPlane;

    private ModularInputHandler[] mInputHandlers;

    protected float mModalTargetOpacity = 0.15f;

    protected bool mBlockInputs = true;

    protected bool mBlockAndIgnoreInputs = false;

    protected Action backbuttonCallback = null;

    protected InputHandler defaultInputHandler;

    /// <summary>
    /// True only between the end of the fade-in and the start of the fade-out, so taps and back
    /// presses during either animation are ignored.
    /// </summary>
    public bool CanProcessInputs() {
        return mOpened && !mClosed;
    }

    protected virtual void Start() {
        GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
        if (mBlockInputs) {
            //Each popup should have an input preventer, otherwise each input handler can respond
            GlobalGameObjects.InputMaster.ReleaseAllInputs(true);
        }

        PopupInputhandler inputHandler = AddPopupInputhandler();
        inputHandler.defaultInputHandler = defaultInputHandler;
        inputHandler.popup = this;

        // A PopupBaseAttribute on the concrete popup type picks the gamepad module class; that
        // class needs a constructor taking the popup, or CreateInstance throws.
        if (GetType().HasCustomAttribute<PopupBaseAttribute>()) {
            var attributes = GetType().GetCustomAttributes(typeof(PopupBaseAttribute), true);
            PopupBaseAttribute attribute = attributes[0] as PopupBaseAttribute;
            Type type = attribute.GetModuleType();
            inputHandler.module = (PopupGamePadModule)Activator.CreateInstance(type, new object[] { this });
        } else {
            // we do not support any resource and shop bar interaction since the attribute is not assigned
            inputHandler.module = new PopupGamePadModule(this);
        }

        //Fetch modular input handlers created with object creation, if there are some
        mInputHandlers = GetComponentsInChildren<ModularInputHandler>();
        // Must run after the input handlers are collected and before FadeIn, because FadeIn and
        // UpdateFadeIn scale mRoot, which only exists after this call.
        CreateRoot();

        StartCoroutine(FadeIn());

        // Pause and screenshot buttons are only hidden outside the menu; FadeOut re-enables them
        // under a matching state check.
        if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu) {
            GlobalGameObjects.PauseButtonController.DisablePauseButton();
            GlobalGameObjects.ScreenshotDisplay.DisableButton();
        }
    }

    protected virtual PopupInputhandler AddPopupInputhandler() {
        PopupInputhandler input = GetComponent<PopupInputhandler>();
        if (input == null) {
            input = gameObject.AddComponent<PopupInputhandler>();
        }
        return input;
    }

    /// <summary>
    /// Creates the root-gameObject and adds some input prevention.
    /// Also sets the new parent of the popup
    /// </summary>
    public void CreateRoot() {

        //Make sure, that the popup is at least at z = -1.5, so it doesn't collide with in-world objects and looks fine
        if (transform.position.z > -1.5f) {
            // Only pulls the popup forward; a popup already nearer than -1.5 keeps its z.
            transform.position = new Vector3(transform.position.x, transform.position.y, -1.5f);
        }

        mRoot = new GameObject("Popup");
        mRoot.transform.localScale = Vector3.one;
        // Uses this popup's z, so the z clamp above has to happen before the root is placed.
        mRoot.transform.position = GetPositionForRootObject();

        //The transform as parent of all popup specific things
        this.transform.parent = mRoot.transform;

        if (mBlockInputs) {
            //Add input prevent, which ignores itself and all children when it gets touches... The preventer is positioned by the popup-holder itself
            InputPreventer inputPreventer = mRoot.AddComponent<InputPreventer>();
            inputPreventer.customRenderer = customInputPreventer;
            // With mBlockAndIgnoreInputs the preventer still swallows outside taps but runs no
            // action, so the popup can only be closed from inside.
            if (!mBlockAndIgnoreInputs) {
                inputPreventer.fallbackAction += ClosePopup;
                // Runs after ClosePopup, which is the reverse of the back-button path, where the
                // callback runs first.
                inputPreventer.fallbackAction += () => { if (this.backbuttonCallback != null) this.backbuttonCallback(); };
            }
        }

    }

    /// <summary>
    /// Gets position for root object.
    /// Per default, calculates the middle of the screen while trying to keep the current z position
    /// </summary>
    /// <returns>The position for root object.</returns>
    protected virtual Vector3 GetPositionForRootObject() {
        // The screen center is converted with z 0, then the popup's own depth is restored.
        Vector3 pos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0f));
        pos.z = transform.position.z;
        return pos;
    }

    /// <summary>
    /// Gets the fade duration of the popup
    /// </summary>
    /// <returns>The in out duration.</returns>
    protected virtual float GetFadeDuration() {
        return 0.2f;
    }

    protected bool mOpened = false;

    protected IEnumerator FadeIn() {
        float timer = 0.0f;
        float percentage = 0.0f;

        OnFadeInStarts();

        PopupQueue.PopupParameters lastPopup = PopupQueue.GetLastPopupParameters();
        // If the previous popup in the queue already has a backdrop, this one leaves the plane
        // alpha alone so the darkness does not flicker between popups.
        bool fadePlane = lastPopup == null || !lastPopup.AddBackgroundPlane;

        Color planeColor = Color.black;

        if (!string.IsNullOrEmpty(mSoundAppear)) {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("Popup", Camera.main.transform.position, 1f, null, 0f, mSoundAppear);
        }

        // Scale starts at 0, so the popup is invisible during the two waiting frames below.
        UpdateFadeIn(0.0f);

        if (mPlaneRenderer != null && fadePlane) {
            planeColor.a = 0f;
            mPlaneRenderer.material.color = planeColor;
        }

        //Wait for one frame with no scaling since every other popup might not be removed at the beginning yet OR the new popup was positioned in the last frame
        yield return null;
        // Two frames are waited, not one as the comment above says.
        yield return null;

        float duration = this.GetFadeDuration();
        while (timer < duration) {
            // Real time keeps the animation running while the game's time scale is stopped.
            timer += RealTimesystem.RealDeltaTime;

            percentage = Mathf.Clamp01(timer / duration);
            UpdateFadeIn(percentage);

            if (mPlaneRenderer != null && fadePlane) {
                planeColor.a = Mathf.Lerp(0f, mModalTargetOpacity, percentage);
                mPlaneRenderer.material.color = planeColor;
            }

            yield return null;
        }

        // The last loop step reaches percentage 1, where sin gives exactly 1, but the scale is set
        // again in case UpdateFadeIn is overridden.
        mRoot.transform.localScale = Vector3.one;

        mOpened = true;

        this.OnFadeInFinished();
    }

    /// <summary>
	/// Popups like BonusChallengePopup need more control what is going in / out
	/// This is called every frame while the mRoot is scaling up.
	/// Note that the very first frame with a scale of (1, 1, 1) is cut off since all popups should have been opened by then
	/// </summary>
	/// <param name="percentage">Percentage.</param>
	protected virtual void UpdateFadeIn(float percentage) {
        // Ease-out curve: sin(pi/2 * p); for example p = 0.5 gives about 0.71, so the popup grows
        // fast at first and then slows.
        mRoot.transform.localScale = Vector3.one * Mathf.Sin((Mathf.PI * percentage) * 0.5f);
    }

    /// <summary>
    /// Use this method to add stuff when the popup is opening
    /// </summary>
    protected virtual void OnFadeInStarts() {

    }

    /// <summary>
    /// Use this method to add stuff when the popup is finished opening
    /// </summary>
    protected virtual void OnFadeInFinished() {

    }

    protected bool mClosed = false;

    public void FadeOutPopup() {
        // Makes closing idempotent; a second close request, such as a tap plus a back press, does
        // nothing.
        if (mClosed) {
            return;
        }

        // Set before the animation so CanProcessInputs turns false at once.
        mClosed = true;

        //As suggested by the PM: instead of blocking inputs for the whole scene, just close the input handlers of the popup
        if (mInputHandlers != null) {
            for (int i = 0; i < mInputHandlers.Length; i++) {
                ModularInputHandler curHandler = mInputHandlers[i];
                if (curHandler != null) {
                    curHandler.BlockInput(true);
                }
            }
        }

        StartCoroutine(FadeOut());
    }

    protected IEnumerator FadeOut() {
        float timer = 0.0f;

        //Closing is the inversion of opening. Scale from one to zero via sinus. and minus plane alpha
        yield return StartCoroutine(Helper.WaitForRealSeconds(0.15f));

        if (!string.IsNullOrEmpty(mSoundDisappear)) {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("Popup", Camera.main.transform.position, 1f, null, 0f, mSoundDisappear);
        }

        PopupQueue.PopupParameters nextPopup = PopupQueue.GetNextPopupParameters();
        // Keeps the backdrop dark if the queued next popup brings its own plane.
        bool fadePlane = nextPopup == null || !nextPopup.AddBackgroundPlane;
        Color planeColor = Color.black;

        timer = 0.0f;

        float duration = this.GetFadeDuration();
        while (timer < 1.0f) {
            // Here timer is the normalized progress from 0 to 1; with a duration of 0.2 and 60 fps
            // it takes about 12 frames.
            timer = Mathf.Clamp01(timer + RealTimesystem.RealDeltaTime / duration);

            UpdateFadeOut(timer);
            if (mPlaneRenderer != null && fadePlane) {
                planeColor.a = Mathf.Lerp(mModalTargetOpacity, 0f, timer);
                mPlaneRenderer.material.color = planeColor;
            }

            yield return null;
        }

        //Make sure localscale is zero just in case really low frame rates hinder us get there
        mRoot.transform.localScale = Vector3.zero;

		this.OnFadeOutFinished();

		// Only undoes the pause when this popup requested it through mPauseGame.
		if (mPauseGame) {
			RestartTimeScale();
		}

		GlobalGameObjects.PopupManager.PopupClosed();
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

		StateHandler.State currentState = GlobalGameObjects.StateHandler.GetState();
		StateHandler.State lastState = GlobalGameObjects.StateHandler.GetLastState();

		RemoveBackgroundPlane();

		GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
		
		// Must come before Destroy(mRoot) and before CheckCurrentPopupQueue, so the queue no
		// longer counts this popup when it opens the next one.
		PopupQueue.PopupClosed(this);

		// mRoot is this popup's parent, so this destroys the popup itself too; OnDestroy then runs
		// at the end of the frame.
		Destroy(mRoot);

		if (currentState != StateHandler.State.Menu) {
			// Buttons stay hidden only when going from the menu into an environment change.
			if (lastState != StateHandler.State.Menu || currentState != StateHandler.State.EnvironmentChange) {
				GlobalGameObjects.PauseButtonController.EnablePauseButton();
				GlobalGameObjects.ScreenshotDisplay.EnableButton();
			}
		}

        // These checks read the parameters of the popup the queue now treats as current, after
        // this one was removed.
        if (PopupQueue.currentlyOpenPopupParameters.XpBarVisibility == PopupQueue.Visibility.kHide) {
            GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(false);
        }

        // handle the case for the incopatible request from the popup
        if (PopupQueue.currentlyOpenPopupParameters.ResourceDisplayVisibility == PopupQueue.Visibility.kOpen) {
            // If the popup itself wants it to have open, but in the last state it was hide
            // and now we're changing back to the open state
            // release it manually
            GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
        } else if (PopupQueue.currentlyOpenPopupParameters.ResourceDisplayVisibility == PopupQueue.Visibility.kHide) {
            GlobalGameObjects.ResourceDisplay.UnhideResources();
        }

        // Opens the next queued popup, if there is one.
        PopupQueue.CheckCurrentPopupQueue();

    }

    protected virtual void UpdateFadeOut(float percentage) {
        // Cosine falloff: sin(pi/2 + pi/2 * p) runs from 1 down to 0; the clamp keeps float error
        // from making it negative.
        mRoot.transform.localScale = Vector3.one * Mathf.Clamp01(Mathf.Sin((Mathf.PI/2) + (Mathf.PI * percentage) * 0.5f));
    }

    /// <summary>
    /// Use this method to add stuff when the popup has closed
    /// </summary>
    protected virtual void OnFadeOutFinished() {

    }

    /// <summary>
    /// Runs as well when the scene is torn down without FadeOut, so every global access is
    /// null-checked.
    /// </summary>
    protected virtual void OnDestroy() {
        //Sometimes this can be null when leaving
        if (GlobalGameObjects.InputMaster != null) {
            GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
        }
		if ((GlobalGameObjects.ShopHud != null) && GlobalGameObjects.ShopHud.IsShopOnScreen()) {
			List<GamePad> activePads = GamePadController.GetActiveGamePads();

			// Hands claimed gamepads back to the shop HUD's handler so gamepad input is not lost
			// after the popup goes away.
			for(int i = 0; i < activePads.Count; i++) {
				if (activePads[i].GetClaimee() != null) {
					activePads[i].GetClaimee().GiveInputsToHandler(GlobalGameObjects.ShopHud.GetComponentInChildren<ShopGamePadInputHandler>());
				}
			}
		}
		// Undoes ShowAllResources from KeepResourceDisplay.
		if ((GlobalGameObjects.ResourceDisplay!=null) && (mForceResourceDisplay)) {
			GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
		}

        StopAllCoroutines();
    }

    /// <summary>
    /// Remove the background plane, if it's there
    /// </summary>
    protected void RemoveBackgroundPlane() {
        if (mBackgroundPlane != null) {
            Destroy(mBackgroundPlane);
        }
    }

    protected MeshRenderer mPlaneRenderer;

    /// <summary>
    /// Adds a plane to the whole screen, in order to have a nice dark backdrop for the popups
    /// </summary>
    public void AddBackgroundPlane() {

        mBackgroundPlane = new GameObject();
        MeshFilter meshFilter = mBackgroundPlane.AddComponent<MeshFilter>();
        mPlaneRenderer = mBackgroundPlane.AddComponent<MeshRenderer>();
        meshFilter.mesh = new Mesh();

        // Unit quad from (0,0) to (1,1); its origin is the bottom-left corner, so scaling it by
        // the screen world size covers the screen from the bottom-left point.
        meshFilter.mesh.vertices = new Vector3[]{
            new Vector3(0, 0), new Vector3(1, 0), new Vector3(0, 1), new Vector3(1, 1)
        };

        meshFilter.mesh.triangles = new int[] {
            0, 2, 3, 0, 3, 1
        };

        meshFilter.mesh.uv = new Vector2[]{
            Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero
        };

        meshFilter.mesh.normals = new Vector3[]{
            Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward
        };

        mPlaneRenderer.material = new Material(Shader.Find("Custom/Unlit"));
        mPlaneRenderer.material.color = new Color(0, 0, 0, mModalTargetOpacity);

        mBackgroundPlane.layer = LayerMask.NameToLayer("UI");
        // One unit behind the UI camera's near plane point, so the backdrop lies behind popup
        // content placed in front of it.
        mBackgroundPlane.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero) + new Vector3(0f, 0f, 1f);
        mBackgroundPlane.transform.localScale = new Vector3(GetScreenWorldWidth(), GetScreenWorldHeight() , 1f);

        mBackgroundPlane.AddComponent<ModalPlaneInputHandler>();

    }
    /// <summary>
    /// Height of the visible area in world units; this assumes the UI camera is orthographic, where
    /// height does not depend on depth.
    /// </summary>
    protected static float GetScreenWorldHeight() {
        Camera UICamera = GlobalGameObjects.UICamera;
        float ppTop = UICamera.ScreenToWorldPoint(new Vector3(0f, UnityEngine.Screen.height, 0f)).y;
        float ppBottom = UICamera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)).y;
        return ppTop - ppBottom;
    }

    protected static float GetScreenWorldWidth() {
        Camera camera = GlobalGameObjects.UICamera;
        float ppRight = camera.ScreenToWorldPoint(new Vector3(UnityEngine.Screen.width, 0f, 0f)).x;
        float ppLeft = camera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)).x;
        return ppRight - ppLeft;
    }

    /// <summary>
    /// Sets up the text box.
    /// </summary>
    /// <param name="textBox">Text box.</param>
    /// <param name="description">Description.</param>
    public static void SetUpTextBox(CCText textBox, string description, Material material) {
        textBox.Alignment = CCText.AlignmentMode.Center;
        textBox.Text = galrerel.Language.Get(description);
        textBox.GetComponent<Renderer>().material = material;
        textBox.Font = BitmapManager.GetFont(material);
        textBox.Color = Color.white;
        textBox.LineHeight = 1.0f;
    }

    /// <summary>
    /// Releases the inputs of all handlers before the fade, so no handler stays claimed while the
    /// popup closes.
    /// </summary>
    protected static void RemovePopup(GameObject rootObjectOfPopup) {
        Popup popup = rootObjectOfPopup.GetComponentInChildren<Popup>();
        ModularInputHandler[] handlers = popup.GetComponentsInChildren<ModularInputHandler>();
        for (int i = 0; i < handlers.Length; i++) {
            handlers[i].ReleaseAllInputs(false);
        }
        popup.FadeOutPopup();
    }

    /// <summary>
    /// Each call here should be matched by RestartTimeScale, which FadeOut does when mPauseGame is
    /// set.
    /// </summary>
    protected static void StopTimeScale() {
        TimeScaleHandler.RequestStop();
        Camera.main.GetComponent<CameraController>().SetState(CameraController.CameraState.kBlockUserInputs);
    }

    protected static void RestartTimeScale() {
        TimeScaleHandler.RequestStart();
        Camera.main.GetComponent<CameraController>().SetState(CameraController.CameraState.kDefault);
    }

    /// <summary>
	/// Fits a textbox in a certain width and height while trying to scale it upwards
	/// </summary>
	/// <param name="textBox">Text box.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="maximumScale">Maximum scale.</param>
	public static void FitTextBoxInSpace(CCText textBox, float width, float height, float maximumScale = 1.0f) {
        // Searches for the scale up to maximumScale at which the wrapped text reaches the target
        // height, then hard-clamps the width and height.
        Renderer renderer = textBox.GetComponent<Renderer>();
        textBox.Width = width;

        // Prevents floting errors which raise the literation to break earlier
        float epsilon = 0.00005f;

        // Start scaling to be at max if possible
        float trialScale = maximumScale;
        textBox.transform.localScale = Vector3.one * trialScale;

        bool bestScaleFound = false;
        // Binary-style search with a shrinking step; it is capped at 50 rounds in case the line
        // count keeps changing back and forth.
        for (int attempts = 0; (attempts < 50) && (bestScaleFound == false); ++attempts) {

            // Recalculate the bounds since we modified something
            textBox.mesh.RecalculateBounds();

            // Get the height of the scaled text box
            float scaleFactor = textBox.transform.localScale.x;
            // A zero scale would give degenerate bounds, so the height is treated as 0.
            float textboxHeight = textBox.transform.localScale.y < Mathf.Epsilon ? 0f : renderer.bounds.size.y;
            if (Mathf.Abs(textboxHeight - height) <= epsilon) {
                bestScaleFound = true;
            }

            // Switch direction towards going up or down
            else if (textboxHeight > height) {
                scaleFactor -= trialScale * 0.5f;
            } else {
                scaleFactor += trialScale * 0.5f;
            }

            // Clamp to maximum possibilities
            scaleFactor = Mathf.Clamp(scaleFactor, 0f, maximumScale);

            // Scale the text in linewidth as well
            int oldLineCount = textBox.LineCount;
            textBox.transform.localScale = Vector3.one * scaleFactor;
            // The width is in the text's local units, so it is divided by the scale to keep the
            // same world width; this can change where lines wrap. At a scale of 0 this divides by
            // zero.
            textBox.Width = width / scaleFactor;

            // Adapt trial step as it turned out to be too much
            if (oldLineCount == textBox.LineCount) {
                // When the wrapping stays the same the step is halved as usual; when the line
                // count changes the step shrinks only slightly so the search can step across the
                // wrap point.
                trialScale *= 0.5f;
            } else {
                // Just a bit of slowdown since we approach something
                trialScale *= 0.9f;
            }
        }

        // Calculate SOME bounds and make sure the box doesn't exceed in the x direction
        textBox.mesh.RecalculateBounds();
        // The search only fits the height; an unbreakable word can still be too wide.
        if (renderer.bounds.size.x > width) {
            float scale = width / renderer.bounds.size.x;
            textBox.transform.localScale *= scale;
            textBox.Width = width / textBox.transform.localScale.x;
        }

        // If we cannot scale it down enough just forcefully align it
        if (renderer.bounds.size.y > height) {
            float scale = height / renderer.bounds.size.y;
            textBox.transform.localScale *= scale;
            textBox.Width = width / textBox.transform.localScale.x;
        }
    }

    protected virtual GameObject CreateBackground(Vector2 size, float borderDistance) {
        // create a stretch box based on the called implementation of the popup class
        StretchBox popupBackground = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.PopupBackgroundSprite(), PopupConfiguration.PopupBackgroundMaterial(), false);
        // create a stretch box to make the background darker
        StretchBox backgroundOverlay = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.PopupBackgroundOverlaySprite(), PopupConfiguration.PopupBackgroundMaterial(), false);
        backgroundOverlay.SetColor(PopupConfiguration.PopupBackgroundOverlayColor());
        // make it the child of the background to the popup so all you need to do is scale the one object
        backgroundOverlay.gameObject.transform.parent = popupBackground.gameObject.transform;

        // A small negative z keeps the overlay just in front of the background without fighting
        // over depth.
        backgroundOverlay.gameObject.transform.localPosition = new Vector3(0, 0, -0.005f);
        return popupBackground.gameObject;
    }

    /// <summary>
    /// Giving a gameobject that is sized and will finally rendered inside of the popup, this method will make sure the gameobject is positoed at the UI screen's mid.
    /// This is due to the dynamic sizing of the ui elements through the shop.
    /// </summary>
    /// <param name="obj">The parent object of the finalized popup</param>
    protected static void PlaceInMidOfScreen(GameObject obj, bool considerAdHeight = true) {
        Camera UICamera = GlobalGameObjects.UICamera;
        float xShopShift = GlobalGameObjects.ShopHud.GetCurrentWidth();
        // The resource bar width is only taken off when the shop is visible.
        float xResourceShift = (xShopShift > 0) ? GlobalGameObjects.ResourceDisplay.GetCurrentWidth() : 0;
        // Centers between the shop on the left and the resource bar on the right; for example with
        // a width of 1000, a shop of 200 and a bar of 100, centerX is 200 + 700 * 0.5 = 550.
        float centerX = xShopShift + (UnityEngine.Screen.width - xShopShift - xResourceShift) * 0.5f;
        float centerY = considerAdHeight ? (UnityEngine.Screen.height - Config.GetAdHeight(true)) / 2f : UnityEngine.Screen.height / 2f;
        obj.transform.position = UICamera.ScreenToWorldPoint(new Vector3(centerX, centerY, 0.75f));
    }

    /// <summary>
    /// Creates the name of the popup, along with a shadow and everything.
    /// Resizes based on the screen size and the given parameters
    /// </summary>
    /// <returns>The headline.</returns>
    /// <param name="size">Size.</param>
    /// <param name="headline">Headline.</param>
    /// <param name="height">Height.</param>
    protected static GameObject CreateHeadline(Vector2 size, string headline, out float height) {

        float shadowEffectSize = 0.03f;

        GameObject headlineHolder = new GameObject("Title");
        // create a textbox and set up the headline of the popup
        GameObject titleBox = new GameObject("Main");
        CCText text = titleBox.AddComponent<CCText>();
        text.transform.parent = headlineHolder.transform;
        text.Text = galrerel.Language.Get(headline);
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        text.Alignment = CCText.AlignmentMode.Center;
        text.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialChallengeTitle;
        text.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeTitle);
        text.Color = Color.white;
        //scale the headline based on the screen size
        FitTextBoxInSpace(text, size.x * 0.85f, 0.25f, FONT_SIZE_HEADLINE);
        text.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        // create a dynamic to the size overlay, so it looks fine on any resolution or device
        Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0, -shadowEffectSize * 0.5f), 0, new Color(0.133f, 0.314f, 0.455f, 1f));
        GameObject shadow = Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0, -shadowEffectSize), 0.0f);
        shadow.transform.Translate(0f, 0f, 0.01f);

        // The out height includes the shadow offset so callers can stack content below the shadow.
        height = text.GetComponent<Renderer>().bounds.size.y + shadowEffectSize;

        return headlineHolder;
    }

    /// <summary>
    /// Variant to the CreateHeadline method so it is also possible to additionally add an icon beside the headline
    /// </summary>
    /// <returns>The headline.</returns>
    /// <param name="size">Size.</param>
    /// <param name="title">Title.</param>
    /// <param name="icon">Icon.</param>
    protected static GameObject CreateHeadline(Vector2 size, string title, Sprite icon, Vector4 color, float border) {
        GameObject headlineHolder = new GameObject("Headline");

        // create a sprite in the color given
        StretchBox backgroundSprite = new StretchBox(size.x, size.y * 0.5f, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
        backgroundSprite.SetColor(color);
        backgroundSprite.gameObject.transform.parent = headlineHolder.transform;
        backgroundSprite.gameObject.transform.localPosition = new Vector3(-0.5f * size.x, -0.515f * size.y, 0.05f);

        GameObject iconObject = new GameObject("Icon");
        iconObject.transform.parent = headlineHolder.transform;
        SpriteRenderer iconRenderer = iconObject.AddComponent<SpriteRenderer>();
        iconRenderer.sprite = icon;
        // Scales the icon so that its larger side equals size.y + border, before the headline
        // scale factor below is applied.
        iconObject.transform.localScale = Vector3.one * ((size.y + border) / (Mathf.Max(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y)));

        GameObject carrier = new GameObject("TitleCarrier");
        carrier.transform.parent = headlineHolder.transform;

        GameObject titleBox = new GameObject("Title");
        CCText text = titleBox.AddComponent<CCText>();
        text.transform.parent = carrier.transform;

        text.Alignment = CCText.AlignmentMode.Left;
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
        text.Width = 20f;
        // With no wrapping and a wide box, the title stays on one line; the width is then narrowed
        // to the measured text.
        text.WordWrap = false;
        text.Text = galrerel.Language.Get(title);
        text.GetComponent<Renderer>().material = GlobalGameObjects.PopupProvider.materialChallengeTitle;
        text.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeTitle);
        text.Color = Color.white;
        text.LineHeight = 1.0f;
        text.mesh.RecalculateBounds();

        text.Width = text.mesh.bounds.size.x + 0.25f;
        text.gameObject.transform.localScale = Vector3.one * PopupConfiguration.HeadlineScale();

        text.mesh.RecalculateBounds();

        // Everything is tuned for a headline scale of 0.22; the offsets are multiplied by this
        // ratio so they keep the same proportions.
        float neededFacing = PopupConfiguration.HeadlineScale() / 0.22f;
        iconObject.transform.localScale *= neededFacing;

        float iconOffset = 0.04f * neededFacing;
        float shadowDistance = 0.045f * neededFacing;

        Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0f, -0.015f * neededFacing), 0f,
            new Color(0.133f, 0.314f, 0.455f, 1f));

        GameObject shadow = Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0, -shadowDistance), 0.0f,
            new Color(0f, 0f, 0f, 0.15f));
        shadow.transform.Translate(0f, 0f, 0.01f);

        // Shifts the text right by half the icon width and left by half the scaled text width, so
        // icon and text together are centered.
        carrier.transform.localPosition = new Vector3(-0.5f * text.mesh.bounds.size.x * PopupConfiguration.HeadlineScale() + 0.5f * iconRenderer.bounds.size.x + iconOffset * 0.5f, -0.065f, 0f);

        float yMax = text.GetComponent<Renderer>().bounds.max.y;
        float yMin = yMax - text.GetComponent<Renderer>().bounds.size.y - shadowDistance;

        iconObject.transform.position = new Vector3(text.transform.position.x - 0.5f * iconRenderer.bounds.size.x - iconOffset, (yMin + yMax) * 0.5f, text.transform.position.z);

        return headlineHolder;
    }

    /// <summary>
    /// Creates a BasicButton as close button
    /// </summary>
    /// <returns>The button.</returns>
    /// <param name="icon">Icon.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="parent">Parent.</param>
    protected static GameObject CreateCloseButton(Sprite icon, ButtonInputHandler.InputEndDelegate callback, Transform parent) {
        GameObject backButton = BasicButton.CreateButton("Back-Button", icon, callback, parent, BasicButton.DEFAULT_PRIORITY, true);
        // A doubled collider gives the close button a bigger touch area than its sprite.
        backButton.GetComponent<BoxCollider>().size *= 2f;
        return backButton;
    }

    /// <summary>
    /// Creates a string for the scrollbar to show up
    /// </summary>
    /// <returns>The text.</returns>
    /// <param name="box">Box.</param>
    /// <param name="text">Text.</param>
    /// <param name="isMainMenu">If set to <c>true</c> is main menu.</param>
    protected static GameObject CreateScrollbarText(StretchBox box, float border, string text, bool isMainMenu, ModularInputHandler scrollInputHandler, Material color) {
        GameObject carrier = new GameObject("TextCarrier");
        carrier.transform.localPosition = Vector3.zero;
        float width = box.width - 2.0f * border;

        GameObject textObject = CreateText(text, color);
        float localFontSize = FONT_SIZE_TEXT;
        // The width is in unscaled text units, so it is divided by the font scale to give the
        // world width box.width minus the borders on both sides.
        textObject.GetComponent<CCText>().Width = width * (1.0f / localFontSize);
        textObject.transform.localScale = Vector3.one * localFontSize;
        textObject.transform.parent = carrier.transform;
        textObject.transform.localPosition = new Vector3(0f, 0f, 0);
        textObject.GetComponent<CCText>().mesh.RecalculateBounds();

        return carrier;
    }

    public static GameObject CreateText(string text, Material color) {
        GameObject textObject = new GameObject("TextBox");
        CCText cccursor = textObject.AddComponent<CCText>();

        // Make sure the text is aligned to left top since this is how it should look
        cccursor.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
        cccursor.VerticalAnchor = CCText.VerticalAnchorMode.Top;

        cccursor.Width = 10;
        cccursor.Font = BitmapManager.GetFont(color);
        cccursor.Alignment = CCText.AlignmentMode.Left;
        cccursor.Text = text;
        cccursor.GetComponent<Renderer>().sharedMaterial = color;
        cccursor.Color = Color.white;
        cccursor.LineHeight = 1.0f;

        return textObject;
    }

    public virtual void OnBackButtonPressed() {
        if (mOpened && !mClosed) {
            // Deferred to the end of the frame, likely so other input handlers finish the current
            // frame first; the custom callback runs before the close.
            Helper.CallAtEndOfFrame(() => {
                // If we have custom backbutton handling, perform it first
                if (this.backbuttonCallback != null) {
                    // this.backbuttonCallback invokes all methods registered to it
                    this.backbuttonCallback();
                }
                // perform closing anyway
                ClosePopup();
                }, this);
        }
    }

    protected bool mForceResourceDisplay = false;
    public void KeepResourceDisplay() {
        mForceResourceDisplay = true;
        GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
    }

    public int GetBackButtonPriority() {
        // Fixed priority for the back button, shared by all popups.
        return 5;
    }

    #region IBackButtonReceiver implementation

    /// <summary>
    /// Gets the default input handler.
    /// </summary>
    public InputHandler GetDefaultInputHandler() {
        return defaultInputHandler;
    }
    public Action GetCancelCallback() {
        return mCancelCallback;
    }

    #endregion

    /// <summary>
    /// Closes a popup.
    /// </summary>
    public abstract void ClosePopup();

}
