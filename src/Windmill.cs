/*
 * Spins its object about the local Z axis at a rate scaled by the cloud system's wind force.
 */
using UnityEngine;
using Cloud;

public class Windmill : MonoBehaviour {
 
    [SerializeField]
    CloudMaster mCloudMaster;

    [SerializeField]
    private float speed;

    void Update()
    {
        // Degrees per second equal speed times windForce, so speed 10 and force 2 give 20.
        transform.Rotate(0, 0, speed * mCloudMaster.windForce * Time.deltaTime);
    }
}
