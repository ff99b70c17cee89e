/*
 * Logs the current client id in, sending only whether to switch to itself, and is limited to one
 * at a time. Startup logins use their own connection and total timeouts. Both 200 and 201 are
 * accepted; 201 marks a newly created client id, and the returned login data is then filled with
 * that id.
 */
using System.Collections.Generic;
using System.Net;
using BestHTTP;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class LoginRequest : ApiRequest<LoginStatus, LoginData>
    {
        private struct LoginApiPostRequestData
        {
            [JsonProperty("switch")] public bool switchToSelf;

            public LoginApiPostRequestData(bool switchToSelf)
            {
                this.switchToSelf = switchToSelf;
            }
        }
        public override bool NeedLogin => false;

        public override bool IsAllowedInReadOnly => true;

        public override HTTPMethods Method => HTTPMethods.Post;

        public override string Uri => $"/api/login/{CurrentClientId}";

        public override bool OnlyOneAtTime => true;

        public override float ConnectionTimeout => IsStartupLogin
            ? Settings.startupLoginConnectionTimeout
            : base.ConnectionTimeout;

        public override float Timeout => IsStartupLogin ? Settings.startupLoginTimeout : base.Timeout;

        protected override object GetRequestData()
        {
            return new LoginApiPostRequestData(SwitchToSelf);
        }

        public bool IsStartupLogin { get; }

        public bool SwitchToSelf { get; }

        public bool IsNewClientId { get; private set; }

        /// <summary>
        /// Stays ConnectionFailed until a reply sets it.
        /// </summary>
        public override LoginStatus Status { get; protected set; } = LoginStatus.ConnectionFailed;

        public LoginRequest(bool isStartupLogin = false, bool switchToSelf = false)
        {
            IsStartupLogin = isStartupLogin;
            SwitchToSelf = switchToSelf;
        }

        /// <summary>
        /// Created must be accepted here so its body is parsed; the status map then turns it into
        /// OK.
        /// </summary>
        protected override HttpStatusCode[] AcceptableCodes => new[] {HttpStatusCode.OK, HttpStatusCode.Created};

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, LoginStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.Created] = LoginStatus.OK;
        }

        protected override void HandleResponse()
        {
            if (Status == LoginStatus.OK)
            {
                // Reads the raw HTTP code because both 200 and 201 end up as LoginStatus.OK.
                IsNewClientId = Request.Response.StatusCode == (int) HttpStatusCode.Created;

                if (IsNewClientId)
                {
                    // For a new id, the server's data is overwritten with the id just sent, as
                    // both the last and the active client.
                    Result.lastClientId = CurrentClientId;
                    Result.activeClientId = CurrentClientId;
                }
            }
        }
    }
}
