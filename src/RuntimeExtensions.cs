using System;
using System.Reflection;

/// <summary>
/// Reflection helpers the save system uses on property types.
/// </summary>
public static class RuntimeExtensions
{
	/// <summary>
	/// True when type is an enum type (enums are saved by member name).
	/// </summary>
	public static bool IsEnum(Type type)
	{
		return type != null && type.GetTypeInfo().IsEnum;
	}
}
