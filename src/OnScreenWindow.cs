using UnityEngine;

/// <summary>
/// A debug window drawn by OnScreenWindowManager, which finds the windows among its children.
/// A window lays out its elements in DrawWindow and names the element that gets the gamepad
/// highlight when the window is selected (firstSelected); the manager keeps the highlight and
/// moves it along the elements' gamepad neighbours.
/// </summary>
public abstract class OnScreenWindow : MonoBehaviour {

    /// <summary>
    /// Position and size in GUI coordinates (pixels, y down from the top of the screen).
    /// </summary>
    public Rect rect = new Rect(20, 20, 200, 100);

    /// <summary>
    /// Element that gets the gamepad highlight when the window is selected.
    /// </summary>
    public OnScreenElement firstSelected;

    /// <summary>
    /// Whether the manager shows the window.
    /// </summary>
    public bool visible = false;

    public abstract string windowTitle { get; }

    protected abstract void DrawWindow();

    /// <summary>
    /// Called by the manager in its GUI pass for a visible window.
    /// </summary>
    public void Draw(int windowId) {
        DrawWindow();
    }

    /// <summary>
    /// True if the screen position (pixels, y up, as Input.mousePosition) lies on the window.
    /// </summary>
    public bool ContainsScreenPosition(Vector3 screenPosition) {
        Vector2 guiPosition = new Vector2(screenPosition.x, Screen.height - screenPosition.y);
        return rect.Contains(guiPosition);
    }
}
