/*
 * Fetches boot data from a separate boot host, needing neither login nor an earlier boot, and
 * turns it into a server status. HandleResponse compares the app version with the server's minimal
 * and required versions and checks its maintenance flag. BootData also picks the server address
 * for this app version. Replies with an OK or outdated-version verdict may be cached for the
 * configured network status timeout.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.Utils;
using UnityEngine;
using Application = UnityEngine.Application;


namespace GalraLio.MyGym.Core.Network.Requests
{
    public class BootRequest : ApiRequest<GenericNetworkStatus, BootData>
    {
        public override bool NeedBootRequest => false;

        public override bool NeedLogin => false;

        public override bool IsAllowedInReadOnly => true;

        public override BestHTTP.HTTPMethods Method => BestHTTP.HTTPMethods.Get;
        public override ContentType ContentType => ContentType.TextPlain;

        public override string Uri => Settings.BootRequestUri;

        /// <summary>
        /// Getter-only overrides, fixed by whichever constructor runs: either copied from another
        /// request or given directly.
        /// </summary>
        public override float ConnectionTimeout { get; }
        public override float Timeout { get; }

        protected override string ServerAddress => Settings.bootHost;

        public BootRequest(ApiRequest request)
        {
            ConnectionTimeout = request.ConnectionTimeout;
            Timeout = request.Timeout;
        }

        public BootRequest(float connectionTimeout, float timeout)
        {
            ConnectionTimeout = connectionTimeout;
            Timeout = timeout;
        }

        /// <summary>
        /// CanBeCached is evaluated when called, so it reads the reply's status at that moment. An
        /// outdated-version result is cached just like OK, while maintenance or invalid results are
        /// not.
        /// </summary>
        public override CachingOptions Caching => new CachingOptions
        {
            Enabled = true,
            ExpirationSeconds = (int) Settings.networkStatusCacheTimeout,
            CanBeCached = () => Response != null && Response.GenericStatus == GenericNetworkStatus.OK &&
                                (Status == GenericNetworkStatus.OK ||
                                 Status == GenericNetworkStatus.OutdatedVersion)
        };

        protected override void AddStatusHandlings(IDictionary<HttpStatusCode, GenericNetworkStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.NotFound] = GenericNetworkStatus.OutdatedVersion;
        }

        protected override void HandleResponse()
        {
            // A status already mapped from the response (e.g. 404 as OutdatedVersion) stays.
            if (Status != GenericNetworkStatus.OK)
            {
                return;
            }
            // An accepted reply whose JSON parsed to null is downgraded to InvalidResponse.
            if (Result == null)
            {
                Status = GenericNetworkStatus.InvalidResponse;
            }
            else
            {
                var current = new ExtendedVersion(Application.version).ToVersion();
                var supportedVersion = Result.GetSupportedVersion();

                // Checks run in order. App 1.2 with minimal 1.3 is outdated. With minimal 1.0 and
                // required 1.5 it is OK with NewestApi set, and maintenance is not checked in that
                // case. Only an app at or above the required version can be flagged for
                // maintenance.
                if (supportedVersion.Minimal > current)
                {
                    Status = GenericNetworkStatus.OutdatedVersion;
                }
                else if (supportedVersion.Required > current)
                {
                    NewestApi = true;
                    Status = GenericNetworkStatus.OK;
                }
                else if (Result.maintenance)
                {
                    Status = GenericNetworkStatus.ServerMaintenance;
                }
                else
                {
                    Status = GenericNetworkStatus.OK;
                }
            }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BootData
    {
        [JsonProperty("message")] public string maintenanceMessage = string.Empty;

        /// <summary>
        /// Starts true, so a reply without a maintenance key counts as maintenance.
        /// </summary>
        [JsonProperty("maintenance")] public bool maintenance = true;

        [JsonProperty("force_update_to")] public string ForcedVersion { get; private set; }

        [JsonProperty("versions")] Dictionary<string, VersionConfig> Versions { get; set; }

        [JsonProperty("servers")] public IDictionary<string, string> Servers { get; private set; }


        private string chosenServer;

        /// <summary>
        /// Chosen on first read from the entry keyed by the app version, or else the default entry,
        /// and then reused. Later changes to Servers are not seen.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                if (chosenServer != null)
                {
                    return chosenServer;
                }

                chosenServer = Servers.ContainsKey(Application.version)
                    ? Servers[Application.version]
                    : Servers["default"];
                return chosenServer;
            }
        }

        /// <summary>
        /// Uses the android entry of versions. If that lookup throws for any reason, both bounds
        /// fall back to force_update_to.
        /// </summary>
        public SupportedVersion GetSupportedVersion()
        {
            VersionConfig versionConfig;

            try
            {
                versionConfig = Versions["android"];
            }
            catch
            {
                versionConfig = new VersionConfig
                {
                    minimal = ForcedVersion,
                    required = ForcedVersion
                };
            }

            return versionConfig.ToSupportedVersion();
        }
    }

    [Serializable]
    class VersionConfig
    {
        public string minimal;
        public string required;

        public SupportedVersion ToSupportedVersion()
        {
            return new SupportedVersion
            {
                Minimal = new ExtendedVersion(minimal).ToVersion(),
                Required = new ExtendedVersion(required).ToVersion(),
            };
        }
    }
}
