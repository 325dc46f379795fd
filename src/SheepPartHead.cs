/*
 * Reports whether a world point lies inside this object's collider bounds, and returns false when
 * it has no collider.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class SheepPartHead : MonoBehaviour
{    
    public bool GetTouchAreaHit(Vector3 worldPos)
    {
        if (GetComponent<Collider>() == null)
        {
            return false;
        }

        return GetComponent<Collider>().bounds.Contains(worldPos);
    }
}
