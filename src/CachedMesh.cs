using UnityEngine;

/// <summary>
/// A Mesh together with its own copies of the vertex, uv, uv2, color and triangle arrays.
/// Unity's Mesh getters hand out a fresh copy on every call; the generators that rebuild their
/// meshes each frame read these cached arrays instead, edit them in place and assign them back,
/// which passes them on to the mesh.
///
/// The arrays only ever grow: UpdateVertexAmount and UpdateTriangleAmount make them at least as
/// long as asked and keep them when fewer are needed, so an array can be longer than the current
/// shape. Callers fill the unused tail with zeros (degenerate triangles, vertices at the origin).
/// The per-vertex arrays (vertices, uv, uv2, colors) always have the same length.
/// </summary>
public class CachedMesh
{
	private Mesh mMesh;

	private Vector3[] mVertices = new Vector3[0];
	private Vector2[] mUv = new Vector2[0];
	private Vector2[] mUv2 = new Vector2[0];
	private Color[] mColors = new Color[0];
	private int[] mTriangles = new int[0];

	public CachedMesh(string name)
	{
		mMesh = new Mesh();
		mMesh.name = name;
	}

	public Mesh mesh
	{
		get { return mMesh; }
	}

	public Vector3[] vertices
	{
		get { return mVertices; }
		set
		{
			mVertices = value;
			mMesh.vertices = value;
		}
	}

	public Vector2[] uv
	{
		get { return mUv; }
		set
		{
			mUv = value;
			mMesh.uv = value;
		}
	}

	public Vector2[] uv2
	{
		get { return mUv2; }
		set
		{
			mUv2 = value;
			mMesh.uv2 = value;
		}
	}

	public Color[] colors
	{
		get { return mColors; }
		set
		{
			mColors = value;
			mMesh.colors = value;
		}
	}

	public int[] triangles
	{
		get { return mTriangles; }
		set
		{
			mTriangles = value;
			mMesh.triangles = value;
		}
	}

	/// <summary>
	/// Makes the per-vertex arrays hold at least amount entries. Growing keeps the old entries
	/// and hands the larger arrays to the mesh, so its vertex count and its uv and color counts
	/// stay equal; a smaller amount leaves everything as it is.
	/// </summary>
	public void UpdateVertexAmount(int amount)
	{
		if (amount <= mVertices.Length)
		{
			return;
		}

		System.Array.Resize(ref mVertices, amount);
		System.Array.Resize(ref mUv, amount);
		System.Array.Resize(ref mUv2, amount);
		System.Array.Resize(ref mColors, amount);

		mMesh.vertices = mVertices;
		mMesh.uv = mUv;
		mMesh.uv2 = mUv2;
		mMesh.colors = mColors;
	}

	/// <summary>
	/// Makes the triangle array hold at least amount indices. Growing keeps the old indices; the
	/// new ones are 0 (degenerate) until the caller fills them and assigns the array back.
	/// </summary>
	public void UpdateTriangleAmount(int amount)
	{
		if (amount <= mTriangles.Length)
		{
			return;
		}

		System.Array.Resize(ref mTriangles, amount);
		mMesh.triangles = mTriangles;
	}
}
