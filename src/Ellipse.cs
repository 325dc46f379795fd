using UnityEngine;

/// <summary>
/// Builds flat ellipse meshes in the x/y plane, centred on the origin.
/// </summary>
public static class Ellipse
{
	/// <summary>
	/// Fills mesh with a triangle fan: one centre vertex and segments vertices on the rim, radius
	/// radiusX along x and radiusY along y. UVs map the ellipse's bounding box onto 0..1 and all
	/// vertices are white. Fewer than 3 segments are raised to 3.
	/// </summary>
	public static void CreateEllipse(int segments, float radiusX, float radiusY, ref CachedMesh mesh)
	{
		if (mesh == null)
		{
			mesh = new CachedMesh("Ellipse");
		}
		segments = Mathf.Max(segments, 3);

		int vertexCount = segments + 1;
		mesh.UpdateVertexAmount(vertexCount);
		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		Color[] colors = mesh.colors;

		vertices[0] = Vector3.zero;
		uvs[0] = new Vector2(0.5f, 0.5f);
		colors[0] = Color.white;

		for (int i = 0; i < segments; i++)
		{
			float angle = (float)i / segments * Mathf.PI * 2f;
			float cos = Mathf.Cos(angle);
			float sin = Mathf.Sin(angle);
			vertices[i + 1] = new Vector3(cos * radiusX, sin * radiusY, 0f);
			uvs[i + 1] = new Vector2(0.5f + cos * 0.5f, 0.5f + sin * 0.5f);
			colors[i + 1] = Color.white;
		}
		// Tail of a larger cached buffer: collapsed onto the centre.
		for (int i = vertexCount; i < vertices.Length; i++)
		{
			vertices[i] = Vector3.zero;
			uvs[i] = Vector2.zero;
			colors[i] = Color.white;
		}

		int triangleCount = segments * 3;
		mesh.UpdateTriangleAmount(triangleCount);
		int[] triangles = mesh.triangles;
		for (int i = 0; i < segments; i++)
		{
			// Clockwise seen from -z, the side the camera looks at.
			triangles[i * 3] = 0;
			triangles[i * 3 + 1] = (i + 1) % segments + 1;
			triangles[i * 3 + 2] = i + 1;
		}
		for (int i = triangleCount; i < triangles.Length; i++)
		{
			triangles[i] = 0;
		}

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.mesh.RecalculateBounds();
	}
}
