/*
 * HUD button that on click dispatches the injected WindowWithOptionsRequestSignal with the
 * subclass's window type and Options, which stays null unless it is set or overridden.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using strange.extensions.signal.impl;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public abstract class HudWindowOpener : HudButton
    {
        public abstract WindowTypes Type { get; }

        [Inject]
        public WindowWithOptionsRequestSignal WindowWithOptionsRequestSignal { get; set; }

        public virtual IWindowOptions Options { get; set; }
        
        protected override void OnClick()
        {
            WindowWithOptionsRequestSignal.Dispatch(Type, Options);
        }
    }
}
