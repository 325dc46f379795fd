// What the tutorials need of the Pasture's prefabs (see Scenes.cs): the swing stands beyond the
// pasture's limits until the pasture grows over it (PastureLimitCheck), which unlocks it and starts
// its lesson (SwingController). Data only, as the prefab would hold it.
using UnityEngine;

public static partial class Scenes
{
	static partial void TutorialPrefabs()
	{
		Add<PastureLimitCheck>(Resources.Load<GameObject>("AssetBundles/prefabs.hd_default/prefSwingDecay"));
	}
}
