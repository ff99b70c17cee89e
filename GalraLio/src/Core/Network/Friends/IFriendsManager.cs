/*
 * Declares a friends-manager contract that starts or cancels in-game jobs and fetches the friends
 * list, delivering it through an OnGetFriendsFinished callback.
 */
using System.Collections.Generic;

namespace Core.Network.Friends
{
    using NetworkType = SocialAPI.NetworkType;

    public delegate void OnGetFriendsFinished(List<Friend> friends);

    public interface IFriendsManager
    {
        void StartInGameJobs();
        void CancelAllInGameOperations();

        void GetFriendsList(OnGetFriendsFinished onComplete);
    }
}
