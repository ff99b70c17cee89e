/*
 * Parameterless Strange signal with no members of its own, marked with the Implements attribute.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using InspectorHelpers;
    using strange.extensions.signal.impl;

    [Implements]
    public class StyleUpdated : Signal
    {

    }
}
