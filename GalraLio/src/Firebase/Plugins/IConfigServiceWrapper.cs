/*
 * Declares an async fetch, an apply step returning bool, and namespace-scoped key and value reads.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Plugins
{
	public interface IConfigServiceWrapper
	{
		Task FetchAsync();
		bool ApplyFetched();
		IEnumerable<string> GetKeys(string configNamespace);
		ConfigValueWrapper GetValue(string key, string configNamespace);
	}
}
