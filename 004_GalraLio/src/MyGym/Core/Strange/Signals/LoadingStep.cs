namespace GalraLio.MyGym.Core.Strange.Signals
{
	/// <summary>
	/// Loading phases in declared order. Connecting is the default value.
	/// </summary>
	public enum LoadingStep
	{
		Connecting,
		Connected,
		DownloadingFriend,
		Downloading,
		Loading,
		Downloaded,
		LoadingScene,
		Launching
	}
}
