/*
 * Enumerates social networks, their login states, connection sources and combinable network
 * feature flags.
 */
namespace Core.SocialAPI
{
	public enum NetworkType
	{
		GooglePlay,
		Facebook,
        GameCenter
    }

	public enum NetworkState
	{
		Unavailable,
		LoggedOut,
		LoggedIn
	}

	public enum ConnectionSource
	{
		Automatic,
		FriendList,
		Settings
	}

	/// <summary>
	/// Each value is a distinct power of two, so features combine with bitwise OR, for example
	/// SupportsAchievements | SupportsScores equals 0x03.
	/// </summary>
	[System.Flags]
	public enum NetworkFeatures
	{
		SupportsAchievements = 0x01,
		SupportsScores = 0x02,
		SupportsSingleAchievementReset = 0x04,
		SupportsAllAchievementsReset = 0x08,
		SupportsInvites = 0x10
    }
}
