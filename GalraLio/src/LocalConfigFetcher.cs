using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The configs shipped with the game (FetcherOrigin.Local): one text asset per key under
/// Resources/Configs, named by its key. Reading them is synchronous, so they are loaded once
/// StartFetching returns.
/// </summary>
public class LocalConfigFetcher : ConfigFetcher
{
	public const string Folder = "Configs";

	public override void StartFetching()
	{
		foreach (var asset in Resources.LoadAll<TextAsset>(Folder))
		{
			values[asset.name] = asset.text;
		}
		IsLoaded = true;
	}

	public override Task WaitFor(Task delayTask)
	{
		return Task.CompletedTask;
	}

	public override void Wait()
	{
	}
}
