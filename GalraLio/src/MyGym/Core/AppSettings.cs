/*
 * Defines a settings asset, creatable from Unity's Create menu, that holds a support email, the
 * main scene name and two async texture upload time slices. An InspectorSettings subclass wraps
 * it.
 */
using UnityEngine;
using GalraLio.MyGym.Core.Strange.Entities;

namespace GalraLio.MyGym.Core
{
    [CreateAssetMenu]
    public class AppSettingsData : ScriptableObject
    {
        [Header("General")]
        public string SupportEmail;
        [Header("Scenes")]
        public string MainSceneName;
        /// <summary>
        /// Both slices are in milliseconds, as used by QualitySettings.asyncUploadTimeSlice: 33 by
        /// default during startup and 4 in game.
        /// </summary>
        [Header("System settings")]
        [Tooltip("Async Texture upload time when starting game, until splash screen. See QualitySettings.asyncUploadTimeSlice documentation for details.")]
        [SerializeField]
        public int AsyncUploadTimeSliceStartup = 33;
        [SerializeField]
        [Tooltip(
            "Async Texture upload time when starting game, until splash screen. See QualitySettings.asyncUploadTimeSlice documentation for details.")]
        public int AsyncUploadTimeSliceInGame = 4;
    }
    public class AppSettings : InspectorSettings<AppSettingsData>
    {
    }
}
