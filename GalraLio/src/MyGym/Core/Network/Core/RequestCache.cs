/*
 * Caches executed API requests by full URI, storing each with an expiry time on Unity's real-time
 * clock. GetOrExecuteRequest either replays a live cached request into the caller's instance
 * through CopyFrom, or executes the request and stores it if the request allows it. ResetCache
 * drops every entry.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Network.Requests;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Core {
    public class RequestCache {
        private readonly IDictionary<string, (ApiRequest, float)> cache = new Dictionary<string, (ApiRequest, float)>();

        public async Task GetOrExecuteRequest(ApiRequest request, CancellationToken token) {
            if (!request.Caching.Enabled) {
                await request.Execute(token);
                return;
            }
            
            var fullUri = request.FullUri;
            if (cache.ContainsKey(fullUri)) {
                // An expired entry is removed, and the request falls through to a fresh execution.
                if (cache[fullUri].Item2 < Time.realtimeSinceStartup) {
                    cache.Remove(fullUri);
                }
                else {
                    request.CopyFrom(cache[fullUri].Item1);
                    return;
                }
            }

            await request.Execute(token);
            
            if (request.Caching.CanBeCached()) {
                cache[fullUri] = (request, Time.realtimeSinceStartup + request.Caching.ExpirationSeconds);
            }
        }

        public void ResetCache() {
            cache.Clear();
        }
    }
}
