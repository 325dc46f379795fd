/*
 * Marks a field as a locale id to check, with an optional regex pattern and replacement.
 */
using UnityEngine;

/// <summary>
/// Use to verify and check a locale id
/// </summary>
public class LocaleStringAttribute : PropertyAttribute
{
	public string	regexPattern { get; private set; }
	public string	regexReplacement { get; private set; }
	public bool		useRegex { get; private set; }
	
	public LocaleStringAttribute()
	{
		regexPattern = string.Empty;
		regexReplacement = string.Empty;
		useRegex = false;
	}
	
	/// <summary>
	/// Choosing this constructor turns regex use on.
	/// </summary>
	public LocaleStringAttribute(string _regexPattern, string _regexReplacement )
	{
		regexPattern = _regexPattern;
		regexReplacement = _regexReplacement;
		useRegex = true;
	}
}
