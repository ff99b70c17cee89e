/*
 * Binds the unlock window to its view model. The window identifies itself with the Unlock marker
 * type, and both the first options and later updated options pass the same view data and unlock
 * callback to SetData, so an update re-renders the whole window.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.UnlockWindow
{
	public class UnlockWindow : UpdateableWindow<UnlockWindowViewModel, UnlockWindowOptions>
	{
		public override WindowType Type => new Unlock();
		
		protected override UnlockWindowOptions DefaultOptions => new UnlockWindowOptions
		{
			GymUnlockViewData = null
		};

		protected override void ParseOptions(UnlockWindowOptions opts)
		{
			ViewModel.SetData(opts.GymUnlockViewData, opts.OnUnlockPressed);
		}

		protected override void ParseUpdatedOptions(UnlockWindowOptions options)
		{
			ViewModel.SetData(options.GymUnlockViewData, options.OnUnlockPressed);
		}
	}
}
