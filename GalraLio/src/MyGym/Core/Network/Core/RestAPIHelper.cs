/*
 * Builds BestHTTP requests for REST endpoints and turns completed responses into a status chosen
 * by the caller, plus optional decoded data. CreateRequest builds the URL and encodes the body.
 * ProcessRequestResponse checks the request state and HTTP code, matches the code against the
 * endpoint's responseHandling table and checks the body and Content-Type. ParseResponseData then
 * decodes the content. Statuses travel as ints boxed through object, so TStatus must be int or an
 * int-backed enum, or the casts throw.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using BestHTTP;
using Object = System.Object;

namespace GalraLio.MyGym.Core.Network.Core {

	public static class RestAPIHelper {

		public static HTTPRequest CreateRequest(
			string server,
			RestRequestInfo requestInfo, 
			object requestData, 
			JsonSerializerSettings jsonSerializerSettings,
			params object[] apiParameters) {

			string apiUrl; 
			// With null or empty parameters the path is appended to the server as is. Otherwise
			// each parameter becomes a '/' segment: server "srv", path "/users" and parameters (5,
			// "x") give "srv/users/5/x".
			if (apiParameters == null || apiParameters.Length <= 0) {
				apiUrl = string.Format("{0}{1}", server, requestInfo.apiURL);
			} else {
				apiUrl = BuildURLString(server, requestInfo.apiURL, apiParameters);
			}

			// This is null when there is no data or no request content type, and when a
			// non-primitive object comes without serializer settings. A null body gets no
			// Content-Type header.
			byte[] rawData = EncodeContentData(ref requestData, requestInfo, jsonSerializerSettings);

			Debug.Log($"Created url {apiUrl}");
			HTTPRequest request = SetMandatoryRequestHeaders(new HTTPRequest(new Uri(apiUrl), requestInfo.method));

			if (rawData != null) {
				request.SetHeader("Content-Type", requestInfo.requestContentType);
				request.RawData = rawData;
			}

			// A POST with a missing or empty body still sends an explicit Content-Length of zero.
			if (requestInfo.method == HTTPMethods.Post) {
				if (rawData == null || !rawData.Any()) {
					request.SetHeader("Content-Length", "0");
				}
			}

			return request;
		}

		/// <summary>
		/// Validates the response and checks for errors.
		/// </summary>
		/// <returns>The resulting status of the request.</returns>
		/// <param name="request">HTTPRequest instance.</param>
		/// <param name="requestInfo">Information about given REST request.</param>
		public static TStatus ProcessRequestResponse<TStatus>(HTTPRequest request, RestRequestInfo requestInfo, JsonSerializerSettings jsonSerializerSettings, out Object responseData) where TStatus : struct{
			responseData = null;

			int status = default(int);
			
			// A request still Initial, Queued or Processing has no result yet, so it yields the
			// default status 0.
			if(request.State == HTTPRequestStates.Initial || request.State == HTTPRequestStates.Queued || request.State == HTTPRequestStates.Processing) {
				Debug.LogErrorFormat("REST request: {0}. Trying to process request that is not complete yet! Current state: {1}.", requestInfo, request.State);
				return (TStatus)(object)status;
			}
			
			Debug.Log($"Processing response for REST request {requestInfo}. State: '{request.State}', Response code: {request.Response?.StatusCode ?? -1}.");

			Debug.Log($"Request State: {request.State}");
			
			// Any transport failure (error, abort or either timeout) maps to ConnectionError. The
			// logging is wrapped so that an exception while formatting the message cannot replace
			// that status.
			if (request.State == HTTPRequestStates.Error || request.State == HTTPRequestStates.Aborted || request.State == HTTPRequestStates.ConnectionTimedOut || request.State == HTTPRequestStates.TimedOut) {
				try {
					Debug.LogWarning(
						$"Failed to perform REST request {requestInfo}. State: '{request.State}', Response code: {request.Response?.StatusCode ?? -1}," +
						$"Error message: '{request.Response?.Message??"<none>"}', Exception:\n {request.Exception?.ToString() ?? "<null>"}.");
				}
				catch (Exception) { }

				status = (int)GenericNetworkStatus.ConnectionError;
				return (TStatus)(object)status;
			}

			// From here on Response is read without null checks. A 400 is handled before the table
			// is consulted, so a table entry for 400 is never reached.
			if (request.Response.StatusCode == 400) {
				status = (int) GenericNetworkStatus.ServerSideError;
				Debug.LogErrorFormat(
					$"REST request {requestInfo}. Server refused our request. Response code: {request.Response.StatusCode}, " +
					$"Error message: '{request.Response.Message}'.");
				return (TStatus)(object)status;
			}

			// With no handling table, 200 means OK with no data, and any other code means
			// InvalidResponse.
			if (requestInfo.responseHandling == null || requestInfo.responseHandling.Length == 0) {
				if (request.Response.StatusCode == 200) {
					return (TStatus)(object)GenericNetworkStatus.OK;
				}

				Debug.LogErrorFormat(
					$"REST request {requestInfo}. Unexpected response from server. Response code: {request.Response.StatusCode}, " +
					$"Error message: '{request.Response.Message}'.");
				return (TStatus)(object) GenericNetworkStatus.InvalidResponse;
			}

			// The first entry whose responseCode matches decides the result, and any later
			// duplicates are ignored.
			var handlingIndex = Array.FindIndex(requestInfo.responseHandling, x => x.responseCode == request.Response.StatusCode);
			if (handlingIndex < 0) {
				Debug.LogErrorFormat(
					$"REST request {requestInfo}. Unexpected response from server. Response code: {request.Response.StatusCode}, " +
					$"Error message: '{request.Response.Message}'.");
				return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
			}

			var rh = requestInfo.responseHandling[handlingIndex];
			// An entry without a data type returns its own statusCode and leaves responseData
			// null.
			if (rh.responseDataType == null) {
				return (TStatus)(object)rh.statusCode;
			}

			if (request.Response.Data == null || request.Response.Data.Length <= 0) {
				
				Debug.LogErrorFormat(
					$"REST request {requestInfo}. Invalid response from server: empty content when it expected." +
					$"Response code: {request.Response.StatusCode}, " +
					$"Error message: '{request.Response.Message}'.");
				return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
			}

			// At least one Content-Type value must contain the expected type as a substring. A
			// missing header also fails, because the null result falls back to true.
			if (rh.contentType != null && (request.Response.GetHeaderValues("Content-Type")?.All(s => !s.Contains(rh.contentType)) ?? true)) {
				Debug.LogError(
					$"REST request {requestInfo}. Wrong response Content-Type header. Response code: {request.Response.StatusCode}. " +
					$"Expected Content-Type: '{rh.contentType}', server returned: '{request.Response.GetFirstHeaderValue("Content-Type")}'.");
				return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
			}

			var responseDataType = rh.responseDataType;
			var rhStatusCode = rh.statusCode;
			// Rejects types that are neither byte[] nor primitive when no JSON settings are given,
			// before any decoding is tried.
			if (responseDataType != typeof(byte[])
				&& !responseDataType.IsPrimitive
				&& jsonSerializerSettings == null) {
				Debug.LogErrorFormat(
					"REST request {0}. Unsupported response data type {1}. Response code: {2}.",
					requestInfo, responseDataType, request.Response.StatusCode);
				return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
			}

			return ParseResponseData<TStatus>(request, requestInfo, jsonSerializerSettings, ref responseData, responseDataType, rhStatusCode);
		}

		/// <summary>
		/// Decodes the body by the entry's type: byte[] from Base64 text, primitives through
		/// Convert.ChangeType, and other types through Json.NET. On success it returns the entry's
		/// statusCode. Any decoding exception is logged and becomes InvalidResponse, leaving
		/// responseData null.
		/// </summary>
		private static TStatus ParseResponseData<TStatus>(HTTPRequest request, 
			RestRequestInfo requestInfo,
			JsonSerializerSettings jsonSerializerSettings, 
			ref Object responseData,
			Type responseDataType,
			int rhStatusCode) where TStatus : struct {
			int status;

			if (responseDataType == typeof(byte[])) {
				try {
					// The body is read as Base64 text, not as raw bytes: "AQI=" yields {1, 2}.
					responseData = Convert.FromBase64String(request.Response.DataAsText);
					status = rhStatusCode;
				}
				catch (Exception exception) {
					Debug.LogErrorFormat(
						"REST request {0}. Failed to decode Base64 server's response data. " +
						"Response code: {1}, Error message: '{2}', Exception:\n{3}.",
						requestInfo, request.Response.StatusCode, request.Response.Message, exception.Message);
					status = (int)GenericNetworkStatus.InvalidResponse;
				}
			} else if (responseDataType.IsPrimitive) {
				try {
					// Uses the invariant culture, so a decimal separator in the text parses the same
					// under every locale.
					responseData = Convert.ChangeType(request.Response.DataAsText, responseDataType, System.Globalization.CultureInfo.InvariantCulture);
					status = rhStatusCode;
				}
				catch (Exception exception) {
					Debug.LogErrorFormat(
						"REST request {0}. Failed to convert response data to type {1}. " +
						"Response code: {2}, Error message: '{3}', Exception:\n{4}.",
						requestInfo, responseDataType, request.Response.StatusCode, request.Response.Message, exception.Message);
					status = (int)GenericNetworkStatus.InvalidResponse;
				}
			} else if (jsonSerializerSettings != null) {
				try {
					responseData = JsonConvert.DeserializeObject(request.Response.DataAsText, responseDataType, jsonSerializerSettings);
					status = rhStatusCode;
				}
				catch (Exception exception) {
					Debug.LogErrorFormat(
						"REST request {0}. Failed to parse JSON response data to type {1}. " +
						"Response code: {2}, Error message: '{3}', Exception:\n{4}.",
						requestInfo, responseDataType, request.Response.StatusCode, request.Response.Message, exception.Message);
					status = (int)GenericNetworkStatus.InvalidResponse;
				}
			} else{
				return (TStatus)(object)GenericNetworkStatus.InvalidResponse;
			}
			return (TStatus)(object)status;
		}
		
		/// <summary>
		/// With no JSON settings, an entry typed for a non-primitive, non-byte[] result yields
		/// InvalidResponse. The decoded data is discarded.
		/// </summary>
		public static TStatus ProcessRequestResponse<TStatus>(HTTPRequest request, RestRequestInfo requestInfo) where TStatus : struct {
			return ProcessRequestResponse<TStatus>(request, requestInfo, null, out _);
		}

		/// <summary>
		/// A non-OK status returns null data. An OK whose decoded object is not a TData becomes
		/// InvalidResponse; this includes null data, such as a plain 200 with no table.
		/// </summary>
		public static (TStatus, TData) ProcessRequestResponse<TStatus, TData>(HTTPRequest request, RestRequestInfo requestInfo, JsonSerializerSettings jsonSerializerSettings) 
			where TStatus : struct
			where TData : class {
			var status = ProcessRequestResponse<TStatus>(request, requestInfo, jsonSerializerSettings, out var rawResponseData);
			if ((GenericNetworkStatus) (object) status != GenericNetworkStatus.OK) {
				return (status, null);
			}

			if (!(rawResponseData is TData responseData)) {
				return ((TStatus)(object) GenericNetworkStatus.InvalidResponse, null);
			}

			return (status, responseData);
		}
		
		/// <summary>
		/// Each parameter is appended as its ToString text, unchanged, into a builder that starts
		/// with room for 128 characters.
		/// </summary>
		private static string BuildURLString(string server, string api, params object[] parameters) {
			var builder = new StringBuilder(server, 128).Append(api);
			foreach (var parameter in parameters) {
				builder.Append('/');
				builder.Append(parameter);
			}

			return builder.ToString();
		}

		private static HTTPRequest SetMandatoryRequestHeaders(HTTPRequest request) {

			return request;
		}

		/// <summary>
		/// Picks the encoding by runtime type: strings and primitives as UTF-8 text, byte[] as is,
		/// and other objects as UTF-8 JSON when settings are given.
		/// </summary>
		private static byte[] EncodeContentData(ref object requestData, RestRequestInfo requestInfo, JsonSerializerSettings jsonSerializerSettings) {

			if (requestData != null && requestInfo.requestContentType != null) {
				System.Type requestDataType = requestData.GetType();

				if (requestDataType == typeof(string)) {
					return Encoding.UTF8.GetBytes(requestData.ToString());
				}

				if (requestDataType == typeof(byte[])) {
					return (byte[]) requestData;
				}

				if (requestDataType.IsPrimitive) {
					return Encoding.UTF8.GetBytes(requestData.ToString());
				}

				if (jsonSerializerSettings != null) {
					var dataStr = JsonConvert.SerializeObject(requestData, jsonSerializerSettings);
					return Encoding.UTF8.GetBytes(dataStr);
				}
			}

			return null;
		}
	}
}
