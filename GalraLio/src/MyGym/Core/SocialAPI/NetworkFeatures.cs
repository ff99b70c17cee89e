using System;

namespace GalraLio.MyGym.Core.SocialAPI
{
	/// <summary>
	/// Describes which functions are supported by a social network.
	/// </summary>
	[Flags]
	public enum NetworkFeatures
	{
		/// <summary>
		/// Bit flags; combine with | to ask for several features at once.
		/// </summary>
		SupportsAchievements = 0x1,
		SupportsScores = 0x2,
		SupportsSingleAchievementReset = 0x04,
		SupportsAllAchievementsReset = 0x08,
		SupportsInvites = 0x10
	}
}
