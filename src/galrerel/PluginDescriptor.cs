namespace galrerel {

	/// <summary>
	/// Name and version of a registered plugin, as listed by PluginRegistry.DumpRegistry.
	/// </summary>
	public class PluginDescriptor {

		public PluginDescriptor(string name, string version, string description) {
			Name = name;
			Version = version;
			Description = description;
		}

		public string Name { get; private set; }

		public string Version { get; private set; }

		public string Description { get; private set; }

		public override string ToString() {
			return string.IsNullOrEmpty(Description) ? Name + " " + Version : Name + " " + Version + " (" + Description + ")";
		}
	}
}
