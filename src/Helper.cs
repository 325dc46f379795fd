using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small shared helpers: text creation, real-time waits, touches, camera projections, sound
/// anchors and sorting records.
/// </summary>
public static class Helper
{
    //===================================================================================
    // TEXT
    //===================================================================================
    /// <summary>
    /// Puts a CCText on the object, drawn with the material and its font, white, centred on the
    /// object (centre alignment and anchors) and laid out at once.
    /// </summary>
    public static CCText CreateText(GameObject textObject, Material material, string text)
    {
        CCText cctext = textObject.GetComponent<CCText>();
        if (cctext == null) cctext = textObject.AddComponent<CCText>();
        Renderer renderer = textObject.GetComponent<Renderer>();
        if (renderer != null) renderer.sharedMaterial = material;
        cctext.Font = BitmapManager.GetFont(material);
        cctext.Alignment = CCText.AlignmentMode.Center;
        cctext.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        cctext.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        cctext.Color = Color.white;
        cctext.LineHeight = 1f;
        cctext.Text = text;
        return cctext;
    }

    /// <summary>
    /// A copy of the text on textObject (same text, font and layout) drawn with another material
    /// beside it: a sibling with the same local rotation and scale, shifted by offset in the parent's
    /// units and pushed back by -z in depth (z 0: same depth). A color tints the copy; without one it
    /// stays white.
    /// </summary>
    public static GameObject CreateTextShadow(GameObject textObject, Material material, Vector2 offset, float z = 0f, Color? color = null)
    {
        CCText source = textObject.GetComponent<CCText>();
        GameObject shadow = new GameObject(textObject.name + "_Shadow");
        shadow.layer = textObject.layer;
        Transform t = textObject.transform;
        shadow.transform.parent = t.parent;
        shadow.transform.localRotation = t.localRotation;
        shadow.transform.localScale = t.localScale;
        shadow.transform.localPosition = t.localPosition + new Vector3(offset.x, offset.y, -z);

        CCText copy = shadow.AddComponent<CCText>();
        shadow.GetComponent<Renderer>().sharedMaterial = material;
        if (source != null)
        {
            copy.Font = source.Font != null ? source.Font : BitmapManager.GetFont(material);
            copy.Width = source.Width;
            copy.WordWrap = source.WordWrap;
            copy.LineHeight = source.LineHeight;
            copy.Alignment = source.Alignment;
            copy.HorizontalAnchor = source.HorizontalAnchor;
            copy.VerticalAnchor = source.VerticalAnchor;
            copy.Offset = source.Offset;
            copy.Text = source.Text;
        }
        else
        {
            copy.Font = BitmapManager.GetFont(material);
        }
        copy.Color = color.HasValue ? color.Value : Color.white;
        return shadow;
    }

    /// <summary>A copy of the text at the same place, drawn with the material, pushed back by -z.</summary>
    public static GameObject CreateTextBackground(GameObject textObject, Material material, float z)
    {
        GameObject background = CreateTextShadow(textObject, material, Vector2.zero, z, null);
        background.name = textObject.name + "_Background";
        return background;
    }

    //===================================================================================
    // TIME AND FRAMES
    //===================================================================================
    /// <summary>Waits the seconds of real time, whatever the time scale.</summary>
    public static IEnumerator WaitForRealSeconds(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }

    /// <summary>Calls the action at the end of the current frame, from a coroutine on host.</summary>
    public static void CallAtEndOfFrame(Action action, MonoBehaviour host)
    {
        if (action == null) return;
        MonoBehaviour runner = host != null && host.isActiveAndEnabled ? host : Runner;
        runner.StartCoroutine(EndOfFrame(action));
    }

    private static IEnumerator EndOfFrame(Action action)
    {
        yield return new WaitForEndOfFrame();
        action();
    }

    //===================================================================================
    // RANDOM
    //===================================================================================
    public static T Choose<T>(params T[] options)
    {
        if (options == null || options.Length == 0) return default(T);
        return options[UnityEngine.Random.Range(0, options.Length)];
    }

    //===================================================================================
    // INPUT AND PROJECTION
    //===================================================================================
    /// <summary>The current touch of the finger; false when that finger does not touch.</summary>
    public static bool GetTouchByFingerId(int fingerId, out Touch touch)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch candidate = Input.GetTouch(i);
            if (candidate.fingerId == fingerId)
            {
                touch = candidate;
                return true;
            }
        }
        touch = default(Touch);
        return false;
    }

    /// <summary>
    /// Where the screen position meets the plane at depth z, seen through the main camera.
    /// </summary>
    public static Vector3 ProjectScreenToWorldPositionWithFixedZ(Vector3 screenPosition, float z)
    {
        Camera camera = Camera.main;
        if (camera == null) return new Vector3(screenPosition.x, screenPosition.y, z);
        Ray ray = camera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f));
        if (Mathf.Abs(ray.direction.z) < 1e-6f)
        {
            return new Vector3(ray.origin.x, ray.origin.y, z);
        }
        float distance = (z - ray.origin.z) / ray.direction.z;
        Vector3 point = ray.origin + ray.direction * distance;
        point.z = z;
        return point;
    }

    /// <summary>The game world point (depth 0) under a screen position.</summary>
    public static Vector3 GetWorldPositionForScreenPosition(Vector3 screenPosition)
    {
        return ProjectScreenToWorldPositionWithFixedZ(screenPosition, 0f);
    }

    /// <summary>
    /// The four corners of the handler's highlighted area, seen through its camera, as points in
    /// front of the UI camera: lower left, upper left, upper right, lower right.
    /// </summary>
    public static Vector3[] CalculateCursorWorldPositionForInputHandler(InputHandler handler, Camera uiCamera)
    {
        Vector3[] corners = new Vector3[4];
        if (handler == null) return corners;

        Vector3 center = handler.GetHighlightedPosition();
        Vector3 half = handler.GetHighlightedSize() * 0.5f;
        corners[0] = new Vector3(center.x - half.x, center.y - half.y, center.z);
        corners[1] = new Vector3(center.x - half.x, center.y + half.y, center.z);
        corners[2] = new Vector3(center.x + half.x, center.y + half.y, center.z);
        corners[3] = new Vector3(center.x + half.x, center.y - half.y, center.z);

        Camera handlerCamera = handler.gameObject.layer == LayerMask.NameToLayer("UI") && GlobalGameObjects.UICamera != null
            ? GlobalGameObjects.UICamera
            : Camera.main;
        if (handlerCamera == null || uiCamera == null) return corners;

        float depth = uiCamera.nearClipPlane + 1f;
        for (int i = 0; i < corners.Length; i++)
        {
            Vector3 screen = handlerCamera.WorldToScreenPoint(corners[i]);
            corners[i] = uiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, depth));
        }
        return corners;
    }

    /// <summary>The scale of the transform in the world: its local scale times its parents'.</summary>
    public static Vector3 GetGlobalScaleForTransform(Transform transform)
    {
        Vector3 scale = Vector3.one;
        for (Transform t = transform; t != null; t = t.parent)
        {
            scale = Vector3.Scale(scale, t.localScale);
        }
        return scale;
    }

    //===================================================================================
    // PHYSICS
    //===================================================================================
    /// <summary>
    /// Looks for the top of the collider inside the horizontal span of a box (center ± extents.x),
    /// casting rays straight down from above both down to the box's bottom. When the highest point
    /// found is above point, point becomes it and the answer is true.
    /// </summary>
    public static bool GetHighestCollisionPoint(Collider collider, Vector3 center, Vector3 extents, ref Vector3 point)
    {
        if (collider == null) return false;
        const int SAMPLES = 5;
        float top = Mathf.Max(collider.bounds.max.y, center.y + extents.y) + 0.01f;
        float bottom = center.y - extents.y;
        float distance = top - bottom;
        if (distance <= 0f) return false;

        bool found = false;
        for (int i = 0; i < SAMPLES; i++)
        {
            float x = center.x - extents.x + 2f * extents.x * i / (SAMPLES - 1);
            Ray ray = new Ray(new Vector3(x, top, center.z), Vector3.down);
            RaycastHit hit;
            if (collider.Raycast(ray, out hit, distance) && hit.point.y > point.y)
            {
                point = hit.point;
                found = true;
            }
        }
        return found;
    }

    //===================================================================================
    // SOUND
    //===================================================================================
    private static GameObject sSoundRoot;

    /// <summary>Parent of the sound carriers of the scene's objects.</summary>
    public static Transform GetSoundRoot()
    {
        if (sSoundRoot == null) sSoundRoot = new GameObject("SoundRoot");
        return sSoundRoot.transform;
    }

    /// <summary>Plays the sound at the position now, or as soon as the game is no longer paused.</summary>
    public static void PlaySoundWhenUnpaused(Component target, string soundName, Vector3 position)
    {
        if (!IsGamePaused())
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3(soundName, position);
            return;
        }
        MonoBehaviour host = target as MonoBehaviour;
        MonoBehaviour runner = host != null && host.isActiveAndEnabled ? host : Runner;
        runner.StartCoroutine(PlayWhenUnpaused(soundName, position));
    }

    private static IEnumerator PlayWhenUnpaused(string soundName, Vector3 position)
    {
        while (IsGamePaused())
        {
            yield return null;
        }
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3(soundName, position);
    }

    private static bool IsGamePaused()
    {
        if (GlobalGameObjects.PauseHandler != null) return GlobalGameObjects.PauseHandler.IsPaused();
        return Time.timeScale <= 0f;
    }

    //===================================================================================
    // COROUTINE RUNNER
    //===================================================================================
    /// <summary>Hidden object that runs the helpers' coroutines when the caller cannot.</summary>
    public sealed class CoroutineRunner : MonoBehaviour { }

    private static CoroutineRunner sRunner;

    private static CoroutineRunner Runner
    {
        get
        {
            if (sRunner == null)
            {
                GameObject go = new GameObject("HelperCoroutines");
                UnityEngine.Object.DontDestroyOnLoad(go);
                sRunner = go.AddComponent<CoroutineRunner>();
            }
            return sRunner;
        }
    }

    //===================================================================================
    // SORTING RECORDS
    //===================================================================================
    /// <summary>A need ranked by a key; sorting puts the lowest key first.</summary>
    public class SortingHelper : IComparable<SortingHelper>
    {
        public int key;
        public FlockSheep.Needs value;

        public SortingHelper(int key, FlockSheep.Needs value)
        {
            this.key = key;
            this.value = value;
        }

        public int CompareTo(SortingHelper other)
        {
            return other == null ? 1 : key.CompareTo(other.key);
        }
    }

    /// <summary>An object with its squared distance to some point.</summary>
    public class ObjectWithSqrDistance<T>
    {
        public float distSqr;
        public T obj;

        public ObjectWithSqrDistance(float distSqr, T obj)
        {
            this.distSqr = distSqr;
            this.obj = obj;
        }
    }
}
