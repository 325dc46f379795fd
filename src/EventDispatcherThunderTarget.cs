using System;
using UnityEngine;

/// <summary>
/// A thunder target that only tells its listeners about a strike, e.g. an easter egg that
/// cracks.
/// </summary>
public class EventDispatcherThunderTarget : ThunderTarget
{
	public event Action OnEvent;

	protected override void HitByThunder(int identifier)
	{
		if (OnEvent != null)
		{
			OnEvent();
		}
	}
}
