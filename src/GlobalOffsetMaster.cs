/*
 * Holds the x and y offset that GlobalOffset objects add at start, found through a cached static
 * lookup.
 */
using UnityEngine;

public class GlobalOffsetMaster : MonoBehaviour
{

	public float GlobalOffsetX = 0;
	public float GlobalOffsetY = 0;
	static GlobalOffsetMaster instance = null;

	public static GlobalOffsetMaster GetInstance ()
	{
		// The scene is searched only while nothing is cached.
		if(instance == null)
		{
			instance = FindObjectOfType<GlobalOffsetMaster>();
		}
		return instance;
	}

}
