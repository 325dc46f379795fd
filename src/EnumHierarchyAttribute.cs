/// <summary>
/// Use to show popup of enum value hierarchy
/// </summary>
/// <seealso cref="EnumHierarchyDrawer"/>
public class EnumHierarchyAttribute : UnityEngine.PropertyAttribute {}
