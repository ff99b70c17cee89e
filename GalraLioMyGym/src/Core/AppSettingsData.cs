/*
 * Asset with app-wide configuration edited in the Unity inspector: contact and legal link strings,
 * the main scene name, a remote-config switch, and two async texture upload time slices.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
    /// <summary>
    /// CreateAssetMenu lets instances be created from the Assets menu, so these values live in the
    /// asset rather than in code.
    /// </summary>
    [CreateAssetMenu]
    public class AppSettingsData : ScriptableObject
    {
        [Header("Links")]
        [UsedImplicitly]
        public string SupportEmail;
        public string GalraLioSite;
        public string FacebookId;
        public string InstagramId;
        public string PrivacyPolicy;
        [UsedImplicitly]
        public string TermsOfUse;

        [Header("Scenes")]
        [UsedImplicitly]
        public string MainSceneName;

        [Tooltip("Using Remote Configs")]
        [UsedImplicitly]
        public bool UseRemoteConfig;

        /// <summary>
        /// The time slices are in milliseconds per frame, the unit of Unity's
        /// QualitySettings.asyncUploadTimeSlice. The startup default of 33 allows much more upload
        /// work per frame than the in-game 4.
        /// </summary>
        [Header("System settings")]
        [Tooltip("Async Texture upload time when starting game, until splash screen. " +
            "See QualitySettings.asyncUploadTimeSlice documentation for details.")]
        [SerializeField]
        [UsedImplicitly]
        public int AsyncUploadTimeSliceStartup = 33;

        [Tooltip("Async Texture upload time when starting game, until splash screen. " +
            "See QualitySettings.asyncUploadTimeSlice documentation for details.")]
        [SerializeField]
        public int AsyncUploadTimeSliceInGame = 4;
    }
}
