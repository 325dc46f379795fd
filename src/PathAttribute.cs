using UnityEngine;

/// <summary>
/// Use to specify the folder to load the resource from.
/// </summary>
public class PathAttribute : PropertyAttribute
{
	public string	path { get; private set; }
	
	/// <summary>
	/// The path is stored exactly as given, with no checking or normalising.
	/// </summary>
	public PathAttribute(string _path)
	{
		path = _path;
	}
}
