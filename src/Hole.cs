using UnityEngine;

/// <summary>
/// A flat overlay with a round hole in it, e.g. the dark overlay around a prop being placed: a
/// mesh in the x/y plane, clear inside innerRadius, fading to the color up to outerRadius and
/// solid from there out to a square of half-size extent.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Hole : MonoBehaviour
{
	private int mSegments;
	private float mInnerRadius;
	private float mOuterRadius;
	private float mExtent;
	private Color mColor;
	private Mesh mMesh;

	/// <summary>
	/// Creates the overlay object with a hole of segments corners.
	/// </summary>
	public static Hole Create(int segments, float innerRadius, float outerRadius, float extent, Color color, Material material)
	{
		GameObject holeObject = new GameObject("hole");
		Hole hole = holeObject.AddComponent<Hole>();
		hole.mSegments = Mathf.Max(3, segments);
		hole.mInnerRadius = Mathf.Max(0.0f, innerRadius);
		hole.mOuterRadius = Mathf.Max(hole.mInnerRadius, outerRadius);
		hole.mExtent = Mathf.Max(hole.mOuterRadius, extent);
		hole.mColor = color;
		hole.GetComponent<MeshRenderer>().sharedMaterial = material;
		hole.BuildMesh();
		return hole;
	}

	public float GetInnerRadius()
	{
		return mInnerRadius;
	}

	public float GetOuterRadius()
	{
		return mOuterRadius;
	}

	/// <summary>
	/// Three rings of vertices: the hole's edge (clear), the end of the fade and the square's
	/// border (the point of the square in the direction of the corner).
	/// </summary>
	private void BuildMesh()
	{
		int n = mSegments;
		Vector3[] vertices = new Vector3[n * 3];
		Color[] colors = new Color[n * 3];
		Vector2[] uv = new Vector2[n * 3];
		Color clear = mColor;
		clear.a = 0.0f;

		for (int i = 0; i < n; i++)
		{
			float angle = (float)i / n * Mathf.PI * 2.0f;
			Vector3 direction = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0.0f);
			// The ray from the centre meets the square's border at extent over the larger part.
			float toBorder = mExtent / Mathf.Max(Mathf.Abs(direction.x), Mathf.Abs(direction.y));

			vertices[i] = direction * mInnerRadius;
			vertices[n + i] = direction * mOuterRadius;
			vertices[2 * n + i] = direction * toBorder;
			colors[i] = clear;
			colors[n + i] = mColor;
			colors[2 * n + i] = mColor;
			for (int ring = 0; ring < 3; ring++)
			{
				Vector3 v = vertices[ring * n + i];
				uv[ring * n + i] = new Vector2(v.x / (2.0f * mExtent) + 0.5f, v.y / (2.0f * mExtent) + 0.5f);
			}
		}

		int[] triangles = new int[n * 2 * 6];
		int t = 0;
		for (int ring = 0; ring < 2; ring++)
		{
			for (int i = 0; i < n; i++)
			{
				int next = (i + 1) % n;
				int a = ring * n + i;
				int b = ring * n + next;
				int c = (ring + 1) * n + i;
				int d = (ring + 1) * n + next;
				triangles[t++] = a;
				triangles[t++] = c;
				triangles[t++] = b;
				triangles[t++] = b;
				triangles[t++] = c;
				triangles[t++] = d;
			}
		}

		mMesh = new Mesh();
		mMesh.name = "hole";
		mMesh.vertices = vertices;
		mMesh.colors = colors;
		mMesh.uv = uv;
		mMesh.triangles = triangles;
		mMesh.RecalculateBounds();
		GetComponent<MeshFilter>().sharedMesh = mMesh;
	}

	void OnDestroy()
	{
		if (mMesh != null)
		{
			Destroy(mMesh);
		}
	}
}
