/*
 * Base for one API call. Subclasses supply the endpoint path, perform the exchange in Execute and
 * map the finished BestHTTP request to a GenericNetworkStatus in ProcessResponse. BootData and
 * Settings must be assigned before FullUri or the timeouts are read. The protected Request holds
 * the finished exchange, which CopyFrom can take from another instance.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using JetBrains.Annotations;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network.Core;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Requests {
    public abstract class ApiRequest {
        protected HTTPRequest Request;

        [CanBeNull] public string CurrentClientId { get; set; }
        public abstract string Uri { get; }
        
        public NetworkBootData BootData { get; set; }
        public JsonSerializerSettings JsonSerializer { get; set; }
        public NetworkCoreSettings Settings { get; set; }

        public virtual bool NeedBootRequest => true;
        public virtual bool NeedLogin => true;
        protected virtual string ServerAddress => BootData.gameServer;
        /// <summary>
        /// RequestCache keys on this value: server "srv" and Uri "users/me" give "srv/users/me".
        /// </summary>
        public string FullUri => $"{ServerAddress}/{Uri}";

        public GenericNetworkStatus GenericStatus { get; set; }
        public virtual CachingOptions Caching => CachingOptions.NoCaching;
        public virtual bool OnlyOneAtTime => false;

        public virtual float ConnectionTimeout => Settings.timeout;
        public virtual float Timeout => Settings.timeout;

        public ApiResponse Response => new ApiResponse {
            GenericStatus = GenericStatus
        };

        public abstract Task Execute(CancellationToken token);
        public abstract GenericNetworkStatus ProcessResponse(HTTPRequest request);

        /// <summary>
        /// Adopts another instance's finished request and reprocesses it through this instance's
        /// ProcessResponse. HandleResponse runs only on OK, so a cache hit fills this object as if
        /// it had executed.
        /// </summary>
        public virtual void CopyFrom(ApiRequest request) {
            Request = request.Request;
            GenericStatus = ProcessResponse(Request);
            if (GenericStatus == GenericNetworkStatus.OK) {
                HandleResponse();
            }
        }

        protected virtual void HandleResponse() { }

        /// <summary>
        /// Local UTC minus the server's RFC 1123 Date header: local 12:00:05 against server
        /// 12:00:00 gives +5 s. The result is zero when the request is unfinished or the header is
        /// missing or malformed.
        /// </summary>
        public TimeSpan TimeDifferenceFromServer() {
            var now = DateTime.UtcNow;

            if (Request?.Response == null || Request.State != HTTPRequestStates.Finished) {
                return TimeSpan.Zero;
            }

            var dateHeader = Request.Response.GetFirstHeaderValue("Date");
            if (string.IsNullOrEmpty(dateHeader)) {
                Debug.LogWarning("Missing Wrong \"Date\" header format in request's response.");
                return TimeSpan.Zero;
            }

            if (!DateTime.TryParseExact(dateHeader, "r", CultureInfo.InvariantCulture.DateTimeFormat,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var serverTime)) {
                Debug.LogWarningFormat(
                    $"Wrong \"Date\" header format in request's response, must be in RFC-1123 format: '{dateHeader}'.");
                return TimeSpan.Zero;
            }

            return now - serverTime;
        }
    }
}
