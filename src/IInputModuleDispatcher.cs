using System.Collections.Generic;

/// <summary>
/// Input handler that forwards its input to the IInputModule components of its object. The
/// modules register themselves in their Start.
/// </summary>
public interface IInputModuleDispatcher
{
	List<IInputModule> GetModules();

	void AddInputModule(IInputModule module);

	void RemoveInputModule(IInputModule module);

	/// <summary>
	/// Sorts the modules by ascending priority again, e.g. after one changed its priority.
	/// </summary>
	void SortModules();
}
