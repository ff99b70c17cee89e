/*
 * Supplies debug settings, creating a fresh DebugSettingsData with default values on every read of
 * Data.
 */
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Entities;
using UnityEngine;

namespace GalraLio.MyGym.Logic
{
  public class DebugSettings : InspectorSettings<DebugSettingsData>
  {
    public override DebugSettingsData Data => ScriptableObject.CreateInstance<DebugSettingsData>();
  }
}
