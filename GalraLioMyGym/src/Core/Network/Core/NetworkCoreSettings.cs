/*
 * Unity asset holding the network configuration: the host list, the boot file path, request
 * timeouts and save-upload timing. NetworkSettings loads it and fills BootRequestUri, which is not
 * serialized with the other fields.
 */
using System.Collections.Generic;
using GalraLio;
using GalraLio.InspectorHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class NetworkCoreSettings : ScriptableObject
    {
        [Header("Core Settings")]
        [ReorderableList]
        public List<string> hosts;
        /// <summary>
        /// The first entry of hosts is the boot host, so the list must hold at least one entry or
        /// reading this throws.
        /// </summary>
        public string bootHost => hosts[0];
        /// <summary>
        /// Auto-property, so Unity does not store it in the asset; it stays null until
        /// NetworkSettings.OnLoaded builds it from bootHostURLPath.
        /// </summary>
        public string BootRequestUri { get; set; }
        public string bootHostURLPath = "/data";
        public bool useReleaseServerInEditor;


        [Header("Connection Settings")]
        [Tooltip("Time to live for cached 'network boot' state (in seconds).")]
        public float networkStatusCacheTimeout = 900.0f;

        [Tooltip("Maximum time we want to wait to the request to finish after the connection is established (in seconds).\n\nUsed with BestHTTP backend, for UnityWebRequest this setting is ignored.")]
        public float timeout = 60.0f;

        [Tooltip("If set then if reading back the server's response fails, the request will fail immediately without retrying it again.\n\nUsed with BestHTTP backend, for UnityWebRequest this setting is ignored.")]
        public bool disableRetry = true;


        [Header("Sync options")]
        [SerializeField] public float saveUploadJobStartupDelay = 0.1f;
        [SerializeField] public float saveGameUploadRate = 30f;
        [SerializeField] public float saveGameUploadRateAfterFailure = 10f;


        [SerializeField]
        [Tooltip("Custom timeout for startup boot & login requests (in seconds). For other requests, default setting is used.\n\nUsed with BestHTTP backend, for UnityWebRequest this setting is ignored.")]
        public float startupLoginTimeout = 60.0f;

        [SerializeField]
        [Tooltip("Custom connection timeout for startup boot & login requests (in seconds). For other requests, default setting in NetworkCore is used.\n\nUsed with BestHTTP backend, for UnityWebRequest this setting is ignored.")]
        public float startupLoginConnectionTimeout = 20.0f;
    }
}
