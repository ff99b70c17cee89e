/*
 * Signal that carries one string, which DynamicTransportCommand dispatches with its ToString()
 * text.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Custom
{
    public class InstallModuleChannel : Signal<string>
    {
    }
}
