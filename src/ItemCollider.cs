using UnityEngine;

/// <summary>
/// A collider of an item that sits on another object than the item itself (e.g. a grass patch's
/// blades, a trampoline's mat): whoever hits the collider finds the item through it.
/// </summary>
public class ItemCollider : MonoBehaviour
{
	public Item item;
}
