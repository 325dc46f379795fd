/*
 * Wool resource collectable; unlike the others it sets its type before base startup.
 */
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/CollectableObjects/WoolInputHandler")]
public class WoolInputHandler : ResourceInputHandler
{
    protected override void Start()
    {
		resourceType = Resource.Wool;
		base.Start();
    }
}
