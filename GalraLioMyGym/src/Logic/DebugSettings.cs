/*
 * Debug options shown in the Unity inspector: which profile to log in as, whether to use local
 * saves, and which purchase or save-parsing failures to simulate.
 */
using GalraLio.MyGym.Core.Strange.Entities;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic
{
    using UnityEngine.Assertions;

    public class DebugSettingsData : ScriptableObject
    {
        [Header("Login as (readonly)")]
        [Tooltip("Leave blank to use Profile Id")]
        public string ClientId;
        [Tooltip("Ignored if Client ID set")]
        public string ProfileId;
        [Header("Other options")]
        public bool UseLocalSave;
        [Header("Testing")]
        [Tooltip("Return error response instead of actual check")]
        public bool SimulatePurchaseResponse;
        [Tooltip("Throw some exception during processing local and remoote save")]
        public bool SimulateSaveParsingError;
        [Tooltip("Returning error value")]
        public PurchaseFailureReason ReasonToSimulate;
    }

	public class DebugSettings: InspectorSettings<DebugSettingsData>
	{
	    /// <summary>
	    /// Each read creates a fresh DebugSettingsData through ScriptableObject.CreateInstance. Its
	    /// fields therefore hold their defaults, and a change made to one returned instance is not
	    /// seen by the next read.
	    /// </summary>
	    public override DebugSettingsData Data
	    {
	        get
	        {
	            var settings = ScriptableObject.CreateInstance<DebugSettingsData>();

	            return settings;
	        }
	    }
	}
}
