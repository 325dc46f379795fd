/*
 * Wraps a GUILayout scroll view. Content drawn between Begin and End scrolls, the position
 * persists across frames in scrollPosition, and End can save the view's laid-out rect.
 */
using UnityEngine;

public class OnScreenScrollArea : OnScreenElement {

    public OnScreenScrollArea() {
		rect = new Rect();
	}

	public bool updateRect = false;
	public Rect rect;

    public Vector2 scrollPosition = Vector2.zero;

	
    public override void Draw() {

    }

    public void Begin() {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
    }

    public void End() {
        GUILayout.EndScrollView();
		if(updateRect) {
	        rect = GUILayoutUtility.GetLastRect();
		}
    }
}
