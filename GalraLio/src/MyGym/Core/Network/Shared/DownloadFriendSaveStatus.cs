/*
 * Outcome delivered through OnDownloadFriendSaveComplete, where OK is zero.
 */
namespace GalraLio.MyGym.Core.Network.Shared
{
    public enum DownloadFriendSaveStatus
    {
        OK = 0,
        Failed = 1
    }
    public delegate void OnDownloadFriendSaveComplete (DownloadFriendSaveStatus status);
}
