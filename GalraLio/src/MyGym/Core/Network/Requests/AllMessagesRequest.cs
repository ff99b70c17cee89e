/*
 * Fetches the current client's mailbox with a GET and decodes the reply as MessagesResponseData.
 * The only request data is the start time given to the constructor, wrapped in
 * MessagesRequestData.
 */
using System;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Requests
{
	public class AllMessagesRequest : ApiRequest<GenericResponseStatus, MessagesResponseData>
    {
        private readonly DateTime fromTime;

        public AllMessagesRequest(DateTime fromTime)
        {
            this.fromTime = fromTime;
        }

        public override string Uri
        {
            get { return string.Format("api/mailbox/{0}", CurrentClientId); }
        }

        public override HTTPMethods Method { get { return HTTPMethods.Get; } }

        /// <summary>
        /// Builds a fresh payload on each call, so every send carries the same fromTime.
        /// </summary>
        protected override object GetRequestData()
        {
            var data = new MessagesRequestData();
            data.date = fromTime;
            return data;
        }
    }

    /// <summary>
    /// Request payload holding just the start date.
    /// </summary>
    public class MessagesRequestData
    {
        [JsonProperty]
        public DateTime date;
    }
}
