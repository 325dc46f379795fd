using UnityEngine;

public class InputPreventer : InputHandler {

	public delegate void FallbackAction();

    public FallbackAction fallbackAction;
    public Renderer customRenderer;

    public override bool WantsToClaim() {
        return true;
    }

    public override bool ContinueOnPause() {
        return true;
    }

    private Popup mPopup;
    private Renderer[] mRenderers;

    protected override void Start() {
        base.Start();

        // Must stay below 12000, which the input system treats as 0.
        mPriority = 11999f;	//Make sure it is not mPriority 12000 which is actually 0, since this one doesn't implement the logic to remove itself

        gameObject.layer = LayerMask.NameToLayer("UI");

        BoxCollider collider = gameObject.AddComponent<BoxCollider>();

        float worldWidth = ScreenHelper.GetScreenWorldWidth();
        float worldHeight = ScreenHelper.GetScreenWorldHeight(true);
        // Twice the screen size, so the collider covers the whole screen from wherever the root is
        // centered.
        collider.size = new Vector3(worldWidth * 2f, worldHeight * 2f, 0.25f);
        collider.center = Vector3.zero;

        // Collected once in Start; renderers added later are not considered, unless customRenderer
        // is set.
        mRenderers = GetComponentsInChildren<Renderer>(true);

        mPopup = GetComponentInChildren<Popup>();
        if (mPopup == null) {
            Debug.Log("when using an input preventer, there needs to be a popup somewhere on that gameobject");
        }
    }

    protected override void MouseBegin(int mouseBtn) {
        if (CheckIfInputShouldBeHandled(Input.mousePosition)) {
            if (fallbackAction != null) {
                fallbackAction.Invoke();
            }
        }
    }

    protected override void TouchBegin(int fingerId) {
        Touch touch;
        if (Helper.GetTouchByFingerId(fingerId, out touch)) {
            if (CheckIfInputShouldBeHandled(touch.position)) {
                if (fallbackAction != null) {
                    fallbackAction.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Checks if input should be handled by the fallback, or if it was a click inside the popup
    /// </summary>
    /// <returns><c>true</c>, if input should be handled was checked, <c>false</c> otherwise.</returns>
    private bool CheckIfInputShouldBeHandled(Vector2 screenPosition) {
        //- Find the renderer with the biggest screensize
        float biggestSize = 0f;
        Bounds biggestBounds = new Bounds();

        //Shortcut for popups with an own renderer for the backdrop
        if (customRenderer != null) {
            biggestBounds = customRenderer.bounds;
        } else {
            for (int i = 0; i < mRenderers.Length; i++) {
                Renderer current = mRenderers[i];

                if (current != null) {
                    float size = current.bounds.size.x * current.bounds.size.y;
                    if (size > biggestSize) {
                        biggestSize = size;
                        biggestBounds = current.bounds;
                    }
                }
            }
        }

        Camera camera = GlobalGameObjects.UICamera;

        //- Retrieve the screen positions of the bounds and check, if they are in range
        Vector3 posRightTop = camera.WorldToScreenPoint(biggestBounds.center + new Vector3(biggestBounds.extents.x, biggestBounds.extents.y));
        Vector3 posLeftBottom = camera.WorldToScreenPoint(biggestBounds.center - new Vector3(biggestBounds.extents.x, biggestBounds.extents.y));

        bool cameXRange = screenPosition.x > posLeftBottom.x && screenPosition.x < posRightTop.x;
        bool cameYRange = screenPosition.y > posLeftBottom.y && screenPosition.y < posRightTop.y;

        // Taps during either animation never close the popup. mPopup is not checked for null here,
        // although Start only logs when it is missing.
        return !(cameXRange && cameYRange) && mPopup.CanProcessInputs();
    }
}
