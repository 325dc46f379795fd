using UnityEngine;

/// <summary>
/// Use to fill an InConfigSelection list with a folder's contents
/// </summary>
public class FolderContentsAttribute : PropertyAttribute
{
	public string	folder { get; private set; }
	public bool		includeSubDirectories { get; private set; }
	public string[]	extensions { get; private set; }
	
	/// <summary>
	/// Extensions are optional. If none are passed, the extensions array is empty rather than null.
	/// </summary>
	public FolderContentsAttribute(string _folder, bool _includeSubDirectories, params string[] _extensions)
	{
		folder = _folder;
		includeSubDirectories = _includeSubDirectories;
		extensions = _extensions;
	}
}
