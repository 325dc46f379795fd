// Stand-in of the Unity engine: UnityEngine.Renderer (materials, world bounds, visibility to the
// enabled cameras; draws nothing).
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material mSharedMaterial;
        private bool mOwnsMaterial;

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        /// <summary>The material shared with every renderer that uses it.</summary>
        public Material sharedMaterial
        {
            get { return mSharedMaterial; }
            set { mSharedMaterial = value; mOwnsMaterial = false; }
        }

        /// <summary>
        /// This renderer's own material: on first read the shared material is copied, as Unity does, so
        /// that changing it changes this renderer only. A material set here becomes this one's own.
        /// </summary>
        public Material material
        {
            get
            {
                if (mSharedMaterial != null && !mOwnsMaterial)
                {
                    mSharedMaterial = new Material(mSharedMaterial) { name = mSharedMaterial.name + " (Instance)" };
                    mOwnsMaterial = true;
                }
                return mSharedMaterial;
            }
            set { mSharedMaterial = value; mOwnsMaterial = true; }
        }

        /// <summary>The world-space box around what this renderer draws (a point at the object when it draws nothing).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds? local = LocalBounds();
                return local.HasValue ? TransformBounds(local.Value, transform.localToWorldMatrix) : new Bounds(transform.position, Vector3.zero);
            }
        }

        /// <summary>Whether an enabled camera that draws this object's layer has the bounds in view.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                return Object.FindObjectsOfType<Camera>().Any(c => (c.cullingMask & (1 << gameObject.layer)) != 0 && c.Sees(b));
            }
        }

        /// <summary>The box in the object's own space; null when the renderer has nothing to draw.</summary>
        internal virtual Bounds? LocalBounds() { return null; }

        /// <summary>The axis-aligned box around a box carried through a transform matrix.</summary>
        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            Vector3 size = new Vector3(
                Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z) * 2f;
            return new Bounds(c, size);
        }
    }
}
