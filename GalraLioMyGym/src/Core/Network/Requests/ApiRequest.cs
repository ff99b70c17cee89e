/*
 * Defines the shared shape of a server request and the parsing of its reply. Each request exposes
 * its path, timeouts and flags, and joins its path to a server address taken by default from
 * BootData. The typed subclass first lets the base class turn the HTTP reply into a generic
 * status. Then, for an accepted code with a body, it converts the body to TResponse, trying Base64
 * bytes, then a primitive, then JSON. CopyFrom lets one request take over another's finished HTTP
 * reply and parse it again.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public abstract class ApiRequest
    {
        /// <summary>
        /// BootRequest sets this to true when the app is below the server's required version.
        /// CopyFrom carries it across, and both Response properties report it.
        /// </summary>
        protected bool NewestApi;
        protected HTTPRequest Request;

        /// <summary>
        /// Path inside server's path.
        /// </summary>
        public abstract string Uri { get; }

        /// <summary>
        /// This response has no result.
        /// Only Status, OK/Error/NoConnection
        /// and NewestApi flag for informative feedback.
        /// </summary>
        public ApiResponse Response => new ApiResponse
        {
            GenericStatus = GenericStatus,
            IsNewestApi = NewestApi
        };

        public abstract Task Execute(CancellationToken token);
        public abstract GenericNetworkStatus ProcessResponse(HTTPRequest request);

        /// <summary>
        /// Stays NotInitialized until a response is processed.
        /// </summary>
        public GenericNetworkStatus GenericStatus { get; set; } = GenericNetworkStatus.NotInitialized;

        public virtual bool NeedBootRequest => true;

        public virtual bool NeedLogin => true;
        /// <summary>
        /// BootData must be assigned first. Its address is chosen on first read and then kept.
        /// </summary>
        protected virtual string ServerAddress => BootData.ServerAddress;

        /// <summary>
        /// With server address S and Uri api/x, the result is S/api/x.
        /// </summary>
        public string FullUri => $"{ServerAddress}/{Uri}";

        public virtual CachingOptions Caching => CachingOptions.NoCaching;

        public virtual bool OnlyOneAtTime => false;
        public virtual bool IsAllowedInReadOnly => false;

        public virtual float ConnectionTimeout => Settings.timeout;
        public virtual float Timeout => Settings.timeout;
        public string CurrentClientId { get; set; }
        public BootData BootData { get; set; }
        public Newtonsoft.Json.JsonSerializerSettings JsonSerializer { get; set; }
        public NetworkCoreSettings Settings { get; set; }

        /// <summary>
        /// Takes over another request's HTTP request and NewestApi flag and parses that reply again
        /// with this instance's own rules. HandleResponse runs only when the generic status is OK,
        /// so subclass post-processing here never sees a failed reply.
        /// </summary>
        public virtual void CopyFrom(ApiRequest request)
        {
            Request = request.Request;
            NewestApi = request.NewestApi;
            GenericStatus = ProcessResponse(Request);

            if (GenericStatus == GenericNetworkStatus.OK)
            {
                HandleResponse();
            }
        }

        protected virtual void HandleResponse()
        {
        }
    }

    public abstract class ApiRequest<TStatus, TResponse> : ApiRequest<TStatus> where TStatus : struct
    {
        /// <summary>
        /// Only these HTTP codes lead to body parsing; subclasses such as LoginRequest widen the
        /// set.
        /// </summary>
        protected virtual HttpStatusCode[] AcceptableCodes => new[] {HttpStatusCode.OK};

        protected TResponse Result;
        /// <summary>
        /// Builds a new snapshot object on each read from the current Status, flags and Result.
        /// </summary>
        public ApiResponse<TStatus, TResponse> Response => new ApiResponse<TStatus, TResponse>
        {
            Status = Status,
            IsNewestApi = NewestApi,
            GenericStatus = GenericStatus,
            Result = Result
        };


        public override GenericNetworkStatus ProcessResponse(HTTPRequest request)
        {
            var generic = base.ProcessResponse(request);

            // An unaccepted code returns the generic status as it is. A generic OK with, say, a
            // 404 therefore leaves Result unset and skips the checks below.
            if (generic != GenericNetworkStatus.OK || !AcceptableCodes.Contains((HttpStatusCode) request.Response.StatusCode))
            {
                return generic;
            }

            // An accepted code with no body is treated as a malformed reply.
            if (request.Response.Data == null || request.Response.Data.Length == 0)
            {
                Debug.LogErrorFormat($"REST request {request}. Invalid response from server: empty content when it expected."
                                     + $"Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                return GenericNetworkStatus.InvalidResponse;
            }

            var responseType = typeof(TResponse);


            // Types other than byte arrays and primitives can only be read as JSON, so without
            // serializer settings they are rejected before parsing.
            if (responseType != typeof(byte[]) && !responseType.IsPrimitive && JsonSerializer == null)
            {
                Debug.LogErrorFormat("REST request {0}. Unsupported response data type {1}."
                                     + " Response code: {2}.", request, responseType, request.Response.StatusCode);
                return GenericNetworkStatus.InvalidResponse;
            }

            return ParseResponseData(request);
        }

        private GenericNetworkStatus ParseResponseData(HTTPRequest request)
        {
            var responseType = typeof(TResponse);

            if (responseType == typeof(byte[]))
            {
                try
                {
                    // The body is read as text holding Base64, not as raw bytes.
                    Result = (TResponse) (object) Convert.FromBase64String(request.Response.DataAsText);
                    return GenericNetworkStatus.OK;
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat(
                        "REST request {0}. Failed to decode Base64 server's response data. Response code: {1}, Error message: '{2}', Exception:\n{3}.",
                        request, request.Response.StatusCode, request.Response.Message, ex.Message);
                    return GenericNetworkStatus.InvalidResponse;
                }
            }

            if (responseType.IsPrimitive)
            {
                try
                {
                    // Invariant culture keeps the decimal point stable: the text 3.5 converts to a
                    // float of 3.5 whatever the device locale.
                    Result = (TResponse) Convert.ChangeType(request.Response.DataAsText, responseType, CultureInfo.InvariantCulture);
                    return GenericNetworkStatus.OK;
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat(
                        "REST request {0}. Failed to convert response data to type {1}. Response code: {2}, Error message: '{3}', Exception:\n{4}.",
                        request, responseType, request.Response.StatusCode, request.Response.Message, ex.Message);
                    return GenericNetworkStatus.InvalidResponse;
                }
            }

            // Strings are not primitive, so they also go through JSON.
            if (JsonSerializer != null)
            {
                try
                {
                    Result = (TResponse) Newtonsoft.Json.JsonConvert.DeserializeObject(request.Response.DataAsText,
                        responseType, JsonSerializer);
                    return GenericNetworkStatus.OK;
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("REST request {0}. Failed to parse JSON response data to type {1}. Response code: {2}, Error message: '{3}', Exception:\n{4}.",
                        request, responseType, request.Response.StatusCode, request.Response.Message, ex.Message);
                    return GenericNetworkStatus.InvalidResponse;
                }
            }

            return GenericNetworkStatus.InvalidResponse;
        }
    }
}
