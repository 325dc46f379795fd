// Stand-in of the Unity engine: UnityEngine.Camera and CameraClearFlags. The projection between world,
// viewport and screen is computed for real, orthographic or perspective, from the camera's position and
// rotation (not its scale, as in Unity), its size or field of view, its viewport rect and
// Screen.width/height (or the target texture's size). It renders nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in StandIn.LiveObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponents<Camera>().FirstOrDefault(x => x.enabled);
                    if (c != null) return c;
                }
                return null;
            }
        }

        /// <summary>The enabled cameras of active objects, by depth.</summary>
        public static Camera[] allCameras
        {
            get { return Object.FindObjectsOfType<Camera>().OrderBy(c => c.depth).ToArray(); }
        }

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        /// <summary>The vertical field of view in degrees, for a perspective camera.</summary>
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        public RenderTexture targetTexture { get; set; }

        /// <summary>Where on the screen the camera draws, in parts of the screen (0 to 1).</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>Where the camera draws, in pixels of the screen or of the target texture.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                float x0 = Mathf.Clamp01(r.xMin), x1 = Mathf.Clamp01(r.xMax);
                float y0 = Mathf.Clamp01(r.yMin), y1 = Mathf.Clamp01(r.yMax);
                return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
            }
        }

        public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }

        public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }

        /// <summary>Width over height of the view.</summary>
        public float aspect
        {
            get
            {
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
        }

        /// <summary>Draws nothing here.</summary>
        public void Render() { }

        // ---- projection ----
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToCameraSpace(position);
            Vector2 half = HalfExtent(local.z);
            return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtent(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        /// <summary>The point in pixels; z is the distance in front of the camera along its view direction.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        /// <summary>The world point under the pixel at z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>The ray from the near plane through the pixel (z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        /// <summary>Whether any of the box lies in the view between the clip planes.</summary>
        internal bool Sees(Bounds b)
        {
            Vector3 lo = b.min, hi = b.max;
            List<Vector3> corners = new List<Vector3>();
            for (int i = 0; i < 8; i++)
                corners.Add(ToCameraSpace(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
            if (corners.All(c => c.z < nearClipPlane) || corners.All(c => c.z > farClipPlane)) return false;
            if (!orthographic && corners.Any(c => c.z <= 0f)) return true;
            List<Vector2> view = corners.Select(c => { Vector2 h = HalfExtent(c.z); return new Vector2(c.x / h.x, c.y / h.y); }).ToList();
            return !(view.All(v => v.x < -1f) || view.All(v => v.x > 1f) || view.All(v => v.y < -1f) || view.All(v => v.y > 1f));
        }

        private Vector3 ToCameraSpace(Vector3 world)
        {
            return Quaternion.Inverse(transform.rotation) * (world - transform.position);
        }

        /// <summary>Half the width and height of the view at the given distance in front of the camera.</summary>
        private Vector2 HalfExtent(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }
    }
}
