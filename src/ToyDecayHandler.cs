using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Wear of a toy (swing, sledge, seesaw, trampoline). Besides the single use of the base class, a
/// ride can be charged by its length: OnObjectUse(uses) takes durabilityUsePerActivation times
/// uses, so a long ride wears the toy more than a short one.
/// </summary>
public class ToyDecayHandler : DecayHandler
{
	public void OnObjectUse(float uses)
	{
		if (uses <= 0f)
		{
			return;
		}
		decayValue -= durabilityUsePerActivation * uses;
		ShowDecayBar(5f);
	}

	protected override void OnDecayed()
	{
		MasterAudio.PlaySound3DAtVector3("ObjectDestroy", transform.position);
	}

	protected override void OnWillBeRemoved()
	{
	}
}
