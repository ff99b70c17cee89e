/*
 * Callback delegates for network status changes, sending friends and startup sync.
 * OnSendFriendsComplete defaults its action argument to SaveCurrent.
 */
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Core.Network.Shared
{
	public delegate void OnNetworkStatusChanged (GenericNetworkStatus status);

	public delegate void OnSendFriendsComplete (SendFriendsStatus status, GenericResponseStatus linkStatus, 
        LinkSocialNetworkAction actionChoosen = LinkSocialNetworkAction.SaveCurrent);

	public delegate void OnStartupSyncComplete (StartupSynchronizationStatus status);
}
