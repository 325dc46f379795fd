/*
 * Always wants to claim input and reports an input value of 1, at priority 11999, with a flat unit
 * box collider added at start.
 */
using UnityEngine;

public class ModalPlaneInputHandler : InputHandler 
{
	//WantsToClaim
	public override bool WantsToClaim ()
	{
		return true;
	}
	
	protected override float GetInputValue(Vector3 screenPosition)
	{
		return 1f;
	}
	
	protected override void Start ()
	{
		base.Start ();
		mPriority = 11999;
		BoxCollider self = gameObject.AddComponent<BoxCollider>();
		self.size = new Vector3(1, 1, 0);
	}
}
