/*
 * Contract for follow management: setup, in-game jobs, a fire-and-forget Follow with an awaitable
 * Unfollow, follower totals, a capacity check and the next refresh time.
 */
using System;
using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.Network.Friends
{
	public interface IFriendsManager
	{
		void Initialize ();
		void StartInGameJobs ();
		void FriendsRequested();
		void Follow (Player player);
		Task Unfollow (Player player);
		bool CanAddMoreFollowers { get; }
		int TotalFollowers { get; }
		DateTime NextRefreshTime { get; }
	}
}
