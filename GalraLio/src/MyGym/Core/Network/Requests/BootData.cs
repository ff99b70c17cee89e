/*
 * Holds the boot response read from JSON: maintenance state and message, a forced version, and
 * server addresses keyed by app version.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Requests
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BootData
    {
        [JsonProperty("message")] public string maintenanceMessage = string.Empty;
        /// <summary>
        /// If the JSON omits maintenance, the value stays true.
        /// </summary>
        [JsonProperty("maintenance")] public bool maintenance = true;

        [JsonProperty("force_update_to")] public string ForcedVersion { get; private set; }
        private string chosenServer = null;

        [JsonProperty("servers")] public IDictionary<string, string> Servers { get; private set; }

        public string ServerAddress
        {
            get
            {
                if (chosenServer != null)
                {
                    return chosenServer;
                }

                // The running Application.version is looked up first, then "default"; for example,
                // version 1.2 with no "1.2" key uses the "default" entry. The result is cached, so
                // later reads skip the lookup.
                chosenServer = Servers.ContainsKey(Application.version)
                    ? Servers[Application.version]
                    : Servers["default"];

                return chosenServer;
            }
        }
    }
}
