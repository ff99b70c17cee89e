/*
 * Choice passed to OnSendFriendsComplete, where SaveCurrent is the default.
 */
namespace GalraLio.MyGym.Core.Network
{
    public enum LinkSocialNetworkAction
    {
        Restore,
        SaveCurrent
    }
}
