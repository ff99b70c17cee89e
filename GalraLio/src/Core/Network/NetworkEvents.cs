namespace Core.Network
{


	/// <summary>
	/// Invokers that omit the third argument pass SaveCurrent. This is a different type from
	/// Core.Network.Core.OnSendFriendsComplete.
	/// </summary>
	public delegate void OnSendFriendsComplete(
		SendFriendsStatus status, LinkSocialNetworkStatus linkStatus,
		LinkSocialNetworkAction actionChoosen = LinkSocialNetworkAction.SaveCurrent);

	public delegate void OnDownloadFriendSaveComplete(DownloadFriendSaveStatus status);

	public enum DownloadFriendSaveStatus
	{
		OK,
		Failed
	}

	/// <summary>
	/// Restore and SaveCurrent are the only choices; SaveCurrent is the default above.
	/// </summary>
	public enum LinkSocialNetworkAction
	{
		Restore,
		SaveCurrent
	}

	public enum StartupSynchronizationStatus
	{
		OK,                                 // fine
		InitializationFailedContinue,       // user has to choose, whether they want to continue
		InitializationFailedRetry,          // starting network failed, user may choose to retry
		InitializationFailedQuit,        // .. or quit game
		InitializationFailedWaitForever,
	}

	public delegate void OnStartupSyncComplete(StartupSynchronizationStatus status);

	public delegate void OnNetworkStatusChanged(GenericNetworkStatus status);
}
