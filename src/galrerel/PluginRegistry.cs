using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace galrerel {

	/// <summary>
	/// Registry of the backend plugins and of the module types they offer to the managers. Startup
	/// calls the static RegisterPlugin() of every [Plugin] class of the game assembly once; later
	/// calls do nothing. The managers look up their module types here when they are initialised.
	/// </summary>
	public static class PluginRegistry {

		private static bool sStarted = false;
		private static List<PluginDescriptor> sPlugins = new List<PluginDescriptor>();
		private static Dictionary<Type, List<ModuleDescriptor>> sModuleTypes = new Dictionary<Type, List<ModuleDescriptor>>();

		public static void Startup() {
			if (sStarted) {
				return;
			}
			sStarted = true;

			Type[] pluginTypes = typeof(PluginRegistry).Assembly.GetTypes()
				.Where(t => t.IsClass && t.IsDefined(typeof(PluginAttribute), false))
				.OrderBy(t => t.FullName, StringComparer.Ordinal)
				.ToArray();
			for (int i = 0; i < pluginTypes.Length; ++i) {
				MethodInfo register = pluginTypes[i].GetMethod("RegisterPlugin", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
				if (register == null) {
					Debug.LogWarning("PluginRegistry: " + pluginTypes[i].FullName + " has no static RegisterPlugin()");
					continue;
				}
				try {
					register.Invoke(null, null);
				}
				catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}

		public static void RegisterPlugin(PluginDescriptor plugin) {
			if (plugin == null || sPlugins.Any(p => p.Name == plugin.Name)) {
				return;
			}
			sPlugins.Add(plugin);
		}

		public static void RegisterModuleType(ModuleDescriptor module, Type managerType) {
			List<ModuleDescriptor> modules;
			if (!sModuleTypes.TryGetValue(managerType, out modules)) {
				modules = new List<ModuleDescriptor>();
				sModuleTypes.Add(managerType, modules);
			}
			if (!modules.Any(m => m.ModuleType == module.ModuleType)) {
				modules.Add(module);
			}
		}

		/// <summary>
		/// The module types registered for a manager, in the order of registration.
		/// </summary>
		public static List<ModuleDescriptor> GetModuleTypes(Type managerType) {
			List<ModuleDescriptor> modules;
			if (sModuleTypes.TryGetValue(managerType, out modules)) {
				return new List<ModuleDescriptor>(modules);
			}
			return new List<ModuleDescriptor>();
		}

		public static void DumpRegistry() {
			Debug.Log("PluginRegistry: " + sPlugins.Count + " plugin(s)");
			for (int i = 0; i < sPlugins.Count; ++i) {
				Debug.Log("PluginRegistry: plugin " + sPlugins[i]);
			}
			foreach (KeyValuePair<Type, List<ModuleDescriptor>> entry in sModuleTypes) {
				for (int i = 0; i < entry.Value.Count; ++i) {
					Debug.Log("PluginRegistry: module type \"" + entry.Value[i].ModuleType + "\" for " + entry.Key.Name);
				}
			}
		}
	}
}
