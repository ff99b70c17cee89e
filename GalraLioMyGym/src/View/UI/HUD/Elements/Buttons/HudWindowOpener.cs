/*
 * Base for HUD buttons that open a window. A click on an enabled component dispatches
 * WindowWithOptionsRequest with the subclass's window type and the current Options, which stay
 * null unless a subclass or caller sets them.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.View.UI.Windows.General;

	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public abstract class HudWindowOpener : HudButton
	{
		public abstract WindowType Type { get; }

		#region Injections

		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

		#endregion Injections

		public virtual IWindowOptions Options { get; set; }

		protected override void OnClick()
		{
			if (this.enabled)
			{
				WindowWithOptionsRequest.Dispatch(Type, Options);
			}
		}
	}
}
