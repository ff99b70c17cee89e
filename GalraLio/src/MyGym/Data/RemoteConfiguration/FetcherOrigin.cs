namespace GalraLio.MyGym.Data.RemoteConfiguration
{
	/// <summary>
	/// Remote is 0, so it is the default value of an unset field.
	/// </summary>
	public enum FetcherOrigin
	{
		Remote,
		Local,
		/// <summary>The fetcher the game reads its configs from: the remote values over the local defaults.</summary>
		Fetcher
	}
}
