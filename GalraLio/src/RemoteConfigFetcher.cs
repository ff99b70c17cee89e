using System;
using System.Threading.Tasks;
using Firebase.Plugins;
using GalraLio.MyGym.Core;
using UnityEngine;

/// <summary>
/// The configs of the remote-config service (FetcherOrigin.Remote, and FetcherOrigin.Fetcher for
/// their readers): the fetched values over the local defaults. The service is Firebase Remote
/// Config when AppSettingsData.UseRemoteConfig is on, else the disabled wrapper, whose fetch
/// fails and leaves the defaults.
/// </summary>
public class RemoteConfigFetcher : ConfigFetcher
{
	[Inject]
	public AppSettings AppSettings { get; set; }

	private Task fetching;

	public override void StartFetching()
	{
		if (ServiceWrapper == null)
		{
			bool useRemoteConfig = AppSettings.Data != null && AppSettings.Data.UseRemoteConfig;
			ServiceWrapper = useRemoteConfig ? (IConfigServiceWrapper)new FirebaseRemoteConfigWrapper() : new DisabledFirebaseConfigWrapper();
		}
		fetching = Fetch();
	}

	private async Task Fetch()
	{
		try
		{
			var firebase = ServiceWrapper as FirebaseRemoteConfigWrapper;
			if (firebase != null)
			{
				await firebase.Init();
			}
			await ServiceWrapper.FetchAsync();
			ServiceWrapper.ApplyFetched();
			// An empty prefix asks for every key.
			foreach (var key in ServiceWrapper.GetKeys(string.Empty))
			{
				values[key] = ServiceWrapper.GetValue(key, string.Empty).StringValue;
			}
			IsLoaded = true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("Remote configs not fetched, the local ones stay: " + e.Message);
		}
	}

	/// <summary>
	/// Ends when the fetch has ended or the delay has passed, whichever comes first.
	/// </summary>
	public override Task WaitFor(Task delayTask)
	{
		return fetching == null ? Task.CompletedTask : Task.WhenAny(fetching, delayTask);
	}

	public override void Wait()
	{
		if (fetching != null)
		{
			fetching.GetAwaiter().GetResult();
		}
	}
}
