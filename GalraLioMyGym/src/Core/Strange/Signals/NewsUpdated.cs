/*
 * Signal with no argument that ShowNewsCommand dispatches at the start of every run.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class NewsUpdated : Signal { }
}
