/*
 * Configures the consent prompt window: it passes the caller's result callback from its options to
 * the view model, uses no tween, shows on the global UI, and overrides background clicks with an
 * empty handler.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Legal.Views
{
    public class ConsentWindow : Window<ConsentWindowViewModel, ConsentWindowOptions>
    {
        public override WindowType Type => new LegalConsent();
        protected override ConsentWindowOptions DefaultOptions => new ConsentWindowOptions();
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;
        public override bool ShowOnGlobalUi => true;

        protected override void ParseOptions(ConsentWindowOptions opts)
        {
            // The view model invokes this callback when the user picks either answer.
            ViewModel.Callback = opts.ResultCallback;
        }

        public override void OnBackgroundClick()
        {
        }
    }
}
