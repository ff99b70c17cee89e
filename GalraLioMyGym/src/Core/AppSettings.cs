/*
 * Exposes AppSettingsData through the generic InspectorSettings base and adds no members.
 */
using GalraLio.MyGym.Core.Strange.Entities;

namespace GalraLio.MyGym.Core
{
    public class AppSettings : InspectorSettings<AppSettingsData>
    {
    }
}
