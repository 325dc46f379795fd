/// <summary>
/// Implemented by components of pooled objects. ObjectPool calls OnCreated once when it builds the
/// object, OnActivated each time it hands the object out and OnDeactivated when the object goes
/// back into the pool. GetPoolPriority orders the calls among the components of one object.
/// </summary>
public interface IPoolable
{
	void OnCreated();

	void OnActivated();

	void OnDeactivated();

	int GetPoolPriority();
}
