/*
 * Central request runner: ExecuteRequestAsync rejects requests when offline or in read-only mode,
 * fills in settings, serializer and client id, runs the boot request and login refresh when the
 * request asks for them, and then goes through the shared RequestCache. SendAsync and
 * InternalSendAsync wrap that call, turn exceptions into statuses and feed the result to
 * UpdateNetworkStatus, which keeps CachedStatus and dispatches NetworkStatusChanged on change. The
 * boot step itself runs through SendAsync, so it passes the same checks and status tracking.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using UnityEngine;
using Time = GalraLio.Time;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class XNetworkCore : INetworkStatusChecker
    {
        public BootData NetBootData { get; private set; }
        public GenericNetworkStatus BootStatus { get; private set; }

        /// <summary>
        /// A cached OK is downgraded to NetworkUnavailable when the device reports no reachability;
        /// other cached values pass through.
        /// </summary>
        public GenericNetworkStatus CurrentStatus
        {
            get
            {
                if (CachedStatus == GenericNetworkStatus.OK && Application.internetReachability == NetworkReachability.NotReachable)
                {
                    return GenericNetworkStatus.NetworkUnavailable;
                }
                return CachedStatus;
            }
        }

        [Inject]
        public NetworkStatusChanged NetworkStatusChanged { get; set; }

        [Inject]
        public NetworkSettings NetworkSettings { get; set; }

        [Inject]
        public JsonSerializerSettings JsonSerializerSettings { get; set; }

        [Inject]
        public Session Session { get; set; }

        [Inject]
        public Game Game { get; set; }

        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        public string CurrentClientId
        {
            get { return LocallySavedData.ClientId; }
        }

        [PostConstruct]
        public void Init()
        {
            // On resume the response cache is emptied, so data cached before the pause is fetched
            // again.
            ApplicationPausedSignal.AddListener((paused) =>
            {
                if (!paused)
                {
                    cache.ResetCache();
                }
            });
        }

        /// <summary>
        /// Cancels the token handed to in-flight cached executions, then swaps in a fresh source so
        /// later requests do not start out cancelled.
        /// </summary>
        public void CancelAllRequests()
        {
            globalCancellationTokenSource.Cancel();
            globalCancellationTokenSource = new CancellationTokenSource();
        }

        public async Task<GenericNetworkStatus> ExecuteRequestAsync(ApiRequest request)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return GenericNetworkStatus.NetworkUnavailable;
            }

            if (Game.IsReadOnly && !request.IsAllowedInReadOnly)
            {
                Debug.LogWarning($"Executing {request} is forbidden in readonly mode");
                return GenericNetworkStatus.ForbiddenInReadOnly;
            }

            request.Settings = NetworkSettings.Data;
            request.JsonSerializer = JsonSerializerSettings;
            request.CurrentClientId = CurrentClientId;
            // BootStatus and NetBootData are overwritten on every request that needs booting, even
            // when the boot fails.
            if (request.NeedBootRequest)
            {
                BootStatus = await BootAsync(request);
                if (BootStatus != GenericNetworkStatus.OK)
                {
                    Debug.Log($"Returning Boot Status {BootStatus}");
                    return BootStatus;
                }
            }

            request.BootData = NetBootData;
            if (request.NeedLogin)
            {
                var status = await Session.RefreshLogin();
                if (status != LoginStatus.OK)
                {
                    // The LoginStatus is returned by its numeric value as a GenericNetworkStatus.
                    return (GenericNetworkStatus) status;
                }
            }

            // The status read next comes from the request after execution, or after CopyFrom on a
            // cache hit.
            await cache.GetOrExecuteRequest(request, globalCancellationTokenSource.Token);
            return request.GenericStatus;
        }

        private async Task<GenericNetworkStatus> BootAsync(ApiRequest request)
        {
            var bootResult = await SendAsync(new BootRequest(request));
            NetBootData = bootResult.Result;
            // A transport-level failure wins; otherwise the boot response's own status is
            // returned.
            return bootResult.GenericStatus != GenericNetworkStatus.OK ? bootResult.GenericStatus : bootResult.Status;
        }

        public async Task<ApiResponse<TStatus>> SendAsync<TStatus>(ApiRequest<TStatus> request)  where TStatus : struct
        {
            // InternalSendAsync returns the same instance it was given, so the cast back to the
            // typed request holds.
            return ((ApiRequest<TStatus>) (await InternalSendAsync(request))).Response;
        }

        public async Task<ApiResponse<TStatus, TResult>> SendAsync<TStatus, TResult>(ApiRequest<TStatus, TResult> request)
            where TStatus : struct
        {
            return ((ApiRequest<TStatus, TResult>) (await InternalSendAsync(request))).Response;
        }

        private async Task<ApiRequest> InternalSendAsync(ApiRequest request)
        {
            GenericNetworkStatus status;
            // OperationCanceledException, as raised after CancelAllRequests, maps to
            // NotInitialized and any other exception to ConnectionFailed, so this method does not
            // throw for request failures.
            try
            {
                status = await ExecuteRequestAsync(request); //проверки
            }
            catch (OperationCanceledException)
            {
                Debug.LogWarning($"Call to {request.Uri} was cancelled (probably due to scene reload)");
                status = GenericNetworkStatus.NotInitialized;
            }
            catch (Exception e)
            {
                Debug.LogError($"Exception during call to {request.Uri}: " + e);
                status = GenericNetworkStatus.ConnectionFailed;
            }

            UpdateNetworkStatus(status);
            request.GenericStatus = status;
            return request;
        }

        private readonly RequestCache cache = new RequestCache();

        private void UpdateNetworkStatus(GenericNetworkStatus status)
        {
            // Integer values of 0 or above 1, and ForbiddenInReadOnly, are all recorded as
            // ConnectionFailed; only values of 1 or below zero are kept as they are.
            int code = Convert.ToInt32(status);
            if (code > 1 || code == 0 || status == GenericNetworkStatus.ForbiddenInReadOnly)
            {
                status = GenericNetworkStatus.ConnectionFailed;
            }

            // The signal fires only on a change, so a run of failures dispatches once.
            if (CachedStatus != status)
            {
                CachedStatus = status;
                NetworkStatusChanged.Dispatch(CachedStatus);
            }
        }

        /// <summary>
        /// Starts as OK, so no signal fires until a request reports something different.
        /// </summary>
        public GenericNetworkStatus CachedStatus { get; private set; } = GenericNetworkStatus.OK;

        private CancellationTokenSource globalCancellationTokenSource = new CancellationTokenSource();
    }
}
