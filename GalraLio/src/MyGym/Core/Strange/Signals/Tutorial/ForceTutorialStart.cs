/*
 * Signal that passes one string payload to listeners of forced tutorial starts.
 */
namespace GalraLio.MyGym.Core.Strange.Signals.Tutorial
{
    using strange.extensions.signal.impl;

    [Implements]
    public class ForceTutorialStart : Signal<string>
    {
    }
}
