/*
 * A signal carrying one bool; the game context runs SetHudGlobalViewModeCommand on each dispatch.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals {
    
    public class SwitchGlobalViewSignal : Signal<bool> { }
}
