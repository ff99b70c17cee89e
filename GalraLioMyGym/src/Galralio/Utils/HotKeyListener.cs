/*
 * A strange View that only receives four injected dependencies, a window request, a rewarder and
 * two reload objects, with no behaviour of its own.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.Utils
{    
    public class HotKeyListener : strange.extensions.mediation.impl.View
    {
        [Inject] public WindowWithOptionsRequest Request { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public ReloadGym ReloadGym { get; set; }
        [Inject] public ReloadGameCompletely ReloadGameCompletely { get; set; }
    }
}
