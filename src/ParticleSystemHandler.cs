/*
 * Watches every particle system on this object and its children. When destroyOnFinish is set and
 * all of them have stopped, it destroys the object or returns it to ObjectPool under its type and
 * variant. As a poolable object it collects the systems when created and restarts them on each
 * activation.
 */
using UnityEngine;

public class ParticleSystemHandler : MonoBehaviour, IPoolable {

	/// <summary>
	/// If the particleSystem has no loop attribute, the object can be destroyed after reaching the last particle.
	/// </summary>
	public bool destroyOnFinish;

	[EnumHierarchy]
	public ObjectPool.ObjectType type;
	public int variant;

	private ParticleSystem[] mParticleSystems;

	private void Start() {
		GetParticleSystemComponent();
	}

	private void GetParticleSystemComponent() {
		// Called from both Start and OnCreated; the array covers this object and its children.
		mParticleSystems = GetComponentsInChildren<ParticleSystem>();		
		if (mParticleSystems == null) {
			Debug.LogWarning(name + ": ParticleSystemHandler is used without a particleSystem.\n" +
				"The gameObject gets destroyed");
			Destroy(gameObject);
		}
	}

	private void Update() {
		bool particleSystemsFinished = true;
		// The loop stops at the first system still running; with no systems, the object counts as
		// finished.
		for (int i=0; (i<mParticleSystems.Length) && particleSystemsFinished; i++) {
			particleSystemsFinished &= mParticleSystems[i].isStopped;
		}

		if (this.destroyOnFinish && particleSystemsFinished) {
			// kNone marks an object that is not pooled, so it is destroyed instead of pooled.
			if (type == ObjectPool.ObjectType.kNone) {
				Destroy(gameObject);
			} else {
				ObjectPool.GetInstance().PoolObject(gameObject, type, variant);
			}
		}
	}

	public void OnActivated()
	{
		for (int i=0; i<mParticleSystems.Length; i++)
		{
			// A tiny Simulate with its default restart resets each system before Play, so a reused
			// object starts its effect from the beginning.
			mParticleSystems[i].Simulate(0.0001f);
			mParticleSystems[i].Play();
		}
	}

	public void OnDeactivated()
	{
	}

	public void OnCreated()
	{
		GetParticleSystemComponent();
	}

	public int GetPoolPriority()
	{
		return 1;
	}

}
