/*
 * Draws a sprite as a square mesh of eight triangles fanning out from its centre, then shrinks
 * that fan to show a cooldown sweep. Init creates the mesh, filter and renderer, and
 * InitializeMesh builds ten default vertices and UVs for the current turn direction, caching them
 * per instance. UpdateMesh takes a progress value and drops the sections already swept. It slides
 * one vertex along the square's edge so the cut turns at an even angular rate, then reassigns the
 * mesh data. Init must run before the direction is set or UpdateMesh or EnableRenderer is called,
 * since all of them use the mesh or renderer it creates.
 */
using System.Linq;
using UnityEngine;

public class CooldownMeshGenerator : MonoBehaviour
{
	/// <summary>
	/// Cached vertex and UV rings, built once per instance when first needed; since they are
	/// rebuilt only when null or empty, later changes to radius or sprite don't reach them.
	/// </summary>
	private Vector3[] sDefaultPositionsClockwise = null;
	private Vector2[] sDefaultUvsClockwise = null;
	private Vector3[] sDefaultPositionsCounterClockwise = null;
	private Vector2[] sDefaultUvsCounterClockwise = null;

	public enum TurnDirection
	{
		DirectionCounterClockwise,
		DirectionClockwise
	}

	public Sprite sprite;
	public float radius = 0.5f;
	
	private Mesh mMesh;
	private MeshFilter mMeshFilter;
	private MeshRenderer mMeshRenderer;
	private TurnDirection _turnDirection;
	/// <summary>
	/// Setting the direction rebuilds the full mesh, so any sweep drawn before is reset to a full
	/// square.
	/// </summary>
	public TurnDirection mTurnDirection
	{
		set
		{
			_turnDirection = value;
			InitializeMesh();
		}
		get
		{
			return _turnDirection;
		}
	}
	
	private void OnDestroy()
	{
	}
	
	/// <summary>
	/// The given material, or a new Sprites/Default one, receives the sprite's texture as main
	/// texture and becomes the renderer's shared material.
	/// </summary>
	public void Init(Material _material = null)
	{
		mMesh = new Mesh();
		mMeshFilter = gameObject.AddComponent<MeshFilter>();
		mMeshFilter.mesh = mMesh;
		
		if (_material == null)
		{
			_material = new Material(Shader.Find("Sprites/Default"));
		}
		
		Material mat = _material;
		mat.mainTexture = sprite.texture;
		
		mMeshRenderer = gameObject.AddComponent<MeshRenderer>();
		mMeshRenderer.sharedMaterial = mat;

		InitializeMesh();
	}

	private void InitializeMesh()
	{
		if (mTurnDirection == TurnDirection.DirectionCounterClockwise)
		{
			if (sDefaultPositionsCounterClockwise == null || sDefaultPositionsCounterClockwise.Length == 0)
			{
				// Vertex 0 is the centre. Vertices 1 and 9 are both the top midpoint, so the ring
				// closes. In between, the ring visits each corner and edge midpoint of a square of
				// side 2 × radius, heading toward +x first in this set and toward −x in the
				// clockwise set.
				sDefaultPositionsCounterClockwise = new[]
				                                    {
				                                        Vector3.zero,
				                                        new Vector3(0, radius, 0),
				                                        new Vector3(radius, radius, 0),
				                                        new Vector3(radius, 0, 0),
				                                        new Vector3(radius, -radius, 0),
				                                        new Vector3(0, -radius, 0),
				                                        new Vector3(-radius, -radius, 0),
				                                        new Vector3(-radius, 0, 0),
				                                        new Vector3(-radius, radius, 0),
				                                        new Vector3(0, radius, 0)
				                                    };
			}

			if (sDefaultUvsCounterClockwise == null || sDefaultUvsCounterClockwise.Length == 0)
			{
				// UVs are the sprite's rect in normalized texture coordinates, so a sprite packed
				// into an atlas maps only its own region; e.g. a rect 64 wide starting at x 128 in
				// a 512-wide texture gives left 0.25 and right 0.375.
				float iconLeft = sprite.textureRect.xMin / sprite.texture.width;
				float iconRight = sprite.textureRect.xMax / sprite.texture.width;
				float iconBottom = sprite.textureRect.yMin / sprite.texture.height;
				float iconTop = sprite.textureRect.yMax / sprite.texture.height;
				
				float centerX = (iconLeft + iconRight) / 2.0f;
				float centerY = (iconBottom + iconTop) / 2.0f;
				
				// Each UV pairs with the vertex of the same index, mapping the sprite rect onto
				// the square.
				sDefaultUvsCounterClockwise = new[]
				                              {
				                                  new Vector2(centerX, centerY),
				                                  new Vector2(centerX, iconTop),
				                                  new Vector2(iconRight, iconTop),
				                                  new Vector2(iconRight, centerY),
				                                  new Vector2(iconRight, iconBottom),
				                                  new Vector2(centerX, iconBottom),
				                                  new Vector2(iconLeft, iconBottom),
				                                  new Vector2(iconLeft, centerY),
				                                  new Vector2(iconLeft, iconTop),
				                                  new Vector2(centerX, iconTop),
				                              };
			}
		}
		else
		{
			if (sDefaultPositionsClockwise == null || sDefaultPositionsClockwise.Length == 0)
			{
				sDefaultPositionsClockwise = new[]
				                             {
					                             Vector3.zero,
					                             new Vector3(0, radius, 0),
					                             new Vector3(-radius, radius, 0),
					                             new Vector3(-radius, 0, 0),
					                             new Vector3(-radius, -radius, 0),
					                             new Vector3(0, -radius, 0),
					                             new Vector3(radius, -radius, 0),
					                             new Vector3(radius, 0, 0),
					                             new Vector3(radius, radius, 0),
					                             new Vector3(0, radius, 0)
				                             };
			}

			if (sDefaultUvsClockwise == null || sDefaultUvsClockwise.Length == 0)
			{
				// uvs
				float iconLeft = sprite.textureRect.xMin / sprite.texture.width;
				float iconRight = sprite.textureRect.xMax / sprite.texture.width;
				float iconBottom = sprite.textureRect.yMin / sprite.texture.height;
				float iconTop = sprite.textureRect.yMax / sprite.texture.height;

				float centerX = (iconLeft + iconRight) / 2.0f;
				float centerY = (iconBottom + iconTop) / 2.0f;

				sDefaultUvsClockwise =  new[]
				                        {
					                        new Vector2(centerX, centerY),
					                        new Vector2(centerX, iconTop),
					                        new Vector2(iconLeft, iconTop),
					                        new Vector2(iconLeft, centerY),
					                        new Vector2(iconLeft, iconBottom),
					                        new Vector2(centerX, iconBottom),
					                        new Vector2(iconRight, iconBottom),
					                        new Vector2(iconRight, centerY),
					                        new Vector2(iconRight, iconTop),
					                        new Vector2(centerX, iconTop),
				                        };
			}
		}
		// The eight triangles (0, v, v+1) for v = 1..8 form the full fan: (0,1,2), (0,2,3) …
		// (0,8,9).
		int[] triangles = new int[24];
		int index = 0;
		int vertex = 1;
		while (index < triangles.Length)
		{
			triangles[index + 0] = 0;
			triangles[index + 1] = vertex + 0;
			triangles[index + 2] = vertex + 1;
			
			index += 3;
			vertex += 1;
		}

		// White vertex colours leave the texture untinted; UpdateMesh reads them back to change
		// alpha.
		Color[] colors = new Color[10];
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = Color.white;
		}
		mMesh.name = "Cooldown_Mesh";
		// ToArray hands the mesh a copy, so edits made later never touch the cached rings.
		mMesh.vertices = mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultPositionsCounterClockwise.ToArray() : sDefaultPositionsClockwise.ToArray();
		mMesh.uv = mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultUvsCounterClockwise.ToArray() : sDefaultUvsClockwise.ToArray();
		mMesh.colors = colors;
		mMesh.triangles = triangles;
		mMesh.RecalculateNormals();
	}

	/// <summary>
	/// value is the swept fraction: 0 or less draws the full square, exactly 1 leaves a single
	/// degenerate triangle, and above 1 clears the mesh. Each of the eight sections covers 45°.
	/// </summary>
	public void UpdateMesh(float value, float opacity = 1)
	{
		const float sectionSize = 12.5f / 100f;
		
		// The 1-based octant the sweep is in; e.g. value 0.3 gives ceil(2.4) = 3.
		int section = Mathf.CeilToInt(value * 8f);

		if(section <= 0)
		{
			section = 1;
			value = 0;
		}
		
		// Per-call copies of the cached rings; only one entry of each is changed below.
		Vector3[] positions = mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultPositionsCounterClockwise.ToArray() : sDefaultPositionsClockwise.ToArray();
		Vector2[] uvs = mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultUvsCounterClockwise.ToArray() : sDefaultUvsClockwise.ToArray();
		// mMesh.colors returns a copy, which is edited here and assigned back further down.
		Color[] vertexColors = mMesh.colors;

		if (opacity != 1.0f)
		{
			for (int i = vertexColors.Length - 1; i >= 0; --i)
			{
				vertexColors[i].a = (1.0f * opacity);
			}
		}

		mMesh.triangles = null; //Less garbage collection
		mMesh.colors = null; //Less garbage collection
		mMesh.uv = null; //Less garbage collection

		mMesh.vertices = null; //Less garbage collection (has to be nulled right before we assign it anyway!)
		
		// Section 9 or more means value went past 1; the data was already cleared above, so the
		// mesh is left with nothing to draw.
		if (section > 8)
		{
			// early out, so we auto clamp in here
			return;
		}

		int nextSection = section + 1;
		
		// These two lines reduce to inbetween = value × 8 − (section − 1), the progress inside the
		// current section: value 0.3 gives 2.4 − 2 = 0.4.
		float asFloat = 1f - sectionSize * section;
		float inbetween = 1.0f - (1f - value - asFloat) / sectionSize;

		// The angle swept inside the section, in degrees: 0.4 gives 18°.
		float radians = 45f * (inbetween);
		
		// Odd sections run from an edge midpoint to a corner, so the cut meets the edge tan(angle)
		// of a half-edge from the midpoint (tan 18° ≈ 0.325). Even sections run from a corner, so
		// the distance is measured back from the next midpoint as 1 − tan(45° − angle). Both make
		// the cut turn at a constant rate rather than move evenly along the edge.
		if (section % 2 != 0)
		{
			inbetween = Mathf.Tan(radians * Mathf.Deg2Rad);
		}
		else
		{
			inbetween = 1 - Mathf.Tan((45-radians) * Mathf.Deg2Rad);
		}

		// In the counter-clockwise set with value 0.3, this lerps from (r, 0) toward (r, −r) by
		// 0.325, giving (r, −0.325r), which lies 108° = 0.3 × 360° round from the top.
		Vector3 newPosition = Vector3.Lerp(mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultPositionsCounterClockwise[section] : sDefaultPositionsClockwise[section],
									       mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultPositionsCounterClockwise[nextSection] : sDefaultPositionsClockwise[nextSection],
		                                   inbetween);

		positions[section] = newPosition;

		// The moved vertex's UV is interpolated the same way, so the texture stays put while the
		// edge moves.
		Vector2 newUvs = Vector2.Lerp(mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultUvsCounterClockwise[section] : sDefaultUvsClockwise[section],
			                          mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultUvsCounterClockwise[nextSection] : sDefaultUvsClockwise[nextSection],
		                              inbetween);

		uvs[section] = newUvs;
		
		// Keeps the 9 − section triangles from the moved vertex onward; section 3 leaves six:
		// (0,3,4) … (0,8,9).
		int[] triangles = new int[(9 - section) * 3];
		int index = 0;
		int vertex = section;
		while (index < triangles.Length)
		{
			triangles[index + 0] = 0;
			triangles[index + 1] = vertex + 0;
			triangles[index + 2] = vertex + 1;

			index += 3;
			vertex += 1;
		}

		mMesh.vertices = positions; //Less garbage collection (has to be set right before we assign it!)
		mMesh.uv = uvs; //Less garbage collection
		mMesh.colors = vertexColors; //Less garbage collection
		mMesh.triangles = triangles; //Less garbage collection
		mMesh.RecalculateNormals();
	}

	/// <summary>
	/// Needs Init to have created the renderer.
	/// </summary>
	public void EnableRenderer(bool enable)
	{
		mMeshRenderer.enabled = enable;
	}
}
