// Stand-in of the Unity engine: UnityEngine.Mesh and CombineInstance. The vertex data is kept as
// given; bounds, normals and combined meshes are computed for real. Nothing is uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] mVertices = new Vector3[0];
        private Vector3[] mNormals = new Vector3[0];
        private Vector2[] mUv = new Vector2[0];
        private Vector2[] mUv2 = new Vector2[0];
        private Color[] mColors = new Color[0];
        private int[] mTriangles = new int[0];

        public Mesh() { name = ""; }

        public Bounds bounds { get; set; }

        public int vertexCount { get { return mVertices.Length; } }

        /// <summary>
        /// A copy of the positions, as in Unity. A new count resizes the other vertex channels; positions
        /// fewer than the triangles use are refused with an error.
        /// </summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])mVertices.Clone(); }
            set
            {
                Vector3[] v = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                foreach (int index in mTriangles)
                {
                    if (index < v.Length) continue;
                    Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                    return;
                }
                if (v.Length != mVertices.Length)
                {
                    mNormals = Resized(mNormals, v.Length);
                    mUv = Resized(mUv, v.Length);
                    mUv2 = Resized(mUv2, v.Length);
                    mColors = Resized(mColors, v.Length);
                }
                mVertices = v;
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])mNormals.Clone(); }
            set { mNormals = Channel(value, mNormals, "normals"); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])mUv.Clone(); }
            set { mUv = Channel(value, mUv, "uv"); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])mUv2.Clone(); }
            set { mUv2 = Channel(value, mUv2, "uv2"); }
        }

        public Color[] colors
        {
            get { return (Color[])mColors.Clone(); }
            set { mColors = Channel(value, mColors, "colors"); }
        }

        /// <summary>Three vertex indices per triangle. Setting them recalculates the bounds, as in Unity.</summary>
        public int[] triangles
        {
            get { return (int[])mTriangles.Clone(); }
            set
            {
                int[] t = value == null ? new int[0] : (int[])value.Clone();
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int index in t)
                {
                    if (index >= 0 && index < mVertices.Length) continue;
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                mTriangles = t;
                RecalculateBounds();
            }
        }

        /// <summary>Empties every vertex channel and the triangles.</summary>
        public void Clear()
        {
            mVertices = new Vector3[0];
            mNormals = new Vector3[0];
            mUv = new Vector2[0];
            mUv2 = new Vector2[0];
            mColors = new Color[0];
            mTriangles = new int[0];
            bounds = new Bounds();
        }

        /// <summary>Makes the bounds the box around the vertices.</summary>
        public void RecalculateBounds()
        {
            if (mVertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 v in mVertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex's normal becomes the normalized sum of the normals of the triangles it belongs to.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[mVertices.Length];
            for (int i = 0; i + 2 < mTriangles.Length; i += 3)
            {
                int a = mTriangles[i], b = mTriangles[i + 1], c = mTriangles[i + 2];
                Vector3 face = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            mNormals = n;
        }

        /// <summary>
        /// Replaces this mesh with the given meshes put together, each moved by its transform when
        /// useMatrices is set. Sub-meshes are not kept apart here: every triangle goes into one list.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Vector2> uvs2 = new List<Vector2>();
            List<Color> cols = new List<Color>();
            List<int> tris = new List<int>();
            bool anyNormals = false, anyUv = false, anyUv2 = false, anyColors = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                anyNormals |= ci.mesh.mNormals.Length > 0;
                anyUv |= ci.mesh.mUv.Length > 0;
                anyUv2 |= ci.mesh.mUv2.Length > 0;
                anyColors |= ci.mesh.mColors.Length > 0;
            }
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = verts.Count;
                for (int i = 0; i < m.mVertices.Length; i++)
                {
                    verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.mVertices[i]) : m.mVertices[i]);
                    if (anyNormals)
                    {
                        Vector3 n = i < m.mNormals.Length ? m.mNormals[i] : Vector3.zero;
                        norms.Add(useMatrices ? ci.transform.MultiplyVector(n).normalized : n);
                    }
                    if (anyUv) uvs.Add(i < m.mUv.Length ? m.mUv[i] : Vector2.zero);
                    if (anyUv2) uvs2.Add(i < m.mUv2.Length ? m.mUv2[i] : Vector2.zero);
                    if (anyColors) cols.Add(i < m.mColors.Length ? m.mColors[i] : Color.white);
                }
                foreach (int t in m.mTriangles) tris.Add(t + offset);
            }
            Clear();
            mVertices = verts.ToArray();
            mNormals = norms.ToArray();
            mUv = uvs.ToArray();
            mUv2 = uvs2.ToArray();
            mColors = cols.ToArray();
            mTriangles = tris.ToArray();
            RecalculateBounds();
        }

        /// <summary>The array a vertex channel takes: the given one, or the current one when the counts differ.</summary>
        private T[] Channel<T>(T[] value, T[] current, string channel)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length != mVertices.Length)
            {
                Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return current;
            }
            return (T[])value.Clone();
        }

        private static T[] Resized<T>(T[] channel, int count)
        {
            if (channel.Length == 0) return channel;
            T[] r = (T[])channel.Clone();
            Array.Resize(ref r, count);
            return r;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
