// Stand-in of the Unity engine: UnityEngine.BoxCollider. The box is given in the object's own space
// and carried to the world by its transform. Until size or center is set, it fits the box of the
// object's renderer (a unit cube when there is none), as Unity does when the collider is added.
namespace UnityEngine
{
    public sealed class BoxCollider : Collider
    {
        private Vector3? mSize;
        private Vector3? mCenter;

        public Vector3 size
        {
            get { Fit(); return mSize.Value; }
            set { Fit(); mSize = value; }
        }

        public Vector3 center
        {
            get { Fit(); return mCenter.Value; }
            set { Fit(); mCenter = value; }
        }

        private void Fit()
        {
            if (mSize.HasValue) return;
            Bounds? fit = RendererLocalBounds();
            mSize = fit.HasValue ? fit.Value.size : Vector3.one;
            mCenter = fit.HasValue ? fit.Value.center : Vector3.zero;
        }

        internal override Bounds WorldBounds()
        {
            return Renderer.TransformBounds(new Bounds(center, size), transform.localToWorldMatrix);
        }

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            // As the physics engine does, the box is scaled to world size and tested in the space of the
            // object's position and rotation: a scale of zero on an axis gives a flat box, still hit.
            Matrix4x4 toLocal = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            Vector3 a = Vector3.Scale(center - size * 0.5f, transform.lossyScale), b = Vector3.Scale(center + size * 0.5f, transform.lossyScale);
            Vector3 lo = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
            Vector3 hi = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
            if (Inside(o, lo, hi)) return false;

            // Slab test in that space; the local direction keeps the world direction's length, so the
            // ray parameter is the world distance.
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int enterAxis = 0;
            float enterSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = Get(o, axis), da = Get(d, axis), la = Get(lo, axis), ha = Get(hi, axis);
                if (Mathf.Abs(da) < 1e-12f)
                {
                    if (oa < la || oa > ha) return false;
                    continue;
                }
                float t1 = (la - oa) / da, t2 = (ha - oa) / da;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tEnter) { tEnter = t1; enterAxis = axis; enterSign = sign; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            if (tEnter < 0f) return false;
            distance = tEnter;
            Vector3 localNormal = Vector3.zero;
            if (enterAxis == 0) localNormal.x = enterSign;
            else if (enterAxis == 1) localNormal.y = enterSign;
            else localNormal.z = enterSign;
            normal = (transform.rotation * localNormal).normalized;
            return true;
        }

        internal override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 p = transform.worldToLocalMatrix.MultiplyPoint3x4(position);
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            Vector3 clamped = new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
            return Inside(p, lo, hi) ? position : transform.localToWorldMatrix.MultiplyPoint3x4(clamped);
        }

        private static bool Inside(Vector3 p, Vector3 lo, Vector3 hi)
        {
            return p.x > lo.x && p.x < hi.x && p.y > lo.y && p.y < hi.y && p.z > lo.z && p.z < hi.z;
        }

        private static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    }
}
