/*
 * Caches prefabs loaded from Resources by path, preloading the listed paths after save-game
 * loading finishes, or at Start when no SaveGameManager exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabPreloader : MonoBehaviour {

	public string[] prefabPaths;
	private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	private void Start() {
		if (GlobalGameObjects.SaveGameManager != null) {
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += LoadPrefabs;
		} else {
			LoadPrefabs();
		}
	}

	private void LoadPrefabs() {
		for (int i=0; i<prefabPaths.Length; i++) {
			if (!prefabs.ContainsKey(prefabPaths[i])) {
				// Paths already cached are skipped, so duplicates or earlier GetPrefab calls load
				// only once.
				prefabs.Add(prefabPaths[i], Resources.Load<GameObject>(prefabPaths[i]) as GameObject);
			}
		}
	}

	public GameObject GetPrefab(string path) {
		if (!prefabs.ContainsKey(path)) {
			// Unknown paths load on demand; a path Resources cannot find is cached as null and
			// stays null.
			prefabs.Add(path, Resources.Load<GameObject>(path) as GameObject);
		}
		return prefabs[path];
	}
}
