using System;
using System.Collections.Generic;

/// <summary>
/// Marks a component whose attributed properties the save system writes and reads. OnLoad is
/// called after the component's values were read from a save, or for a new game with every
/// save attribute type, so the component can finish its setup.
/// </summary>
public interface ISavegameSerializeable
{
	void OnLoad(List<Type> attributes);
}
