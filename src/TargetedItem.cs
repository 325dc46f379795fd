/// <summary>
/// An item that a plan goes for.
/// </summary>
public class TargetedItem<T> where T : Item
{
	public T targetObject;

	public TargetedItem(T target)
	{
		targetObject = target;
	}
}
