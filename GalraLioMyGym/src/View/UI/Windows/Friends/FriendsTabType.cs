/*
 * Friends window tabs with explicit values from 0 to 3, with Unknown as the last.
 */
namespace GalraLio.MyGym.View.UI.Windows.Friends {
    public enum FriendsTabType {
        Friends = 0,
        Followers = 1,
        FindFriends = 2,
        Unknown = 3
    }
}
