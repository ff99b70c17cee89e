/*
 * Adds load state, a settable service wrapper, fetching, defaults, waiting and enumeration of all
 * string pairs to IConfigProvider's lookups.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Plugins;

public interface IConfigFetcher : IConfigProvider
{
	bool IsLoaded { get; }
	IConfigServiceWrapper ServiceWrapper { get; set; }

	void StartFetching();
	void SetDefault(IEnumerable<KeyValuePair<string, string>> keyValuePairs);
	Task WaitFor(Task delayTask);
	void Wait();

	IEnumerable<KeyValuePair<string, string>> GetAllConfigPairs();
}
