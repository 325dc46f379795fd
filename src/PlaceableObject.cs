/*
 * Tracks a placed object's position, optionally frozen at a stored value, along with whether it
 * can be highlighted. Position is the saved value: setting it moves the transform and refreshes
 * every child shadow mesh. While a stored position is held, the getter reports it instead of the
 * live transform position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaceableObject : MonoBehaviour, Highlightable, IResetable, ISavegameSerializeable
{
	[SaveGameValue]
	public Vector3 Position
	{
		get
		{
			// While a stored position is held, saving and other readers see the stored position
			// even if the transform has since moved.
			return (!this.mUseStoredPosition) ? base.transform.position : this.mStoredPosition;
		}
		set
		{
			base.transform.position = value;
			ShadowMeshGenerator[] componentsInChildren = base.GetComponentsInChildren<ShadowMeshGenerator>();
			if (componentsInChildren != null && componentsInChildren.Length > 0)
			{
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					componentsInChildren[i].UpdatePosition();
				}
			}
		}
	}
	public void AdjustHeight()
	{
		// Snaps y to the terrain height at the current x and z, leaving both unchanged.
		float groundHeight = GlobalGameObjects.WorldGenerator.GetGroundHeight(base.transform.position);
		base.transform.position = new Vector3(base.transform.position.x, groundHeight, base.transform.position.z);
	}
	public int GetHighlightMask()
	{
		// Returns 0 while highlighting is disabled, so highlight handling sees no properties for
		// this object.
		return (!this.mEnableHighlight) ? 0 : HighlightProperties.HIGHLIGHT_PROPS;
	}
	public void OnLoad(List<Type> attributes)
	{
	}
	public void StoreCurrentPosition()
	{
		this.mUseStoredPosition = true;
		this.mStoredPosition = base.transform.position;
	}
	public void ReleaseStoredPosition()
	{
		this.mUseStoredPosition = false;
		this.mStoredPosition = Vector3.zero;
	}
	public void SetObjectHighlighting(bool active)
	{
		this.mEnableHighlight = active;
	}
	/// <summary>
	/// Highlighting is re-enabled on reset; the stored position is not cleared here.
	/// </summary>
	public void Reset()
	{
		this.mEnableHighlight = true;
	}
	private bool mUseStoredPosition;
	private Vector3 mStoredPosition = Vector3.zero;
	private bool mEnableHighlight = true;
}
