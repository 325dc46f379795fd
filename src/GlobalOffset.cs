/*
 * On start, shifts this object's x and y by the scene's shared offset and keeps z; without a
 * master the object stays where it is.
 */
using UnityEngine;

public class GlobalOffset : MonoBehaviour
{
	void Start()
	{
		GlobalOffsetMaster master = GlobalOffsetMaster.GetInstance();
		if(master != null)
		{
			transform.position = new Vector3 (transform.position.x + master.GlobalOffsetX, transform.position.y + master.GlobalOffsetY, transform.position.z);
		}
	}
}
