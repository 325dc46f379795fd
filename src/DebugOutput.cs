/*
 * Shows a frames-per-second counter at the bottom right of the UI camera view, hidden until
 * ToggleDisplay turns it on. Start builds the text object once. Each time the counter is shown, a
 * coroutine records one timestamp per frame, keeps only those from the last second and displays
 * how many remain. The coroutine stops once the text is hidden again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

[AddComponentMenu("CloudsAndSheep/Other/DebugOutput")]
public class DebugOutput : MonoBehaviour
{
    public CCFont textFont;
    public Material textMaterial;

    private CCText mFpsText;
    private List<float> frames;


    void Start() {
        frames = new List<float>();

        GameObject fpsText = new GameObject("FPS_Display");
        fpsText.layer = LayerMask.NameToLayer("UI");
        fpsText.transform.parent = transform;
        // Viewport x 0.995, y 0 is the bottom-right corner, and the depth is one unit past the
        // near clip plane so the text lies in front of the camera.
        fpsText.transform.position = GlobalGameObjects.UICamera.ViewportToWorldPoint(new Vector3(0.995f, 0, GlobalGameObjects.UICamera.nearClipPlane + 1f));

        mFpsText = Helper.CreateText(fpsText, textMaterial, "0 FPS");
        mFpsText.mesh.RecalculateBounds();

        // Scales the text so its mesh is 0.08 world units tall; this needs the bounds recalculated
        // just above.
        mFpsText.transform.localScale = Vector3.one * (0.08f / (mFpsText.mesh.bounds.size.y));
        mFpsText.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
        mFpsText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
        mFpsText.Alignment = CCText.AlignmentMode.Right;
        // The width is measured from the initial "0 FPS" text plus a 0.25 margin.
        mFpsText.Width = mFpsText.mesh.bounds.size.x + 0.25f;
        mFpsText.gameObject.SetActive(false);
    }
    
    private IEnumerator UpdateGUI() {
        // The loop ends on the first frame after the text is deactivated, so each show can safely
        // start a fresh coroutine.
        while (mFpsText.gameObject.activeSelf) {
            int oldFrameCount = frames.Count;

            frames.Add(Time.realtimeSinceStartup);
            // Dropping timestamps older than one second leaves the count equal to the frames of
            // the last second; for example, a steady 60 FPS keeps about 60 entries.
            frames = frames.Where(x => x > Time.realtimeSinceStartup - 1).ToList();

            var currentFrameCount = frames.Count;
            // The text is reassigned only when the count changes, so no new string is built on
            // frames where it stays the same.
            if (oldFrameCount != currentFrameCount) {
                mFpsText.Text = string.Format("{0} FPS", currentFrameCount);
            }

            yield return null;
        }
    }

    public void ToggleDisplay() {
        if (mFpsText.gameObject.activeSelf) {
            mFpsText.gameObject.SetActive(false);
            // Cleared so that re-enabling within a second starts counting from zero.
            frames.Clear();
        } else {
            mFpsText.gameObject.SetActive(true);
            StartCoroutine(UpdateGUI());
        }
    }
}
