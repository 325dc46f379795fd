/*
 * Petal resource collectable: sets its resource type after base startup.
 */
using UnityEngine;

public class PetalInputHandler : ResourceInputHandler
{
    protected override void Start()
    {
		base.Start();
		resourceType = Resource.Petal;
    }

}
