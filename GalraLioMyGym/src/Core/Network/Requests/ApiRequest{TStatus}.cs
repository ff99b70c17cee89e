/*
 * Base for typed REST calls over BestHTTP. Execute builds an HTTPRequest from the subclass's URI,
 * method, optional body and fields, and sends it. ProcessResponse then turns the request state and
 * HTTP code into a GenericNetworkStatus and, on success, into a subclass-specific TStatus.
 * Subclasses shape a call by overriding GetRequestData, GetParameters and AddStatusHandlings. The
 * status map has to be filled before ProcessResponse reads it, which Execute and CopyFrom both do
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public abstract class ApiRequest<TStatus> : ApiRequest where TStatus : struct
    {
        public virtual ContentType ContentType { get; } = ContentType.ApplicationJson;
        public abstract HTTPMethods Method { get; }
        /// <summary>
        /// Stays at the Error value until ProcessResponse finds the reply code in the status map.
        /// </summary>
        public virtual TStatus Status { get; protected set; } = (TStatus) (object) GenericResponseStatus.Error;

        protected virtual object GetRequestData() => null;

        /// <summary>
        /// Builds a fresh snapshot on every read, so it reflects the statuses as they are at that
        /// moment.
        /// </summary>
        public ApiResponse<TStatus> Response => new ApiResponse<TStatus>
        {
            Status = Status,
            GenericStatus = GenericStatus,
            IsNewestApi = NewestApi
        };

        /// <summary>
        /// Maps HTTP codes to TStatus values. Any code not listed ends as InvalidResponse, and 400
        /// is caught before this map is checked.
        /// </summary>
        private readonly IDictionary<HttpStatusCode, TStatus> statusHandling = new Dictionary<HttpStatusCode, TStatus>();

        public override async Task Execute(CancellationToken token)
        {
            // The map is filled on every call, and subclasses assign by indexer, so a repeated
            // Execute overwrites entries instead of throwing on duplicate keys.
            AddStatusHandlings(statusHandling);
            // The request is kept in the inherited Request property, which later steps read.
            Request = new HTTPRequest(new Uri(FullUri), Method);

            // A null body leaves both the Content-Type header and RawData unset.
            var requestData = EncodeContentData();
            if (requestData != null)
            {
                Request.SetHeader("Content-Type", ContentType.Value);
                Request.RawData = requestData;
            }

            // Query or form pairs from subclasses are added one by one with AddField. The default
            // is null, which adds nothing.
            var parameters = GetParameters();
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    Request.AddField(parameter.Key, parameter.Value);
                }
            }

            Log($"{Method} {Uri}");

            // A POST with no body, or with a zero-length byte array, still gets an explicit
            // Content-Length of 0.
            if (Method == HTTPMethods.Post && (requestData == null || !requestData.Any()))
            {
                Request.SetHeader("Content-Length", "0");
            }

            // A negative value keeps BestHTTP's default. Zero counts as set and gives a zero
            // timespan. For example, 5f becomes 5 seconds.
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
            // Besides returning the generic status, ProcessResponse sets Status as a side effect
            // when the code is mapped.
            GenericStatus = ProcessResponse(Request);

            // Subclass result handling runs only for a mapped code, never after connection
            // failures or unexpected codes.
            if (GenericStatus == GenericNetworkStatus.OK)
            {
                HandleResponse();
            }
        }

        protected void Log(string s)
        {
            Debug.Log($"<color=orange>xNet:ApiRequests:</color> {s}");
        }

        /// <summary>
        /// Fills the status map before the base copy, so a copied request can process responses
        /// without having run Execute.
        /// </summary>
        public override void CopyFrom(ApiRequest request)
        {
            AddStatusHandlings(statusHandling);
            base.CopyFrom(request);
        }

        protected virtual void AddStatusHandlings(IDictionary<HttpStatusCode, TStatus> statusHandlings)
        {
            statusHandling[HttpStatusCode.OK] = (TStatus) (object) GenericResponseStatus.Ok;
        }

        protected virtual IDictionary<string, string> GetParameters()
        {
            return null;
        }

        /// <summary>
        /// Checks run in this order: null data or a null ContentType gives no body. Strings and
        /// primitives are sent as their ToString text in UTF-8; for example, 42 becomes the two
        /// bytes for "42" and true becomes "True". A byte array passes through unchanged. Anything
        /// else is serialized to JSON. The value of ContentType does not affect which encoding is
        /// chosen.
        /// </summary>
        private byte[] EncodeContentData()
        {
            var requestData = GetRequestData();
            if (requestData == null || ContentType == null)
            {
                return null;
            }

            var type = requestData.GetType();

            if (type == typeof(string) || type.IsPrimitive)
            {
                return System.Text.Encoding.UTF8.GetBytes(requestData.ToString());
            }

            if (type == typeof(byte[]))
            {
                return (byte[]) requestData;
            }

            if (JsonSerializer != null)
            {
                var json = JsonConvert.SerializeObject(requestData, JsonSerializer);
                return System.Text.Encoding.UTF8.GetBytes(json);
            }

            // Reached only for an object body when no JsonSerializer is set, so the request then
            // goes out without a body.
            return null;
        }

        /// <summary>
        /// The checks run in a fixed order: unfinished states, then transport failures, then 400,
        /// then the map lookup.
        /// </summary>
        public override GenericNetworkStatus ProcessResponse(HTTPRequest request)
        {
            if (request.State == HTTPRequestStates.Initial || request.State == HTTPRequestStates.Queued || request.State == HTTPRequestStates.Processing)
            {
                Debug.LogError($"REST request: {request}. Trying to process request that is not complete yet! Current state: {request.State}.");
                return GenericNetworkStatus.NotInitialized;
            }

            if (request.State == HTTPRequestStates.Error || request.State == HTTPRequestStates.Aborted ||
                request.State == HTTPRequestStates.ConnectionTimedOut || request.State == HTTPRequestStates.TimedOut)
            {
                // The warning is built from possibly null response parts inside a try block, so a
                // formatting error cannot stop the ConnectionFailed return.
                try
                {
                    Debug.LogWarning($"Failed to perform REST request {Uri}. State: '{request.State}', Response code: {request.Response?.StatusCode ?? -1}," +
                                     $"Error message: '{request.Response?.Message ?? "<none>"}', Exception:\n {request.Exception?.ToString() ?? "<null>"}.");
                }
                catch (Exception)
                {
                    Debug.Log("some error suppressed");
                }
                
                return GenericNetworkStatus.ConnectionFailed;
            }

            // A 400 reply is always InvalidRequest, even if a subclass maps 400, because this
            // check runs before the lookup.
            if (request.Response.StatusCode == 400)
            {
                Debug.LogError($"REST request {Uri}. Server refused our request. Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                Debug.LogError(request.Response.DataAsText);
                return GenericNetworkStatus.InvalidRequest;
            }

            if (!statusHandling.ContainsKey((HttpStatusCode) request.Response.StatusCode))
            {
                Debug.LogError($"REST request {Uri}. Unexpected response from server. Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                return GenericNetworkStatus.InvalidResponse;
            }

            // For example, a 404 from GetProfileRequest maps to GetProfileDataStatus.NotFound
            // while the generic status stays OK.
            Status = statusHandling[(HttpStatusCode) request.Response.StatusCode];
            return GenericNetworkStatus.OK;
        }
    }
}
