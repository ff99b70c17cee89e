/*
 * GETs the current client's profile and checks that it carries save data. A 404 is mapped to
 * NotFound on top of the base 200 entry, so a missing profile is a completed exchange with its own
 * status, not a failure. HandleResponse then checks a successful reply and marks it invalid when
 * no save text came back.
 */
using System;
using System.Net;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class GetProfileRequest : ApiRequest<GetProfileDataStatus, GetProfileResponseData>
    {
        public override bool NeedLogin => false;
        public override bool IsAllowedInReadOnly => true;
        public override HTTPMethods Method => HTTPMethods.Get;
        public override string Uri => $"/api/profile/{CurrentClientId}";

        protected override void AddStatusHandlings(System.Collections.Generic.IDictionary<HttpStatusCode, GetProfileDataStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.NotFound] = GetProfileDataStatus.NotFound;
        }

        /// <summary>
        /// Any status other than OK, such as NotFound, passes through untouched.
        /// </summary>
        protected override void HandleResponse()
        {
            if (Status != GetProfileDataStatus.OK)
            {
                return;
            }
            // A null Result, or a save that is null or empty, downgrades an OK to InvalidResponse.
            if (!string.IsNullOrEmpty(Result?.save))
            {
                ;
            }
            else
            {
                Status = GetProfileDataStatus.InvalidResponse;
            }
        }
    }

    public class GetProfileResponseData
    {
        public string save;
        public DateTime client_time;
        public DateTime profile_saved;

        public GetProfileResponseData(string save, DateTime client_time, DateTime profileSaved)
        {
            this.save = save;
            this.client_time = client_time;
            this.profile_saved = profileSaved;
        }

        /// <summary>
        /// Starts with an empty save and MinValue times. HandleResponse treats such an object as
        /// invalid.
        /// </summary>
        public GetProfileResponseData()
        {
            save = string.Empty;
            client_time = DateTime.MinValue;
            profile_saved = DateTime.MinValue;
        }
    }
}
