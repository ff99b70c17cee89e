using System;
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network
{
    public class Session
    {
        public event Action<LoginData> onLoginSuccess;

        [Inject]
        public LocalNetworkData NetworkData { get; set; }

        [Inject]
        public Core.XNetworkCore NetworkCore { get; set; }

        public XNetworkController Controller { get; set; }
        public LoginStatus Status { get; private set; }
        public LoginData Data { get; private set; }
        public bool IsNewClient { get; private set; }

        public void Logout()
        {
            Data = null;
            Status = LoginStatus.NotInitialized;
        }

        /// <summary>
        /// Returns the cached status without a server call unless forceRelogin is set or the
        /// previous login failed or was cleared by Logout.
        /// </summary>
        public async Task<LoginStatus> Login(bool switchToSelf = false, bool forceRelogin = false, bool startupLogin = false)
        {
            if (forceRelogin == false && Status == LoginStatus.OK && Data != null)
            {
                // Awaiting zero relies on an awaiter for int defined elsewhere, so the cached path
                // still completes as an async step.
                await 0;
                return Status;
            }

            // The client id must be copied onto the core before the request is built, so the
            // request goes out under the locally stored client.
            NetworkCore.CurrentClientId = NetworkData.Data.clientID;
            var request = new Requests.LoginRequest(startupLogin, switchToSelf);

            Requests.ApiResponse<LoginStatus, Network.LoginData> response =
                await NetworkCore.SendAsync<LoginStatus, Network.LoginData>(request);

            Network.LoginData data = response.Result;
            bool isNewClientId = request.IsNewClientId;
            // A failed response maps its error code onto LoginStatus, so the two enums share
            // numeric values.
            Status = !response.IsOk ? (LoginStatus)response.ErrorCode : response.Status;
            Debug.Log($"Login request result: {Status}, {response.GenericStatus}");

            // Data and IsNewClient are stored even when the payload is null, so a null result
            // leaves Data null and the next call logs in again.
            Data = data;
            IsNewClient = isNewClientId;
            Controller.isNewClientId = IsNewClient;
            if (data == null)
            {
                Status = LoginStatus.InvalidResponse;
                return Status;
            }

            // Same profile as before: the stored stamps stay valid and nothing is saved.
            if (NetworkData.Data.profileId != null && NetworkData.Data.profileId == data.profileId)
            {
                onLoginSuccess?.Invoke(data);
                return Status;
            }

            if (string.IsNullOrEmpty(NetworkData.Data.profileId))
            {
                Debug.Log($"Profile (User) ID assigned: {data.profileId}.");
            }
            else
            {
                Debug.LogWarning($"Profile (User) ID changed, resetting upload/download time stamps! Was: {NetworkData.Data.profileId}, now: {data.profileId}. This is normal when user re-linked to another profile.");
            }

            NetworkData.Data.SetProfileId(data.profileId);
            // A new or changed profile drops the upload stamps, so the next sync treats every file
            // as not yet uploaded.
            NetworkData.Data.SetUploadedFileTimeStamps(null);

            var saved = NetworkData.TrySave();
            if (saved == false)
            {
                // If the save fails, NotInitialized is returned while Status keeps the server
                // value, and no success event is raised.
                return LoginStatus.NotInitialized;
            }

            onLoginSuccess?.Invoke(data);
            return Status;
        }
    }
}
