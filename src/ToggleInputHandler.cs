using UnityEngine;

/// <summary>
/// Input module of a Toggle: a tap on the toggle (finger or mouse let go over it), or A while the
/// gamepad highlight of a popup is on it, flips its value.
/// </summary>
public class ToggleInputHandler : IInputModule
{
	private Toggle mToggle;
	private InputHandler mHandler;

	protected override void Start()
	{
		base.Start();
		mToggle = GetComponent<Toggle>();
		mHandler = GetComponent<InputHandler>();
	}

	public override bool WantsToClaim()
	{
		return isActiveAndEnabled;
	}

	/// <summary>
	/// Toggles also work in the pause menu.
	/// </summary>
	public override bool ContinueOnPause()
	{
		return true;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		if (!justCleanUp && !Input.GetMouseButton(mouseBtn) && IsOverToggle(Input.mousePosition))
		{
			Flip();
			return true;
		}
		return false;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		if (!justCleanUp && t.phase == TouchPhase.Ended && IsOverToggle(t.position))
		{
			Flip();
			return true;
		}
		return false;
	}

	public override void HitControllerInput(int number)
	{
		Flip();
	}

	/// <summary>
	/// Sets the other value, which runs the toggle's callback.
	/// </summary>
	public void Flip()
	{
		if (mToggle == null)
		{
			mToggle = GetComponent<Toggle>();
		}
		if (mToggle != null)
		{
			mToggle.SetValue(!mToggle.GetValue());
		}
	}

	/// <summary>
	/// True if the ray through screenPosition hits one of the toggle's colliders.
	/// </summary>
	private bool IsOverToggle(Vector3 screenPosition)
	{
		Camera referenceCamera = mHandler != null ? mHandler.GetReferenceCamera() : Camera.main;
		Collider[] colliders = GetComponentsInChildren<Collider>();
		if (referenceCamera == null || colliders.Length == 0)
		{
			return true;
		}

		Ray ray = referenceCamera.ScreenPointToRay(screenPosition);
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i] != null && colliders[i].enabled && colliders[i].bounds.IntersectRay(ray))
			{
				return true;
			}
		}
		return false;
	}
}
