/*
 * Each frame it marks its light mesh dirty, and when a sheep and a ColorZone are present, it tints
 * that sheep through the beam's light. On activation it plays its sound and schedules CleanUp 3.75
 * seconds later, which returns it to the pool.
 */
using UnityEngine;

using DarkTonic.MasterAudio;
public class ResurrectionBeam : MonoBehaviour, IPoolable 
{
	private LightMeshGenerator mGen;
	
	private ColorizableSheep colorSheep;
	private ColorZone cZone;

	public GameObject tombstoneFx;
	public GameObject sheep;

	public bool cancelCleanup;
	
	void Update() 
	{
		mGen.SetDirty();
		if (sheep != null && cZone != null) {
			if (colorSheep == null) {
				colorSheep = sheep.GetComponent<ColorizableSheep>();
			}
			
			if (!cZone.forceDefault) {
				// Light weight is 1 minus the clamped x scale: a scale of 0.25 gives 0.75, and a
				// scale of 1 or more gives 0.
				colorSheep.SetLight(gameObject, new Color(0.1f, 0.1f, 0.1f, 1.0f), 1.0f - Mathf.Clamp01(transform.localScale.x));
				colorSheep.UpdateColor(true);
			}
		}
	}
	
	private void CleanUp(){
		if(cancelCleanup)
			return;
		
		Destroy(tombstoneFx);
		
		ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kPropResurrection, 0, true);
	}
	
	public void OnActivated()
	{
		Invoke("CleanUp", 3.75f);
		MasterAudio.PlaySound3DAtVector3AndForget("ResurrectionBeam", transform.position, 1.0f, null, 0.5f, null);
		// Keeps the pooled beam out of save data.
		GetComponent<SaveGameObjectPool>().save = false;
	}
	
	
	public void OnDeactivated()
	{
		colorSheep = null;
		sheep = null;
		// Cleared before the direct CleanUp call below, so that call is not skipped.
		cancelCleanup = false;
		CancelInvoke("CleanUp");
		CleanUp();
	}
	
	public void OnCreated()
	{
		mGen = GetComponent<LightMeshGenerator>();
		cZone = GetComponent<ColorZone>();
	}

	public int GetPoolPriority ()
	{
		return 1;
	}
}
