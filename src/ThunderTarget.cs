using UnityEngine;

/// <summary>
/// Something a thunder cloud's lightning can strike. A cloud calls Strike with the strike's
/// identifier; a disabled target is not struck. Subclasses react in HitByThunder (a sheep is
/// flashed, an egg cracks); whoever wants to know about strikes (a campfire's or a stove's wear)
/// listens to lightningHitCallback.
/// </summary>
public class ThunderTarget : MonoBehaviour
{
	public delegate void LightningHitCallback();

	public LightningHitCallback lightningHitCallback;

	/// <summary>
	/// Identifier of the last strike that hit this target.
	/// </summary>
	protected int mLastLightningIdentifier = -1;

	public virtual void Start()
	{
	}

	/// <summary>
	/// True when the target plays its own animation for a strike, so the cloud draws no extra
	/// effect on it.
	/// </summary>
	public virtual bool HasAnimation()
	{
		return false;
	}

	/// <summary>
	/// Strikes this target. Returns false when the target is disabled and was not struck.
	/// </summary>
	public bool Strike(int identifier)
	{
		if (!isActiveAndEnabled)
		{
			return false;
		}
		mLastLightningIdentifier = identifier;
		HitByThunder(identifier);
		if (lightningHitCallback != null)
		{
			lightningHitCallback();
		}
		return true;
	}

	protected virtual void HitByThunder(int identifier)
	{
	}
}
