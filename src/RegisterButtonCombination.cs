/*
 * Declares a button combination on a class; the attribute can be applied several times. The
 * description is given either as fixed text or as a non-public instance method found by reflection
 * and kept in descriptionGetter. AllowMethod optionally names a check that
 * CheckIfButtonCombiAllowed invokes by reflection on a handler instance.
 */
using UnityEngine;
using System.Reflection;

[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
public class RegisterButtonCombination : System.Attribute
{
	public int[] ButtonCombis;
	public string CombiDescription;
	public string AllowMethod;

	public MethodInfo descriptionGetter;

	public RegisterButtonCombination(string combiDescription, string allowedMethod, params int[] buttonCombis)
	{
		ButtonCombis = buttonCombis;
		CombiDescription = combiDescription;
		AllowMethod = allowedMethod;
	}

	/// <summary>
	/// An empty AllowMethod makes CheckIfButtonCombiAllowed return true.
	/// </summary>
	public RegisterButtonCombination(string combiDescription, params int[] buttonCombis) : this(combiDescription, string.Empty, buttonCombis) {}

	public RegisterButtonCombination(System.Type t, string methodName, string allowedMethod, params int[] buttonCombis)
	{
		ButtonCombis = buttonCombis;
		CombiDescription = string.Empty;
		AllowMethod = allowedMethod;

		// Only non-public instance methods are found here; if none matches, descriptionGetter is
		// null.
		descriptionGetter = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
	}

	public RegisterButtonCombination(System.Type t, string methodName, params int[] buttonCombis) : this(t, methodName, string.Empty, buttonCombis) {} 

	public static bool CheckIfButtonCombiAllowed( RegisterButtonCombination combi, object handler ) {
		if (!string.IsNullOrEmpty(combi.AllowMethod)) {
			System.Type elementClass = handler.GetType();
			// The named method must be a non-public parameterless instance method on the handler's
			// type that returns bool, or the call or the cast throws.
			return (bool)( elementClass.InvokeMember(combi.AllowMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, handler, null) );
		}
		return true;
	}
}
