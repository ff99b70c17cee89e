/*
 * Builds BestHTTP requests from a RestRequestInfo and turns finished responses into a status value
 * plus optional parsed data. CreateRequest joins server, API path and optional path parameters and
 * encodes the body; the ProcessRequestResponse overloads check the request state and HTTP code,
 * pick the matching ResponseHandling row, validate the content type and hand the body to
 * ParseResponseData. Statuses are built as ints or GenericNetworkStatus values and unboxed to
 * TStatus, so TStatus must be a type that boxed value can unbox to, such as an enum with the same
 * underlying type.
 */
using System.Linq;
using System.Net;
using System.Text;
using BestHTTP;
using Newtonsoft.Json;
using GalraLio;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Core.Network.Core
{
    public static class RestAPIHelper
    {
        public static HTTPRequest CreateRequest(string server, RestRequestInfo requestInfo, object requestData, JsonSerializerSettings jsonSerializerSettings, params object[] apiParameters)
        {
            // With parameters, each one is appended as its own path segment; without them, the API
            // path is appended to the server as is.
            string url = (apiParameters != null && apiParameters.Length != 0)
                ? BuildURLString(server, requestInfo.apiURL, apiParameters)
                : $"{server}{requestInfo.apiURL}";
            // Null when there is no body to send, in which case no Content-Type header or RawData
            // is set.
            byte[] data = EncodeContentData(ref requestData, requestInfo, jsonSerializerSettings);

            Debug.Log($"Created url {url}");

            // SetMandatoryRequestHeaders returns the request unchanged, so no extra headers are
            // added here.
            var request = SetMandatoryRequestHeaders(new HTTPRequest(new System.Uri(url), requestInfo.method));
            if (data != null)
            {
                request.SetHeader("Content-Type", requestInfo.requestContentType);
                request.RawData = data;
            }

            // A POST without body bytes gets an explicit zero Content-Length header.
            if (requestInfo.method == HTTPMethods.Post && (data == null || !data.Any()))
            {
                request.SetHeader("Content-Length", "0");
            }

            return request;
        }

        /// <summary>
        /// Returns 0 for an unfinished request, -3 for transport failures, -1 for HTTP 400,
        /// otherwise a status from responseHandling or a GenericNetworkStatus; responseData is set
        /// only when a row names a data type and parsing succeeds.
        /// </summary>
        public static TStatus ProcessRequestResponse<TStatus>(HTTPRequest request, RestRequestInfo requestInfo, JsonSerializerSettings jsonSerializerSettings, out object responseData) where TStatus : struct
        {
            responseData = null;
            int status = 0;

            // Returns status 0 without touching the response while BestHTTP still owns the
            // request.
            if (request.State == HTTPRequestStates.Initial || request.State == HTTPRequestStates.Queued || request.State == HTTPRequestStates.Processing)
            {
                Debug.LogErrorFormat("REST request: {0}. Trying to process request that is not complete yet! Current state: {1}.", requestInfo, request.State);
                return (TStatus) (object) status;
            }

            Debug.Log($"Processing response for REST request {requestInfo}. State: '{request.State}', Response code: {request.Response?.StatusCode ?? -1}.");
            Debug.Log($"Request State: {request.State}");

            
            // Transport failures end here with -3; any state not listed here or above is treated
            // as finished, so Response is read below without a null check.
            if (request.State == HTTPRequestStates.Error || request.State == HTTPRequestStates.Aborted || request.State == HTTPRequestStates.ConnectionTimedOut || request.State == HTTPRequestStates.TimedOut)
            {
                // The log call is wrapped so a failure while formatting the diagnostics cannot
                // turn a failed request into an exception.
                try
                {
                    Debug.LogWarning($"Failed to perform REST request {requestInfo}. State: '{request.State}', Response code: {request.Response?.StatusCode ?? -1}," +
                                     $"Error message: '{request.Response?.Message ?? "<none>"}', Exception:\n {request.Exception?.ToString() ?? "<null>"}.");
                }
                catch (System.Exception)
                {
                }
                status = -3;
                return (TStatus) (object) status;
            }

            // Check for mailformed request.
            if (request.Response.StatusCode == (int) HttpStatusCode.BadRequest)
            {
                // 400 is checked before the handling table, so a row for 400 in responseHandling
                // is never reached.
                status = -1;
                Debug.LogErrorFormat($"REST request {requestInfo}. Server refused our request. Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                return (TStatus) (object) status;
            }

            // If we did not define server responses start with 200 (OK) status code.
            if (requestInfo.responseHandling == null || requestInfo.responseHandling.Length == 0)
            {
                // With no handling table only 200 counts as success, and any body is ignored.
                if (request.Response.StatusCode == (int) HttpStatusCode.OK)
                {
                    return (TStatus) (object) GenericNetworkStatus.OK;
                }

                Debug.LogErrorFormat($"REST request {requestInfo}. Unexpected response from server. Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                return (TStatus) (object) (GenericNetworkStatus.InvalidResponse);
            }


            //Находит тот индекс респ хэнд, у которого код request.Response.StatusCode
            int ix = System.Array.FindIndex(requestInfo.responseHandling, x => x.responseCode == request.Response.StatusCode);
            // FindIndex takes the first row with this HTTP code, so later rows with the same code
            // are never used.
            if (ix < 0)
            {
                Debug.LogErrorFormat($"REST request {requestInfo}. Unexpected response from server. Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                return (TStatus) (object) GenericNetworkStatus.InvalidResponse;
            }

            RestRequestInfo.ResponseHandling rh = requestInfo.responseHandling[ix];


            // A row without a data type maps the code straight to its status and skips all body
            // checks.
            if (rh.responseDataType == null)
            {
                return (TStatus) (object) rh.statusCode;
            }

            // A row that names a data type requires a non-empty body.
            if (request.Response.Data == null || request.Response.Data.Length == 0)
            {
                Debug.LogErrorFormat($"REST request {requestInfo}. Invalid response from server: empty content when it expected." +
                                     $"Response code: {request.Response.StatusCode}, Error message: '{request.Response.Message}'.");
                return (TStatus) (object) GenericNetworkStatus.InvalidResponse;
            }

            // Substring match against each Content-Type value, so 'application/json;
            // charset=utf-8' satisfies 'application/json'; a missing header counts as a mismatch.
            if (rh.contentType != null && (request.Response.GetHeaderValues("Content-Type")?.All(s => !s.Contains(rh.contentType)) ?? true))
            {
                Debug.LogError($"REST request {requestInfo}. Wrong response Content-Type header. Response code: {request.Response.StatusCode}. "
                               + $"Expected Content-Type: '{rh.contentType}', server returned: '{request.Response.GetFirstHeaderValue("Content-Type")}'.");
                return (TStatus) (object) (GenericNetworkStatus.InvalidResponse);
            }

            var responseDataType = rh.responseDataType;
            var rhStatusCode = rh.statusCode;

            // string is not a primitive type, so string responses also need JSON settings here.
            if (responseDataType != typeof(byte[]) && !responseDataType.IsPrimitive && jsonSerializerSettings == null)
            {
                Debug.LogErrorFormat("REST request {0}. Unsupported response data type {1}. Response code: {2}.", requestInfo, responseDataType, request.Response.StatusCode);
                return (TStatus) (object) (GenericNetworkStatus.InvalidResponse);
            }

            return ParseResponseData<TStatus>(request, requestInfo, jsonSerializerSettings, ref responseData, responseDataType, rhStatusCode);
        }


        /// <summary>
        /// Converts the body by responseDataType: byte[] from Base64 text, primitives through
        /// Convert.ChangeType, anything else through Json.NET; any conversion exception is logged
        /// and yields InvalidResponse.
        /// </summary>
        private static TStatus ParseResponseData<TStatus>(HTTPRequest request, RestRequestInfo requestInfo, JsonSerializerSettings jsonSerializerSettings, ref object responseData, System.Type responseDataType, int rhStatusCode) where TStatus : struct
        {
            if (responseDataType == typeof(byte[]))
            {
                try
                {
                    // The body is read as Base64 text, not as raw bytes, while request bodies send
                    // a byte[] unchanged.
                    responseData = System.Convert.FromBase64String(request.Response.DataAsText);
                    return (TStatus) (object) rhStatusCode;
                }
                catch (System.Exception e)
                {
                    Debug.LogErrorFormat("REST request {0}. Failed to decode Base64 server's response data. Response code: {1}, Error message: '{2}', Exception:\n{3}.",
                        requestInfo, request.Response.StatusCode, request.Response.Message, e.Message);
                    return (TStatus) (object) GenericNetworkStatus.InvalidResponse;
                }
            }

            // Example: body '42' with type int gives 42; body '4x' throws FormatException and the
            // method returns InvalidResponse.
            if (responseDataType.IsPrimitive)
            {
                try
                {
                    // Uses the invariant culture for conversion, so the decimal separator does not
                    // depend on the locale.
                    responseData = System.Convert.ChangeType(request.Response.DataAsText, responseDataType, System.Globalization.CultureInfo.InvariantCulture);
                    return (TStatus) (object) rhStatusCode;
                }
                catch (System.Exception e)
                {
                    Debug.LogErrorFormat("REST request {0}. Failed to convert response data to type {1}. Response code: {2}, Error message: '{3}', Exception:\n{4}.",
                        requestInfo, responseDataType, request.Response.StatusCode, request.Response.Message, e.Message);
                    return (TStatus) (object) GenericNetworkStatus.InvalidResponse;
                }
            }

            if (jsonSerializerSettings != null)
            {
                try
                {
                    responseData = JsonConvert.DeserializeObject(request.Response.DataAsText, responseDataType, jsonSerializerSettings);
                    return (TStatus) (object) rhStatusCode;
                }
                catch (System.Exception e)
                {
                    Debug.LogErrorFormat("REST request {0}. Failed to parse JSON response data to type {1}. Response code: {2}, Error message: '{3}', Exception:\n{4}.",
                        requestInfo, responseDataType, request.Response.StatusCode, request.Response.Message, e.Message);
                    return (TStatus) (object) GenericNetworkStatus.InvalidResponse;
                }
            }

            return (TStatus) (object) GenericNetworkStatus.InvalidResponse;
        }


        /// <summary>
        /// Passes no serializer settings, so only byte[] and primitive response types can be
        /// parsed; other types give InvalidResponse.
        /// </summary>
        public static TStatus ProcessRequestResponse<TStatus>(HTTPRequest request, RestRequestInfo requestInfo) where TStatus : struct
        {
            object responseData;
            return ProcessRequestResponse<TStatus>(request, requestInfo, null, out responseData);
        }

        /// <summary>
        /// Data is returned only when the status equals GenericNetworkStatus.OK and the parsed
        /// object is a TData; a handled code mapped to another status returns null data even if its
        /// body parsed.
        /// </summary>
        public static (TStatus, TData) ProcessRequestResponse<TStatus, TData>(HTTPRequest request, RestRequestInfo requestInfo, JsonSerializerSettings jsonSerializerSettings)
            where TStatus : struct
            where TData : class
        {
            object responseData;
            var responseStatus = ProcessRequestResponse<TStatus>(request, requestInfo, jsonSerializerSettings, out responseData);

            if ((GenericNetworkStatus) (object) responseStatus != GenericNetworkStatus.OK)
            {
                return (responseStatus, null);
            }

            // A parsed object of the wrong type, or no data at all for an OK status, becomes
            // InvalidResponse.
            if (!(responseData is TData parsedDataObject))
            {
                return ((TStatus) (object) GenericNetworkStatus.InvalidResponse, null);
            }

            return (responseStatus, parsedDataObject);


        }

        #region Private functions

        /// <summary>
        /// Example: server 'S', api '/a', parameters 7 and 'b' give 'S/a/7/b'; each parameter goes
        /// through StringBuilder.Append(object), so its ToString text is used.
        /// </summary>
        private static string BuildURLString(string server, string api, params object[] parameters)
        {
            var sb = new StringBuilder(server, 128).Append(api);
            foreach (var parameter in parameters)
            {
                sb.Append('/');
                sb.Append(parameter);
            }

            return sb.ToString();
        }

        private static HTTPRequest SetMandatoryRequestHeaders(HTTPRequest request)
        {
            return request;
        }

        /// <summary>
        /// A body is produced only when both data and a request content type exist: strings and
        /// primitives as UTF-8 text of ToString, byte[] unchanged, other objects as JSON when
        /// settings are given, otherwise null.
        /// </summary>
        private static byte[] EncodeContentData(ref object requestData, RestRequestInfo requestInfo, JsonSerializerSettings jsonSerializerSettings)
        {
            if (requestData != null && requestInfo.requestContentType != null)
            {
                var type = requestData.GetType();
                if (type == typeof(string))
                {
                    return Encoding.UTF8.GetBytes(requestData.ToString());
                }

                if (type == typeof(byte[]))
                {
                    return (byte[]) requestData;
                }

                if (type.IsPrimitive)
                {
                    return Encoding.UTF8.GetBytes(requestData.ToString());
                }

                if (jsonSerializerSettings != null)
                {
                    var jsonString = JsonConvert.SerializeObject(requestData, jsonSerializerSettings);
                    return Encoding.UTF8.GetBytes(jsonString);
                }
            }

            return null;
        }

        #endregion
    }
}
