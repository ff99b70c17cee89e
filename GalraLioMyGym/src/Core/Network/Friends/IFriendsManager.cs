/*
 * Describes a friend list holder: cached players, next refresh time, a follower count and limit,
 * and follow and unfollow actions; only Unfollow is awaitable.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Core.Network.Friends
{
    public interface IFriendsManager
    {
        DateTime NextRefreshTime { get; }

        List<Player> Friends { get; }

        int TotalFollowers { get; }

        void Initialize();
        void FriendsRequested();

        void Follow(Player player);

        System.Threading.Tasks.Task Unfollow(Player player);

        bool CanAddMoreFollowers { get; }
    }
}
