/*
 * Signal that passes one SetGameObjectActiveStateByTagRequest object as its payload.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using Commands.Technical;
    using strange.extensions.signal.impl;

    public class SetGameObjectActiveStateByTag : Signal<SetGameObjectActiveStateByTagRequest>
    {
    }
}
