/*
 * Base class for server messages. It holds the id and date read from JSON, an arrival hook and an
 * outdated check that subclasses override, and Remove, which asks the server to delete the message
 * by its Id.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network;
using GalraLio.Utils;

namespace GalraLio.MyGym.Network.Messages
{
    public abstract class Message
    {
        [Inject] public IServerApi ServerApi { get; set; }

        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("date")] public DateTime Date { get; set; }
        public virtual void OnMessageArrived()
        {
        }

        public virtual bool IsOutdated => false;

        /// <summary>
        /// Is async void, so callers cannot wait for the removal to finish.
        /// </summary>
        public async void Remove()
        {
            Debug.Log("Removing message");
            await ServerApi.RemoveMessageAsync(Id);
        }
    }
}
