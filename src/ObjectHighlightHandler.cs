/*
 * Keeps a list of highlight requesters and, each frame, picks for each one the nearest active
 * input handler whose Highlightable mask matches the request. The pick is stored per requester,
 * and a four-sprite cursor is placed around it. Requesters and cursor objects are matched by list
 * index. Cursors are created only when requesters outnumber them and are never destroyed, so later
 * requesters reuse them. Init is lazy and idempotent, so the public methods work even before
 * Start. Depending on the request's properties, the search runs in screen space (pixels) or in
 * world space (units).
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ObjectHighlightHandler : MonoBehaviour {

	List<IHighlightRequester> mHighlightRequesters;
	List<GameObject> mHighlightCursors;
	bool mIsInitialized = false;

	Camera mUiCamera;

	private Dictionary<IHighlightRequester, InputHandler> mHighlightedObjects;

	public float maxDistanceToObject {
		get {
			// The pixel radius scales with screen density, so a density scale of 2 allows 500
			// pixels.
			return ScreenData.densityScale * 250f;
		}
	}

	public void AddHighlightRequester( IHighlightRequester hr ) {
		// Init runs here because requesters may register before this component's Start.
		Init();
		if (mHighlightRequesters.Contains(hr)) {
			return;
		}
		mHighlightRequesters.Add(hr);
		// The cursor list only grows, so a later requester takes over a cursor that was left by a
		// removed one.
		if (mHighlightRequesters.Count > mHighlightCursors.Count) {
			mHighlightCursors.Add(CreateHighlightCursor());
		}
		// The entry starts with no highlighted object until the next Update fills it.
		mHighlightedObjects.Add (hr, null);
	}

	public void RemoveHighlightRequester( IHighlightRequester hr ) {
		Init();
		if (mHighlightRequesters.Remove(hr)) {
			// Removing a requester hides every cursor, and Update turns the ones still in use back
			// on in the next frame.
			for (int i=0; i<mHighlightCursors.Count; i++) {
				mHighlightCursors[i].SetActive(false);
			}
		}
		mHighlightedObjects.Remove (hr);
	}

	void Start () {
		Init();
	}

	void Init() {
		if (!mIsInitialized) {
			mIsInitialized = true;
			mUiCamera = GlobalGameObjects.UICamera;
			mHighlightRequesters = new List<IHighlightRequester>();
			mHighlightCursors = new List<GameObject>();
			mHighlightedObjects = new Dictionary<IHighlightRequester, InputHandler>();
		}
	}

	void Update () {
		if (mHighlightRequesters.Count == 0) {
			return ;
		}
	
		for (int i=0; i<mHighlightRequesters.Count; i++) {
			// Decrementing i keeps the loop on the element that shifted into this slot.
			if (mHighlightRequesters[i].IsNull()) {
				mHighlightRequesters.RemoveAt(i);
				i--;
				continue;
			}

			HighlightProperties properties = mHighlightRequesters[i].GetHighlightProperties();

			InputHandler closestInputHandler = null;

			if (properties.useScreenSpace) {
				closestInputHandler = FindClosestInputHandlerScreenSpace(GlobalGameObjects.InputMaster.CurrentlyActiveInputHandlers, properties);
			} else {
				closestInputHandler = FindClosestInputHandlerWorldSpace(GlobalGameObjects.InputMaster.CurrentlyActiveInputHandlers, properties);
			}

			// The previous pick is kept to detect when the highlighted object changes.
			InputHandler oldHighlighted = mHighlightedObjects[mHighlightRequesters[i]];
			mHighlightedObjects[mHighlightRequesters[i]] = closestInputHandler;

			// Game pad hints are refreshed only for cursor requesters, and only when their
			// highlight target changes.
			CursorInputHandler cih = mHighlightRequesters[i] as CursorInputHandler;
			if (cih != null && oldHighlighted != closestInputHandler) {
				cih.GetGamePad().UpdateGamePadHints();
			}

			if (closestInputHandler == null) {
				mHighlightCursors[i].SetActive(false);
			} else {
				mHighlightCursors[i].SetActive(true);
				SetCursorPositions(closestInputHandler, i);
			}
		}
	}

	InputHandler FindClosestInputHandlerScreenSpace( List<InputHandler> currentlyActiveInputHandlers, HighlightProperties properties) {
		float minDistance = float.MaxValue;
		InputHandler closest = null;

		float maxDistance = maxDistanceToObject;

		Camera mainCam = Camera.main;
		int layerId = LayerMask.NameToLayer("UI");

		for (int j=0; j<currentlyActiveInputHandlers.Count; j++) {
			InputHandler ih = currentlyActiveInputHandlers[j];

			if (ih == null || !ih.WantsToClaim()) {
				continue;
			}

			if (!ih.isActiveAndEnabled) { // don't highlight objects that can currently not be used
				continue;
			}

			if (properties.highlightRequester == ih.gameObject) {
				continue;
			}

			Camera cam = (ih.gameObject.layer == layerId) ? mUiCamera : mainCam;

			// Squared distances are compared, so with a density scale of 1 the limit is 250
			// squared, which is 62500.
			float distance = (properties.position - cam.WorldToScreenPoint(ih.transform.position + ih.averageColliderCenter)).sqrMagnitude;
			if (distance > maxDistance * maxDistance) {
				continue;
			}
			// The cheap distance tests come before the component search in
			// ColliderIsValidForRequest.
			if (distance >= minDistance) {
				continue;
			}
			if (!ColliderIsValidForRequest(ih, properties)) {
				continue;
			}
			if (!ih.enabled) {
				continue;
			}

			closest = ih;
			minDistance = distance;
		}

		return closest;
	}

	InputHandler FindClosestInputHandlerWorldSpace( List<InputHandler> currentlyActiveInputHandlers, HighlightProperties properties) {
		float minDistance = float.MaxValue;
		InputHandler closest = null;

		// World-space matches must lie within 2 units, compared squared as 4, measured from the
		// handler's transform and not its collider center.
		float maxDistance = 2f;

		for (int j=0; j<currentlyActiveInputHandlers.Count; j++) {
			InputHandler ih = currentlyActiveInputHandlers[j];
			
			if (ih == null || !ih.WantsToClaim()) {
				continue;
			}
			if (properties.highlightRequester == ih.gameObject) {
				continue;
			}

			float distance = (properties.position - ih.transform.position).sqrMagnitude;
			if (distance > maxDistance * maxDistance) {
				continue;
			}
			if (distance >= minDistance) {
				continue;
			}
			if (!ColliderIsValidForRequest(ih, properties)) {
				continue;
			}
			
			closest = ih;
			minDistance = distance;
		}
		
		return closest;
	}

	bool ColliderIsValidForRequest(InputHandler handler, HighlightProperties properties) {
		// A handler qualifies if any Highlightable in its children shares a bit with the request
		// mask; for example, 0b0100 and 0b0110 share 4.
		Highlightable[] highlightables = handler.GetComponentsInChildren<MonoBehaviour>().Where(x => x is Highlightable).Select(x => x as Highlightable).ToArray();
		foreach (Highlightable hlc in highlightables) {
			if ((hlc.GetHighlightMask() & properties.bitmask) > 0) {
				return true;
			}
		}
		return false;
	}

	void SetCursorPositions(InputHandler closestInputHandler, int cursorIndex) {
		Color color = Color.white;
		// The corner order is remapped so sprites 0 to 3 take corners 0, 3, 2 and 1, which needs
		// at least four SpriteRenderers under the cursor.
		Vector3[] canvasCoords = Helper.CalculateCursorWorldPositionForInputHandler( closestInputHandler, mUiCamera );

		SpriteRenderer[] cursors = mHighlightCursors[cursorIndex].GetComponentsInChildren<SpriteRenderer>();
		cursors[0].transform.position = canvasCoords[0];
		cursors[0].color = color;
		cursors[1].transform.position = canvasCoords[3];
		cursors[1].color = color;
		cursors[2].transform.position = canvasCoords[2];
		cursors[2].color = color;
		cursors[3].transform.position = canvasCoords[1];
		cursors[3].color = color;
	}

	GameObject CreateHighlightCursor() {
		GameObject parent = new GameObject("Highlighting");
		// The holder is parented to the UI camera, so the cursor moves with it.
		parent.transform.parent = mUiCamera.transform;
		parent.transform.localPosition = Vector3.zero;

		GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/HighlightCursor");
		GameObject cursor = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		cursor.transform.parent = parent.transform;
		cursor.transform.localPosition = Vector3.zero;
		cursor.name = "HighlightingCursor_" + mHighlightRequesters.Count.ToString();

		return cursor;
	}

	public InputHandler GetHighlightedObject( IHighlightRequester requester ) {
		Init();
		// Unknown requesters get null instead of a dictionary exception.
		if (mHighlightedObjects.Keys.Contains(requester)) {
			return mHighlightedObjects[requester];
		}
		return null;
	}
}
