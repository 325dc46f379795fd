/*
 * Wood resource collectable: sets its resource type after base startup.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class WoodInputHandler : ResourceInputHandler
{
    protected override void Start()
    {
		base.Start();
		resourceType = Resource.Wood;
    }
}
