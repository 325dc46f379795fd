using UnityEngine;

/// <summary>
/// A particle effect whose strength follows a value, e.g. the snow thrown up by a rolling
/// snowball or a sledge: each particle system emits in proportion to the value's size, from
/// nothing below minValue up to maxEmission at maxValue and above, and the effect faces the side
/// the value's sign points to. StopAndDestroy ends the emission and lets the effect go once its
/// last particles have died (back to the pool through its ParticleSystemHandler, else destroyed).
/// </summary>
public class ActivateParticlesByValue : MonoBehaviour
{
	public float minValue = 0.1f;
	public float maxValue = 5f;
	public float maxEmission = 30f;

	private ParticleSystem[] mParticleSystems;
	private bool mStopping;

	private void Awake()
	{
		mParticleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	private void OnEnable()
	{
		mStopping = false;
		ParticleSystemHandler handler = GetComponent<ParticleSystemHandler>();
		if (handler != null)
		{
			handler.destroyOnFinish = false;
		}
	}

	public void SetValue(float value)
	{
		if (mStopping || mParticleSystems == null)
		{
			return;
		}

		float size = Mathf.Abs(value);
		float emission = size < minValue ? 0f
			: maxEmission * Mathf.Clamp01((size - minValue) / Mathf.Max(maxValue - minValue, 0.0001f));

		Vector3 scale = transform.localScale;
		if (value != 0f && Mathf.Sign(scale.x) != Mathf.Sign(value))
		{
			scale.x = -scale.x;
			transform.localScale = scale;
		}

		for (int i = 0; i < mParticleSystems.Length; i++)
		{
			ParticleSystem.EmissionModule module = mParticleSystems[i].emission;
			module.rateOverTime = new ParticleSystem.MinMaxCurve(emission);
			if (emission > 0f && !mParticleSystems[i].isPlaying)
			{
				mParticleSystems[i].Play();
			}
		}
	}

	public void StopAndDestroy()
	{
		mStopping = true;
		if (mParticleSystems != null)
		{
			for (int i = 0; i < mParticleSystems.Length; i++)
			{
				mParticleSystems[i].Stop();
			}
		}

		ParticleSystemHandler handler = GetComponent<ParticleSystemHandler>();
		if (handler != null)
		{
			handler.destroyOnFinish = true;
		}
		else
		{
			Destroy(gameObject, 5f);
		}
	}
}
