/*
 * Serializable data holders that pair sprite or object choices with a min-max value range, plus a
 * sprite paired with its collider mesh.
 */
using UnityEngine;

[System.Serializable]
public class SpriteRange {
	public SpriteWithColliderMesh[] availiableSprites;
	public float minValue = 0;
	public float maxValue = 0;
}

[System.Serializable]
public class ObjectRange {
	public GameObject[] availiableObjects;
	public float minValue = 0;
	public float maxValue = 0;
}

[System.Serializable]
public class SpriteWithColliderMesh {
	public Sprite sprite;
	public Mesh mesh;
}
