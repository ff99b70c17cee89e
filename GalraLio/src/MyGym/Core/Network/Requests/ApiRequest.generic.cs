/*
 * Builds on the base request's status handling by turning a successful response body into a typed
 * Result. ProcessResponse lets the base class judge the response first. Only for an acceptable
 * code with a non-empty body does it reach ParseResponseData, which decodes byte[] from Base64,
 * converts primitives from the body text and deserializes anything else as JSON with
 * JsonSerializer. Result is not assigned when parsing is skipped or fails. Response copies Status,
 * GenericStatus and Result into a new object, so it reflects the request only once processing has
 * run.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Requests
{
    /// <summary>
    /// TResponse picks the parsing branch: byte[] and primitive types are handled directly, and
    /// every other type needs JsonSerializer.
    /// </summary>
    public abstract class ApiRequest<TStatus, TResponse> : ApiRequest<TStatus> where TStatus : struct
    {
        /// <summary>
        /// Assigned only on a successful parse in ParseResponseData and exposed to callers through
        /// Response.
        /// </summary>
        protected TResponse Result;

        protected ApiRequest()
        {
        }

        /// <summary>
        /// Only these codes carry a body; other handled codes, such as a mapped 404, return the
        /// base status without parsing.
        /// </summary>
        protected virtual HttpStatusCode[] AcceptableCodes => new[] {HttpStatusCode.OK};

        /// <summary>
        /// A new ApiResponse is built on every read, holding the values current at that moment, so
        /// reading it before ProcessResponse gives an unset Result.
        /// </summary>
        public ApiResponse<TStatus, TResponse> Response => new ApiResponse<TStatus, TResponse>
        {
            Status = Status,
            GenericStatus = GenericStatus,
            Result = Result
        };

        public override GenericNetworkStatus ProcessResponse(HTTPRequest request)
        {
            // The base call comes first; anything it does not return as OK is passed back
            // unchanged, and no body parsing is attempted.
            GenericNetworkStatus status = base.ProcessResponse(request);
            // Base failures pass through; handled but non-acceptable codes keep their OK status
            // without a Result.
            if (status != GenericNetworkStatus.OK || !AcceptableCodes.Contains((HttpStatusCode) request.Response.StatusCode))
            {
                return status;
            }

            // An acceptable code with an empty body is treated as a bad response.
            if (request.Response.Data == null || request.Response.Data.Length <= 0)
            {
                Debug.LogErrorFormat($"REST request {request}. Invalid response from server: empty content when it expected."
                                    + $"Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                return GenericNetworkStatus.InvalidResponse;
            }

            Type responseType = typeof(TResponse);
            // Non-byte, non-primitive responses need a JSON serializer; without one they fail
            // before parsing.
            if (responseType != typeof(byte[]) && !responseType.IsPrimitive && JsonSerializer == null)
            {
                Debug.LogErrorFormat(
                    "REST request {0}. Unsupported response data type {1}. Response code: {2}.",
                    request, responseType, request.Response.StatusCode);
                return GenericNetworkStatus.InvalidResponse;
            }

            return ParseResponseData(request);
        }

        /// <summary>
        /// Picks one branch from TResponse. A branch catches its own conversion error, logs it and
        /// returns InvalidResponse without touching Result, so no parse error escapes this method.
        /// </summary>
        private GenericNetworkStatus ParseResponseData(HTTPRequest request)
        {
            Type responseType = typeof(TResponse);

            GenericNetworkStatus processingStatus;
            // byte[] responses arrive as Base64 text, e.g. "AQID" decodes to bytes 1, 2, 3.
            if (responseType == typeof(byte[]))
            {
                try
                {
                    // The cast goes through object because C# allows no direct conversion from
                    // byte[] to an unconstrained type parameter; it only succeeds because this
                    // branch runs when TResponse is byte[].
                    Result = (TResponse) (object) Convert.FromBase64String(request.Response.DataAsText);
                    processingStatus = GenericNetworkStatus.OK;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat(
                        "REST request {0}. Failed to decode Base64 server's response data. Response code: {1}, Error message: '{2}', Exception:\n{3}.",
                        request, request.Response.StatusCode, request.Response.Message, e.Message
                    );
                    processingStatus = GenericNetworkStatus.InvalidResponse;
                }
            }
            else if (responseType.IsPrimitive)
            {
                try
                {
                    // Primitive responses are the raw body text converted, e.g. "42" to int 42.
                    Result = (TResponse) Convert.ChangeType(request.Response.DataAsText, responseType, CultureInfo.InvariantCulture);
                    processingStatus = GenericNetworkStatus.OK;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat(
                        "REST request {0}. Failed to convert response data to type {1}. Response code: {2}, Error message: '{3}', Exception:\n{4}.",
                        request, responseType, request.Response.StatusCode, request.Response.Message, e.Message
                    );
                    processingStatus = GenericNetworkStatus.InvalidResponse;
                }
            }
            else if (JsonSerializer != null)
            {
                try
                {
                    // The body text is deserialized into TResponse's runtime type using the
                    // serializer settings from the base class.
                    Result = (TResponse) JsonConvert.DeserializeObject(request.Response.DataAsText, responseType,
                        JsonSerializer);
                    processingStatus = GenericNetworkStatus.OK;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat(
                        "REST request {0}. Failed to parse JSON response data to type {1}. Response code: {2}, Error message: '{3}', Exception:\n{4}.",
                        request, responseType, request.Response.StatusCode, request.Response.Message, e.Message
                    );
                    processingStatus = GenericNetworkStatus.InvalidResponse;
                }
            }
            else
            {
                // Reached only for a non-primitive, non-byte[] type with no JsonSerializer;
                // ProcessResponse returns before calling here in that case.
                return GenericNetworkStatus.InvalidResponse;
            }

            return processingStatus;
        }
    }
}
