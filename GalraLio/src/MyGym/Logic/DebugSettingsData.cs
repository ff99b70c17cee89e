/*
 * Debug options stored as a ScriptableObject: an optional client or profile ID to log in as, and
 * whether to use a local save.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic
{
  public class DebugSettingsData : ScriptableObject
  {
    [Header("Login as (readonly)")]
    [Tooltip("Leave blank to use Profile Id")]
    public string ClientId;

    [Tooltip("Ignored if Client ID set")]
    public string ProfileId;

    [Header("Other options")]
    public bool UseLocalSave;
  }
}
