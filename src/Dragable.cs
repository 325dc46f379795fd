using UnityEngine;

/// <summary>
/// Input module that lets an object (e.g. a light) be dragged over the pasture: it follows the
/// finger, the mouse or the gamepad stick along the ground at its own height, kept inside the
/// world's bounds. A cloud is dragged along the sky's cloud layer instead, which rises with depth
/// (CloudSizeController.DragTo), so a cloud let go over another on the screen is over it in the
/// sky too. When a drag that moved the object ends, draggingSuccessfulCallback runs, so
/// things attached to the object can follow it to its new place.
/// </summary>
public class Dragable : IInputModule
{
	public delegate void DraggingSuccessfulCallback();

	public DraggingSuccessfulCallback draggingSuccessfulCallback;

	private bool mIsDragging = false;
	private bool mHasMoved = false;
	private Vector3 mGrabOffset = Vector3.zero;

	public override bool WantsToClaim()
	{
		return isActiveAndEnabled;
	}

	public bool IsDragging()
	{
		return mIsDragging;
	}

	//===================================================================================
	//INPUT
	//===================================================================================
	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			return BeginDrag(touch.position);
		}
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return UpdateDrag(touch.position);
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return EndDrag(justCleanUp);
	}

	public override bool MouseBegin(int mouseBtn)
	{
		return BeginDrag(Input.mousePosition);
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		return UpdateDrag(Input.mousePosition);
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return EndDrag(justCleanUp);
	}

	public override bool GamePadBegin(int index)
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return false;
		}
		return BeginDrag(camera.WorldToScreenPoint(transform.position));
	}

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		if (!mIsDragging || movement == Vector3.zero)
		{
			return mIsDragging;
		}
		Camera camera = Camera.main;
		return UpdateDrag(camera.WorldToScreenPoint(transform.position + mGrabOffset) + movement);
	}

	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		return EndDrag(justCleanUp);
	}

	//===================================================================================
	//DRAGGING
	//===================================================================================
	private bool BeginDrag(Vector3 screenPosition)
	{
		Vector3 groundPoint;
		if (!GetDragPoint(screenPosition, out groundPoint))
		{
			return false;
		}
		mIsDragging = true;
		mHasMoved = false;
		mGrabOffset = groundPoint - transform.position;
		mGrabOffset.y = 0.0f;
		return true;
	}

	private bool UpdateDrag(Vector3 screenPosition)
	{
		if (!mIsDragging)
		{
			return false;
		}
		Vector3 groundPoint;
		if (!GetDragPoint(screenPosition, out groundPoint))
		{
			return true;
		}

		Vector3 target = groundPoint - mGrabOffset;
		target.y = transform.position.y;
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		if (constraints != null)
		{
			target.x = Mathf.Clamp(target.x, constraints.worldMin.x, constraints.worldMax.x);
			target.z = Mathf.Clamp(target.z, constraints.worldMin.y, constraints.worldMax.y);
		}
		if (target != transform.position)
		{
			transform.position = target;
			mHasMoved = true;
			Cloud.CloudSizeController cloud = GetComponent<Cloud.CloudSizeController>();
			if (cloud != null)
			{
				cloud.DragTo(target);
			}
		}
		return true;
	}

	private bool EndDrag(bool justCleanUp)
	{
		if (!mIsDragging)
		{
			return false;
		}
		mIsDragging = false;
		if (mHasMoved && draggingSuccessfulCallback != null)
		{
			draggingSuccessfulCallback();
		}
		return true;
	}

	/// <summary>
	/// Where the ray through the screen position meets the horizontal plane at the object's
	/// height, or for a cloud the cloud layer, whose height rises by cloudLayerRisePerDepth.
	/// </summary>
	private bool GetDragPoint(Vector3 screenPosition, out Vector3 point)
	{
		point = Vector3.zero;
		Camera camera = Camera.main;
		if (camera == null)
		{
			return false;
		}
		Ray ray = camera.ScreenPointToRay(screenPosition);
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		bool cloud = constraints != null && GetComponent<Cloud.CloudSizeController>() != null;
		float rise = cloud ? constraints.cloudLayerRisePerDepth : 0f;
		float height = cloud ? constraints.cloudLayerHeight + (ray.origin.z - constraints.worldMin.y) * rise : transform.position.y;
		if (Mathf.Abs(ray.direction.y - ray.direction.z * rise) < 0.0001f)
		{
			return false;
		}
		float distance = (height - ray.origin.y) / (ray.direction.y - ray.direction.z * rise);
		if (distance < 0.0f)
		{
			return false;
		}
		point = ray.origin + ray.direction * distance;
		return true;
	}
}
