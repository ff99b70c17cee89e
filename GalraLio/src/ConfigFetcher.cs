using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Plugins;

/// <summary>
/// Configs by key: the fetched values over the defaults set with SetDefault. A multi config is
/// kept in parts under the keys that begin with its key; its text is the parts in key order.
/// </summary>
public abstract class ConfigFetcher : IConfigFetcher
{
	private readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
	protected readonly Dictionary<string, string> values = new Dictionary<string, string>();

	public bool IsLoaded { get; protected set; }
	public IConfigServiceWrapper ServiceWrapper { get; set; }

	public abstract void StartFetching();
	public abstract Task WaitFor(Task delayTask);
	public abstract void Wait();

	public void SetDefault(IEnumerable<KeyValuePair<string, string>> keyValuePairs)
	{
		foreach (var pair in keyValuePairs)
		{
			defaults[pair.Key] = pair.Value;
		}
	}

	public string GetConfigOf(string key)
	{
		string value;
		if (values.TryGetValue(key, out value) || defaults.TryGetValue(key, out value))
		{
			return value;
		}
		return null;
	}

	public string GetMultiConfigOf(string key)
	{
		var parts = GetAllConfigPairs().Where(pair => pair.Key.StartsWith(key, StringComparison.Ordinal))
		                               .OrderBy(pair => pair.Key, StringComparer.Ordinal)
		                               .Select(pair => pair.Value)
		                               .ToList();
		return parts.Count == 0 ? null : string.Join("\n", parts);
	}

	public IEnumerable<KeyValuePair<string, string>> GetAllConfigPairs()
	{
		var all = new Dictionary<string, string>(defaults);
		foreach (var pair in values)
		{
			all[pair.Key] = pair.Value;
		}
		return all;
	}
}
