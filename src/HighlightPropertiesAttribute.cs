using UnityEngine;

/// <summary>
/// Changes the background of a SerializedObject in the inspector to indicate a different state
/// </summary>
/// <remarks>
/// Can be used to add visual distinction between fields that should not be set in the inspector yet
/// </remarks>
public class HighlightPropertiesAttribute : PropertyAttribute {}
