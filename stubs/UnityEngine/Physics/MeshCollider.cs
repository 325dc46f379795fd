// Stand-in of the Unity engine: UnityEngine.MeshCollider. The shape is the surface of the mesh's
// triangles carried to the world by the object's transform: rays hit the front faces only (the side
// their winding shows clockwise, as in Unity), and nearness is measured to the surface. Until a mesh
// is set, it takes the mesh of the object's MeshFilter, as Unity does when the collider is added.
using System;

namespace UnityEngine
{
    public sealed class MeshCollider : Collider
    {
        private Mesh mSharedMesh;
        private bool mMeshSet;

        public Mesh sharedMesh
        {
            get
            {
                // Until a mesh is set, the MeshFilter is read again on every call, so a later
                // change to the filter's mesh shows up here. Unity copies the filter's mesh only
                // once, when the collider is added.
                if (mMeshSet) return mSharedMesh;
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
            set { mSharedMesh = value; mMeshSet = true; }
        }

        internal override Bounds WorldBounds()
        {
            Vector3[] v = WorldVertices();
            if (v.Length == 0) return new Bounds(transform.position, Vector3.zero);
            Bounds b = new Bounds(v[0], Vector3.zero);
            foreach (Vector3 p in v) b.Encapsulate(p);
            return b;
        }

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            Mesh mesh = sharedMesh;
            if (mesh == null) return false;
            Vector3[] v = WorldVertices();
            int[] t = mesh.triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], b = v[t[i + 1]], c = v[t[i + 2]];
                Vector3 face = Vector3.Cross(b - a, c - a);
                if (Vector3.Dot(face, ray.direction) >= 0f) continue;  // back face or edge-on
                float hit;
                if (RayTriangle(ray, a, b, c, out hit) && hit < distance)
                {
                    distance = hit;
                    normal = face.normalized;
                }
            }
            return !float.IsPositiveInfinity(distance);
        }

        /// <summary>
        /// The result is always a point on the nearest triangle, even when position lies inside a
        /// closed mesh. Unity's Collider.ClosestPoint returns the input position itself for a point
        /// inside the collider.
        /// </summary>
        internal override Vector3 ClosestPoint(Vector3 position)
        {
            Mesh mesh = sharedMesh;
            if (mesh == null) return transform.position;
            Vector3[] v = WorldVertices();
            int[] t = mesh.triangles;
            Vector3 best = transform.position;
            float bestSqr = float.PositiveInfinity;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 p = ClosestPointOnTriangle(position, v[t[i]], v[t[i + 1]], v[t[i + 2]]);
                float sqr = (p - position).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    best = p;
                }
            }
            return best;
        }

        private Vector3[] WorldVertices()
        {
            Mesh mesh = sharedMesh;
            if (mesh == null) return new Vector3[0];
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] v = mesh.vertices;
            for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
            return v;
        }

        // Möller-Trumbore; distance along the unit-length direction.
        private static bool RayTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float distance)
        {
            distance = 0f;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f) return false;
            float inv = 1f / det;
            Vector3 s = ray.origin - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f) return false;
            Vector3 q = Vector3.Cross(s, e1);
            float w = Vector3.Dot(ray.direction, q) * inv;
            if (w < 0f || u + w > 1f) return false;
            distance = Vector3.Dot(e2, q) * inv;
            return distance >= 0f;
        }

        // From "Real-Time Collision Detection" (Ericson), 5.1.5.
        private static Vector3 ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f) return a;
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3) return b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6) return c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return b + (c - b) * ((d4 - d3) / (d4 - d3 + d5 - d6));
            float denom = 1f / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }
    }
}
