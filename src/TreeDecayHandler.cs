using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Wear of a fruit tree: a worn-out tree shows its broken model and gives no fruit (FruitTree
/// checks isDecayed) until it is rebuilt.
/// </summary>
public class TreeDecayHandler : DecayHandler
{
	protected override void OnDecayed()
	{
		MasterAudio.PlaySound3DAtVector3("ObjectDestroy", transform.position);
	}

	protected override void OnWillBeRemoved()
	{
	}
}
