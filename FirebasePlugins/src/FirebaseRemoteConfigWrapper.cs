/*
 * Routes config calls to the static Firebase Remote Config API and logs fetch, apply and key
 * listing to Unity's console. Init checks and fixes Firebase dependencies, which Firebase needs
 * before its other APIs run. FetchAsync downloads values, ApplyFetched activates them, and GetKeys
 * and GetValue then read the activated set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using Firebase.InstanceId;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Firebase.Plugins
{
    public class FirebaseRemoteConfigWrapper : IConfigServiceWrapper
    {
        public Task Init() => FirebaseApp.CheckAndFixDependenciesAsync();

        public virtual Task FetchAsync()
        {
            Debug.Log("FBRC FetchAsync called");
            // A cached fetch younger than the one-hour expiry from GetCacheTime is reused instead
            // of making a new request.
            return FirebaseRemoteConfig.FetchAsync(GetCacheTime());
        }

        private TimeSpan GetCacheTime()
        {
            return TimeSpan.FromHours(1);
        }

	    [Conditional("DEBUG")]
		private void SetDebugMode()
		{
			FirebaseRemoteConfig.Settings = new ConfigSettings { IsDeveloperMode = true };
			FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith(task => {
				if (!task.IsCanceled && !task.IsFaulted && task.IsCompleted) {
					UnityEngine.Debug.Log(String.Format("Instance ID Token {0}", task.Result));
				}
			});
		}

        public virtual bool ApplyFetched()
        {
            Debug.Log("FBRC ApplyFetched called");
	        return Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
        }

        public virtual IEnumerable<string> GetKeys(string configNamespace)
        {
            var keys = Firebase.RemoteConfig.FirebaseRemoteConfig.GetKeysByPrefix(configNamespace).ToList();
            // Joins keys with commas for the log: for a, b, c the empty seed gives "a", then "a,
            // b", then "a, b, c"; with no keys it logs nothing after the colon.
            Debug.Log($"Keys from FBRC: {keys.Aggregate("",(s, s1) => string.IsNullOrEmpty(s)?s1:$"{s}, {s1}")}");
            return keys;
        }

        public virtual ConfigValueWrapper GetValue(string key, string configNamespace)
        {
            // The delegate handed to the wrapper turns each literal <NEWLINE> marker in a string
            // into a CRLF pair.
            return new ConfigValueWrapper(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key, null), result => result.Replace("<NEWLINE>", "\r\n"));
        }

        public void LogException(Exception exception)
        {
            Debug.LogException(exception);
            Debug.LogException(exception.InnerException);
            Debug.LogError(exception.InnerException?.Message);
            Debug.LogError(exception.InnerException?.StackTrace);
            // The as-cast yields null when the inner exception is not a FirebaseException, so the
            // two lines below then log null.
            var firebaseInnerException = exception.InnerException as Firebase.FirebaseException;
            Debug.LogError(firebaseInnerException?.ErrorCode);
            Debug.LogError(firebaseInnerException?.InnerException);
        }
    }
}
