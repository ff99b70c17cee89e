/*
 * Builds, sends and interprets REST calls over BestHTTP. Execute registers the status-code table,
 * encodes the body from GetRequestData and sends the request. ProcessResponse then turns the
 * outcome into a GenericNetworkStatus and a TStatus, and HandleResponse runs only when that
 * outcome is OK. BootRequest reads the versioned boot record and turns it into a client-version,
 * maintenance or OK status that can be cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using Core.Network.Utils;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Library;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public abstract class ApiRequest<TStatus> : ApiRequest where TStatus : struct
    {
        public abstract HTTPMethods Method { get; }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ContentType contentType = ContentType.ApplicationJson;

        /// <summary>
        /// Starts as GenericResponseStatus.Error converted through object. A request that never
        /// reaches a mapped status code keeps this value.
        /// </summary>
        public virtual TStatus Status { get; protected set; } = (TStatus) (object) GenericResponseStatus.Error;

        /// <summary>
        /// Maps HTTP status codes to TStatus values; a code missing from it makes ProcessResponse
        /// report InvalidResponse.
        /// </summary>
        private readonly IDictionary<HttpStatusCode, TStatus> statusHandling = new Dictionary<HttpStatusCode, TStatus>();

        protected ApiRequest()
        {
        }

        public virtual ContentType ContentType => contentType;

        /// <summary>
        /// Returning null, as here, sends no body and sets no Content-Type.
        /// </summary>
        protected virtual object GetRequestData()
        {
            return null;
        }

        public ApiResponse<TStatus> Response => new ApiResponse<TStatus>
        {
            Status = Status,
            GenericStatus = GenericStatus
        };

        public sealed override async Task Execute(CancellationToken token)
        {
            // Filled on every run; entries are set through the indexer, so running again
            // overwrites them and does not throw on duplicate keys.
            AddStatusHandlings(statusHandling);

            Request = new HTTPRequest(new Uri(FullUri), Method);

            byte[] encodedData = EncodeContentData();
            if (encodedData != null)
            {
                Request.SetHeader("Content-Type", ContentType.Value);
                Request.RawData = encodedData;
            }

            Log($"{Method} {Uri}");

            if (Method == HTTPMethods.Post)
            {
                if (encodedData == null || !encodedData.Any())
                {
                    Request.SetHeader("Content-Length", "0");
                }
            }

            // A negative timeout leaves BestHTTP's own default in place; zero or more is taken as
            // seconds.
            if (ConnectionTimeout >= 0f)
            {
                Request.ConnectTimeout = TimeSpan.FromSeconds(ConnectionTimeout);
            }

            if (Timeout >= 0f)
            {
                Request.Timeout = TimeSpan.FromSeconds(Timeout);
            }

            Request.DisableRetry = Settings.disableRetry;

            await Request.SendAsync(token);

            // HandleResponse runs only when the status code was found in the table; on any other
            // outcome Status keeps its earlier value.
            GenericStatus = ProcessResponse(Request);
            if (GenericStatus == GenericNetworkStatus.OK)
            {
                HandleResponse();
            }
        }

        protected void Log(string s)
        {
            Debug.Log($"<color=orange>xNet:ApiRequests:</color> {s}");
        }

        public override void CopyFrom(ApiRequest request)
        {
            AddStatusHandlings(statusHandling);
            base.CopyFrom(request);
        }

        /// <summary>
        /// Writes the OK entry to the field itself; Execute and CopyFrom pass that same field, so
        /// an override writing to the parameter fills the same table.
        /// </summary>
        protected virtual void AddStatusHandlings(IDictionary<HttpStatusCode, TStatus> statusHandlings)
        {
            statusHandling[HttpStatusCode.OK] = (TStatus) (object) GenericResponseStatus.Ok;
        }

        /// <summary>
        /// Strings and primitives become the UTF-8 text of ToString, e.g. the int 42 gives the
        /// bytes of "42". A byte array is sent unchanged, and other objects become JSON only when
        /// JsonSerializer is set.
        /// </summary>
        private byte[] EncodeContentData()
        {
            object data = GetRequestData();
            // A null ContentType also suppresses the body, even when data exists.
            if (data == null || ContentType == null)
            {
                return null;
            }

            Type dataType = data.GetType();
            if (dataType == typeof(string) || dataType.IsPrimitive)
            {
                return Encoding.UTF8.GetBytes(data.ToString());
            }

            if (dataType == typeof(byte[]))
            {
                return (byte[]) data;
            }

            if (JsonSerializer != null)
            {
                string jsonData = JsonConvert.SerializeObject(data, JsonSerializer);
                return Encoding.UTF8.GetBytes(jsonData);
            }

            return null;
        }

        /// <summary>
        /// Classifies in a fixed order: unfinished states give NotInitialized and transport
        /// failures give ConnectionFailed. HTTP 400 gives InvalidRequest even if it is mapped, and
        /// an unmapped code gives InvalidResponse. Only a mapped code sets Status and returns OK;
        /// for BootRequest, a 404 becomes TooHighVersion and still returns OK.
        /// </summary>
        public override GenericNetworkStatus ProcessResponse(HTTPRequest request)
        {
            if (request.State == HTTPRequestStates.Initial || request.State == HTTPRequestStates.Queued ||
                request.State == HTTPRequestStates.Processing)
            {
                Debug.LogError(
                    $"REST request: {request}. Trying to process request that is not complete yet! Current state: {request.State}.");
                return GenericNetworkStatus.NotInitialized;
            }

            Debug.Log(
                $"Processing response for REST request {Uri}. State: '{request.State}', Response code: {request.Response?.StatusCode ?? -1}.");
            if (request.State == HTTPRequestStates.Error ||
                request.State == HTTPRequestStates.Aborted ||
                request.State == HTTPRequestStates.ConnectionTimedOut ||
                request.State == HTTPRequestStates.TimedOut)
            {
                // Building the warning reads several response fields; any exception raised while
                // doing so is swallowed so the failure status is still returned.
                try
                {
                    Debug.LogWarning($"Failed to perform REST request {Uri}. State: '{request.State}', Response code: {request.Response?.StatusCode ?? -1}," +
                                     $"Error message: '{request.Response?.Message ?? "<none>"}'," +
                                     $" Exception:\n {request.Exception?.ToString() ?? "<null>"}.");
                }
                catch (Exception)
                {
                    Debug.Log("some error suppressed");
                }
                return GenericNetworkStatus.ConnectionFailed;
            }

            if (request.Response.StatusCode == 400)
            {
                Debug.LogError(
                    $"REST request {Uri}. Server refused our request. Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                Debug.LogError(request.Response.DataAsText);
                return GenericNetworkStatus.InvalidRequest;
            }

            if (!statusHandling.ContainsKey((HttpStatusCode) request.Response.StatusCode))
            {
                Debug.LogError($"REST request {Uri}. Unexpected response from server. Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                return GenericNetworkStatus.InvalidResponse;
            }

            Status = statusHandling[(HttpStatusCode) request.Response.StatusCode];
            return GenericNetworkStatus.OK;
        }
    }

    /// <summary>
    /// Instances exist only as the three static fields because the constructor is private, so two
    /// values are equal only when they are the same instance.
    /// </summary>
    public class ContentType
    {
        private ContentType(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static readonly ContentType ApplicationJson = new ContentType("application/json");
        public static readonly ContentType TextPlain = new ContentType("text/plain");
        public static readonly ContentType OctetStream = new ContentType("application/octet-stream");
    }

    public class BootRequest : ApiRequest<GenericNetworkStatus, NetworkBootData>
    {
        public BootRequest(ApiRequest request)
        {
            ConnectionTimeout = request.ConnectionTimeout;
            Timeout = request.Timeout;
        }
        
        /// <summary>
        /// Get-only with no initializer, so both report false.
        /// </summary>
        public override bool NeedBootRequest { get; }
        public override bool NeedLogin { get; }
        public override HTTPMethods Method => HTTPMethods.Get;
        public override ContentType ContentType => ContentType.TextPlain;

        /// <summary>
        /// For app version 1.4.2 this gives &lt;bootHostURLPath&gt;/bootrecord-1.4.2.json, one
        /// record per client build.
        /// </summary>
        public override string Uri =>
            $"{Settings.bootHostURLPath}/bootrecord-{Application.version}.json";

        public override float ConnectionTimeout { get; } 

        public override float Timeout { get; }

        protected override string ServerAddress => Settings.bootHost;

        /// <summary>
        /// Caching is allowed only after a successful exchange whose status is OK or
        /// OutdatedVersion, so maintenance and other answers are fetched again.
        /// </summary>
        public override Core.CachingOptions Caching => new Core.CachingOptions
        {
            Enabled = true,
            ExpirationSeconds = (int) Settings.networkStatusCacheTimeout,
            CanBeCached = () => Response != null && Response.GenericStatus == GenericNetworkStatus.OK && (Response.Status == GenericNetworkStatus.OK || Response.Status == GenericNetworkStatus.OutdatedVersion)
        };

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GenericNetworkStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            // A missing boot record for this build is reported as TooHighVersion.
            statusHandlings[HttpStatusCode.NotFound] = GenericNetworkStatus.TooHighVersion;
        }

        /// <summary>
        /// Only an OK mapping goes on to the version check; a missing parsed result becomes
        /// InvalidResponse.
        /// </summary>
        protected override void HandleResponse()
        {
            Debug.Log(FullUri);
            Debug.Log($"Status: {Status}");

            if (Status != GenericNetworkStatus.OK)
            {
                return;
            }

            if (Result == null)
            {
                Status = GenericNetworkStatus.InvalidResponse;
                return;
            }

            // With app version 1.2.0, a record for 1.3.0 gives OutdatedVersion and one for 1.1.0
            // gives TooHighVersion. Only an exact match consults the maintenance flag.
            Version bootClientVersion = new Version(Application.version);
            Version serverClientVersion = new Version(Result.clientVersion);

            if (serverClientVersion > bootClientVersion)
            {
                Status = GenericNetworkStatus.OutdatedVersion;
            }
            else if (serverClientVersion < bootClientVersion)
            {
                Status = GenericNetworkStatus.TooHighVersion;
            }
            else if (Result.maintenance)
            {
                Status = GenericNetworkStatus.ServerMaintenance;
            }
            else
            {
                Status = GenericNetworkStatus.OK;
            }

            Debug.Log($"Network init result: {Result}, expected client version: {Result.clientVersion}, our client version: {Application.version}, server version: {Result.serverVersion}, server base URL: {Result.gameServer}");
        }

    }
}
