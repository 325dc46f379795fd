using System;

namespace galrerel {

	/// <summary>
	/// Marks a class of the game assembly as a plugin of the backend framework. PluginRegistry.Startup
	/// finds every marked class and calls its public static RegisterPlugin().
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public class PluginAttribute : Attribute {
	}
}
