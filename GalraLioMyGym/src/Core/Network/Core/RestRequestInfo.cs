/*
 * Describes one REST endpoint for RestAPIHelper: HTTP method, API path, the Content-Type of the
 * request body, and an optional table mapping HTTP response codes to status values and expected
 * body types. All properties are set only through the constructors.
 */
using System;
using BestHTTP;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class RestRequestInfo
    {
        /// <summary>
        /// One row of the table: responseCode is matched against the HTTP status, statusCode is
        /// what the caller gets back, and responseDataType, when set, makes a body mandatory and
        /// drives parsing.
        /// </summary>
        public struct ResponseHandling
        {
            public int responseCode { get; private set; }
            public int statusCode { get; private set; }
            public string contentType { get; private set; }
            public Type responseDataType { get; private set; }

            public ResponseHandling(int responseCode, int statusCode)
            {
                this.responseCode = responseCode;
                this.statusCode = statusCode;
                contentType = null;
                responseDataType = null;
            }

            /// <summary>
            /// contentType defaults to JSON; passing null explicitly turns off the Content-Type
            /// check for this row.
            /// </summary>
            public ResponseHandling(int responseCode, int statusCode, Type responseDataType, string contentType = RestRequestInfo.contentTypeApplicationJson)
            {
                this.responseCode = responseCode;
                this.statusCode = statusCode;
                this.contentType = contentType;
                this.responseDataType = responseDataType;
            }
        }


        public const string contentTypeApplicationJson = "application/json";
        public const string contentTypeApplicationOctetStream = "application/octet-stream";
        public const string contentTypeTextPlain = "text/plain";

        public HTTPMethods method { get; private set; }
        public string apiURL { get; private set; }
        /// <summary>
        /// When null, RestAPIHelper sends no body even if request data is given.
        /// </summary>
        public string requestContentType { get; private set; }

        /** This is an optional parameter.
		 * If not given, 200 OK status code is expected and any data in response is ignored.
		 */
        public ResponseHandling[] responseHandling { get; private set; }

        public RestRequestInfo(HTTPMethods method, string apiURL)
        {
            this.method = method;
            this.apiURL = apiURL;
            requestContentType = null;
            responseHandling = null;
        }

        public RestRequestInfo(HTTPMethods method, string apiURL, string requestContentType)
        {
            this.method = method;
            this.apiURL = apiURL;
            this.requestContentType = requestContentType;
            this.responseHandling = null;
        }

        /// <summary>
        /// Calling this with no rows gives an empty array, which RestAPIHelper treats the same as
        /// null: only 200 succeeds.
        /// </summary>
        public RestRequestInfo(HTTPMethods method, string apiURL, params ResponseHandling[] responseHandling)
        {
            this.method = method;
            this.apiURL = apiURL;
            requestContentType = null;
            this.responseHandling = responseHandling;
        }

        public RestRequestInfo(HTTPMethods method, string apiURL, string requestContentType, params ResponseHandling[] responseHandling)
        {
            this.method = method;
            this.apiURL = apiURL;
            this.requestContentType = requestContentType;
            this.responseHandling = responseHandling;
        }

        /// <summary>
        /// Format used in RestAPIHelper log messages to identify the request.
        /// </summary>
        public override string ToString()
        {
            return $"{method} '{apiURL}'";
        }
    }
}
