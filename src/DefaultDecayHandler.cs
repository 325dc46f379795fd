/*
 * On decay, plays the destroy sound at the object's position and resets any ItemSpawner; it does
 * nothing before removal.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class DefaultDecayHandler : DecayHandler
{
    protected override void OnDecayed()
    {
        MasterAudio.PlaySound3DAtVector3("ObjectDestroy",transform.position);
		ItemSpawner itemSpawner = GetComponent<ItemSpawner>();
		if(itemSpawner != null)
		{
			itemSpawner.Reset();
		}
	}

    protected override void OnWillBeRemoved()
    {
    }
}
