/*
 * Loads the NetworkCoreSettings asset through the generic inspector-settings loader.
 */
using GalraLio.MyGym.Core.Strange.Entities;

namespace GalraLio.MyGym.Core.Network.Core {
    public class NetworkSettings : InspectorSettings<NetworkCoreSettings> { }
}
