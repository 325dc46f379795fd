// Stand-in of the Unity engine: UnityEngine.SphereCollider. Its world radius is the radius times the
// largest scale of the object, as in Unity. Until radius or center is set, it fits the box of the
// object's renderer (radius 0.5 when there is none), as Unity does when the collider is added.
namespace UnityEngine
{
    public sealed class SphereCollider : Collider
    {
        private float? mRadius;
        private Vector3 mCenter;

        public float radius
        {
            get { Fit(); return mRadius.Value; }
            set { Fit(); mRadius = value; }
        }

        public Vector3 center
        {
            get { Fit(); return mCenter; }
            set { Fit(); mCenter = value; }
        }

        private void Fit()
        {
            if (mRadius.HasValue) return;
            Bounds? fit = RendererLocalBounds();
            if (!fit.HasValue)
            {
                mRadius = 0.5f;
                return;
            }
            Vector3 e = fit.Value.extents;
            mRadius = Mathf.Max(e.x, e.y, e.z);
            mCenter = fit.Value.center;
        }

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }

        internal override Bounds WorldBounds() { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc < 0f || b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            distance = -b - (float)System.Math.Sqrt(disc);
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }

        internal override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 offset = position - c;
            return offset.magnitude <= r ? position : c + offset.normalized * r;
        }
    }
}
