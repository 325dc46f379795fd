/// <summary>
/// Implemented by components that ObjectPool sets back to their spawn state when an object is
/// returned to the pool.
/// </summary>
public interface IResetable
{
	void Reset();
}
