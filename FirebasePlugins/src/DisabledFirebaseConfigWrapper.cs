/*
 * Stands in for a config service that does nothing: initialization succeeds, but fetching fails,
 * nothing is applied, no keys are listed, value lookups throw KeyNotFoundException and exceptions
 * go unlogged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Plugins
{
    public class DisabledFirebaseConfigWrapper : IConfigServiceWrapper
    {
        public Task Init()
        {
            // Returns a completed task, so awaiting this succeeds.
            return Task.CompletedTask;
        }

        public Task FetchAsync()
        {
            // Faults the returned task instead of throwing, so the failure surfaces only when the
            // caller awaits it.
            return Task.FromException(new Exception("Nope"));
        }

        public bool ApplyFetched()
        {
            return false;
        }

        public IEnumerable<string> GetKeys(string configNamespace)
        {
            return new string[] {};
        }

        public ConfigValueWrapper GetValue(string key, string configNamespace)
        {
            throw new KeyNotFoundException();
        }

        public void LogException(Exception exception)
        {
        }
    }
}
