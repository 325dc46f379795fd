using UnityEngine;

/// <summary>
/// Marks the trigger collider under a shadow and leads back to the shadow that owns it, so what
/// touches the collider can find the object casting the shadow.
/// </summary>
[AddComponentMenu("")]
public class ShadowObject : MonoBehaviour
{
	public ShadowMeshGenerator shadowCaster;
}
