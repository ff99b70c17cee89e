using System;
using Firebase.RemoteConfig;

namespace Firebase.Plugins
{
	/// <summary>
	/// A config value as the service returned it; its text goes through the wrapper's transform
	/// (for example the Firebase wrapper turns "&lt;NEWLINE&gt;" into line breaks).
	/// </summary>
	public class ConfigValueWrapper
	{
		private readonly ConfigValue value;
		private readonly Func<string, string> transform;

		public ConfigValueWrapper(ConfigValue value, Func<string, string> transform)
		{
			this.value = value;
			this.transform = transform;
		}

		public string StringValue
		{
			get { return transform != null ? transform(value.StringValue) : value.StringValue; }
		}
	}
}
