using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Core.Saves;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network
{
    public class Session
    {
        public event Action<LoginData> onLoginSuccess;

        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        [Inject]
        public Core.XNetworkCore NetworkCore { get; set; }

        public ServerApi Controller { get; set; }
        public LoginStatus Status { get; private set; }
        public LoginData Data { get; private set; }
        public bool IsNewClient { get; private set; }

        public void Logout()
        {
            Data = null;
            Status = LoginStatus.NotInitialized;
        }

        /// <summary>
        /// Logs in for the session started after the game launches; retried by the caller until OK.
        /// </summary>
        public Task<LoginStatus> TryStartSession() => Login();

        /// <summary>
        /// Makes sure a request that needs a login has one: the cached OK status, or a new login.
        /// </summary>
        public Task<LoginStatus> RefreshLogin() => Login();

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

            // The request goes out under the locally stored client id, which the core reads from
            // LocallySavedData.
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
            if (LocallySavedData.ProfileId != null && LocallySavedData.ProfileId == data.profileId)
            {
                onLoginSuccess?.Invoke(data);
                return Status;
            }

            if (string.IsNullOrEmpty(LocallySavedData.ProfileId))
            {
                Debug.Log($"Profile (User) ID assigned: {data.profileId}.");
            }
            else
            {
                Debug.LogWarning($"Profile (User) ID changed! Was: {LocallySavedData.ProfileId}, now: {data.profileId}. This is normal when user re-linked to another profile.");
            }

            // LocallySavedData writes the new id to the device itself.
            LocallySavedData.SetProfileId(data.profileId);

            onLoginSuccess?.Invoke(data);
            return Status;
        }
    }
}
