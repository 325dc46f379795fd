using UnityEngine;

/// <summary>
/// Put on an object whose collider belongs to an input handler somewhere else (a child collider,
/// an icon, a puddle's input object): a ray hitting this object's collider goes to handler, as if
/// it had hit the handler's own object (see InputMaster.GetHandlerFromInputCollider).
/// </summary>
public class InputCollider : MonoBehaviour
{
	public InputHandler handler;
}
