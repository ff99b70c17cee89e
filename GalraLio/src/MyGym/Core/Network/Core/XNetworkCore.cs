/*
 * Routes each API request through a reachability check, optional boot and login steps and a shared
 * request cache, then folds the outcome into one network status. SendAsync wraps
 * ExecuteRequestAsync, turns cancellations and exceptions into statuses, records the server time
 * difference and stores the status on the request. Boot is itself sent through SendAsync as a
 * BootRequest, so it updates NetBootData and the shared status before the original request
 * continues. UpdateNetworkStatus collapses every status value above 1 to 1 and dispatches
 * NetworkStatusChanged only when the collapsed value changes.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Isolation;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;
using System.Threading.Tasks;
using System.Threading;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class XNetworkCore : INetworkStatusChecker
    {
        public TimeSpan ClientFromServerTimeDifference { get; private set; }
        public NetworkBootData NetBootData { get; private set; }
        public GenericNetworkStatus BootStatus { get; private set; }

        private readonly RequestCache cache = new RequestCache();
        private CancellationTokenSource globalCancellationTokenSource = new CancellationTokenSource();

        public GenericNetworkStatus CachedStatus { get; private set; } = GenericNetworkStatus.OK;

        [Inject]
        public NetworkStatusChanged NetworkStatusChanged { get; set; }
        [Inject]
        public NetworkSettings NetworkSettings { get; set; }
        [Inject]
        public JsonSerializerSettings JsonSerializerSettings { get; set; }
        [Inject]
        public Session Session { get; set; }

        public string CurrentClientId { get; set; }

        public GenericNetworkStatus CurrentStatus
        {
            get
            {
                // A cached non-OK status wins over reachability, so NetworkUnavailable is derived
                // here only while the cached status is OK.
                if(CachedStatus == GenericNetworkStatus.OK && Application.internetReachability == NetworkReachability.NotReachable)
                {
                    return GenericNetworkStatus.NetworkUnavailable;
                }
                else
                {
                    return CachedStatus;
                }
            }
        }

        public void OnApplicationPause(bool pauseStatus)
        {
            if(pauseStatus == false)
            {
                // The cache is reset only on resume (pauseStatus false); pausing leaves it as is.
                cache.ResetCache();
            }
        }

        public void CancelAllRequests()
        {
            globalCancellationTokenSource.Cancel();
            // A fresh source lets later requests run; requests already holding the old token stay
            // cancelled.
            globalCancellationTokenSource = new CancellationTokenSource();
        }

        public async Task<GenericNetworkStatus> ExecuteRequestAsync(ApiRequest request)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // This early return leaves request.GenericStatus unset; InternalSendAsync assigns
                // it afterwards from the returned value.
                UpdateNetworkStatus(GenericNetworkStatus.NetworkUnavailable);
                return GenericNetworkStatus.NetworkUnavailable;
            }

            //тут ему дать наши сеттинги и все дела
            request.Settings = NetworkSettings.Data;
            request.JsonSerializer = JsonSerializerSettings;
            request.CurrentClientId = CurrentClientId;

            if (request.NeedBootRequest)
            {
                // BootAsync re-enters ExecuteRequestAsync through SendAsync with a BootRequest,
                // and BootStatus is overwritten on every request that needs boot.
                BootStatus = await BootAsync(request);
                Debug.Log($"Boot: {BootStatus}");
                if (BootStatus != GenericNetworkStatus.OK)
                {
                    return BootStatus;
                }
            }

            // Attached even when no boot ran, so the request carries the data from the last boot,
            // or null if none has run yet.
            request.BootData = NetBootData;

            if (request.NeedLogin)
            {
                var loginStatus = await Session.Login(false, false, false);
                if(loginStatus != LoginStatus.OK)
                {
                    // The LoginStatus numeric value is reinterpreted as a GenericNetworkStatus.
                    return (GenericNetworkStatus)loginStatus;
                }
            }

            await cache.GetOrExecuteRequest(request, globalCancellationTokenSource.Token);
            // The result is read from the request after the cache call completes, not from the
            // cache call's return.
            return request.GenericStatus;
        }

        private async Task<GenericNetworkStatus> BootAsync(ApiRequest request)
        {
            await AsyncTools.GetAwaiter(0);
            if (NetworkSettings.Data == null)
            {
                return GenericNetworkStatus.NotInitialized;
            }
            var response = await SendAsync<GenericNetworkStatus, NetworkBootData>(new BootRequest(request));
            NetBootData = response.Result;
            return response.Status;
        }

        public async Task<ApiResponse<TStatus>> SendAsync<TStatus>(ApiRequest<TStatus> request) where TStatus : struct
        {
            await InternalSendAsync(request);
            return request.Response;
        }

        public async Task<ApiResponse<TStatus, TResult>> SendAsync<TStatus, TResult>(ApiRequest<TStatus, TResult> request) where TStatus : struct
        {
            await InternalSendAsync(request);
            return request.Response;
        }

        private async Task<ApiRequest> InternalSendAsync(ApiRequest request)
        {
            GenericNetworkStatus status;
            try
            {
                status = await ExecuteRequestAsync(request);
                // Runs only when ExecuteRequestAsync completes; after an exception the previous
                // time difference is kept.
                ClientFromServerTimeDifference = request.TimeDifferenceFromServer();
            }
            catch(OperationCanceledException)
            {
                Debug.LogWarning($"Call to {request.Uri} was cancelled (probably due to scene reload)");
                status = GenericNetworkStatus.NotInitialized;
            }
            catch (Exception ex)
            {
                Debug.LogError($"Exception during call to {request.Uri}: " + ex);
                status = GenericNetworkStatus.ConnectionFailed;
            }
            // Cancellations and failures also reach the shared status here, and the boot request
            // passes through this same path.
            UpdateNetworkStatus(status);
            request.GenericStatus = status;
            return request;
        }

        private void UpdateNetworkStatus(GenericNetworkStatus status)
        {
            // Values 0 and 1 pass through unchanged; 3, for example, becomes 1, so moving from one
            // error value to another dispatches nothing.
            var isError = Convert.ToInt32(status) > 1;
            var newStatus = isError ? (GenericNetworkStatus)1 : status;

            if (CachedStatus != newStatus)
            {
                CachedStatus = newStatus;
                NetworkStatusChanged.Dispatch(CachedStatus);
            }
        }
    }
}
