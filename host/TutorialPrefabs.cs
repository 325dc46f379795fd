// What the tutorials need of the Pasture's prefabs (see Scenes.cs): a toy (swing, seesaw,
// trampoline) stands beyond the pasture's limits (where the farm's default save puts it) until the
// pasture grows over it (PastureLimitCheck), which unlocks it and starts its lesson. A flower
// glitters now and then and, tapped, gives petals (ItemSpawner), which the flower lesson teaches.
// Data only, as the prefab would hold it.
using UnityEngine;

public static partial class Scenes
{
	static partial void TutorialPrefabs()
	{
		foreach (string toy in new[] { "prefSwingDecay", "prefSeeSawDecay", "prefTrampolineDecay" })
			Add<PastureLimitCheck>(Resources.Load<GameObject>("AssetBundles/prefabs.hd_default/" + toy));
		for (int i = 1; i <= 2; i++)
		{
			GameObject flower = Resources.Load<GameObject>("AssetBundles/prefabs.hd_default/prefFlower_0" + i);
			GameObject tap = PrefabChild("InputCollider", flower, typeof(BoxCollider), typeof(InputCollider));
			tap.layer = LayerMask.NameToLayer("RaycastOnly");
			tap.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.4f);
			tap.GetComponent<InputCollider>().handler = Add<ModularInputHandler>(flower);
			Spawner(flower, ObjectPool.ObjectType.kDefaultResourcePetal, 1, 1);
		}
	}
}
