/*
 * Memoizes ApiRequest results by full URI, with a per-entry expiry on the real-time clock; a hit
 * copies the stored request's result into the new one instead of calling Execute. XNetworkCore
 * owns one instance and clears it on resume.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network.Requests;
using Time = GalraLio.Time;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class RequestCache
    {
        /// <summary>
        /// Maps FullUri to the executed request and to the realtimeSinceStartup moment after which
        /// the entry is stale.
        /// </summary>
        private readonly IDictionary<string, (ApiRequest, float)> cache = new Dictionary<string, (ApiRequest, float)>();

        public async Task GetOrExecuteRequest(ApiRequest request, CancellationToken token)
        {
            if (!request.Caching.Enabled)
            {
                try
                {
                    await request.Execute(token);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning($"Got exception: {e}");
                    throw;
                }
                return;
            }

            string key = request.FullUri;
            if (cache.ContainsKey(key))
            {
                // Example: an entry cached at 100 s with ExpirationSeconds 30 expires at 130; a
                // lookup at 131 drops it and executes again.
                if (cache[key].Item2 < Time.realtimeSinceStartup)
                {
                    //Старый кэш
                    cache.Remove(key);
                }
                else
                {
                    request.CopyFrom(cache[key].Item1);
                    return;
                }
            }

            // On this path an exception from Execute propagates without logging, and nothing is
            // cached for that request.
            await request.Execute(token);
            if (request.Caching.CanBeCached())
            {
                cache[key] = (request, Time.realtimeSinceStartup + request.Caching.ExpirationSeconds);
            }
        }

        public void ResetCache()
        {
            cache.Clear();
        }
    }
}
