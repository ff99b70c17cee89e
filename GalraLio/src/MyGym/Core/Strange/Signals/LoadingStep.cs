namespace GalraLio.MyGym.Core.Strange.Signals
{
	/// <summary>
	/// Loading phases in declared order. Connecting is the default value. Error: loading stopped
	/// (no usable save).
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
		BuildingRooms,
		Launching,
		Error
	}
}
