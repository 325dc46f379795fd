/*
 * Lets a button inside a scroll area pass presses on to that area, so a drag that starts on the
 * button scrolls the content. Presses outside the area's on-screen bounds return true without
 * claiming anything.
 */
using UnityEngine;

public class ScrollableButton : IInputModule
{
	public ScrollAreaModule scrollArea = null;
	
	protected override void Init()
	{
		base.Init();
		// Raises the priority to at least 350 and keeps it if it is already higher.
		priority = Mathf.Max(priority, 350);
	}
	
	public override bool WantsToClaim()
	{
		return true;	
	}
	
	public override bool MouseBegin(int mouseBtn)
	{
		if (scrollArea != null)
		{
			if (!scrollArea.IsValidInputPosition(Input.mousePosition))
			{
				return true;
			}
			scrollArea.ClaimMouse(mouseBtn);
		}
		return false;
	}
	
	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		if (scrollArea != null)
		{
			scrollArea.ReleaseMouse(mouseBtn);
		}
		return false;
	}
	
	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (scrollArea != null && Helper.GetTouchByFingerId(fingerId, out touch))
		{
			if (!scrollArea.IsValidInputPosition(touch.position))
			{
				return true;
			}
			scrollArea.ClaimTouch(touch);
		}
		return false;
	}
	
	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		if (scrollArea != null)
		{
			scrollArea.ReleaseTouch(fingerId);
		}
		return false;
	}
}
