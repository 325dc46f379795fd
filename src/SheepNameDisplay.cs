using UnityEngine;

/// <summary>
/// Holds the sheep's name: a language key from FlockManager.GetUniqueSheepName, or the name that
/// was saved with the sheep.
/// </summary>
public class SheepNameDisplay : MonoBehaviour
{
	private string mName = string.Empty;

	public string Name
	{
		get
		{
			return mName;
		}
		set
		{
			mName = (value != null) ? value : string.Empty;
		}
	}
}
