/*
 * View model base holding the panel that owns it, assigned by HudPanel<T>.Start.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    public abstract class HudPanelViewModel : strange.extensions.mediation.impl.View
    {
        public HudPanel Panel { get; set; }
    }
}
