/*
 * Configures the terms of use window: it passes the acceptance action from its options to the view
 * model, uses no tween, shows on the global UI, and overrides background clicks with an empty
 * handler.
 */
using System;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Legal.Views
{
    public class TermsOfUseWindow : Window<TermsOfUseWindowViewModel, TermsOfUseWindowOptions>
    {
        public override WindowType Type => new TermsOfUse();
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;
        public override bool ShowOnGlobalUi => true;
        protected override TermsOfUseWindowOptions DefaultOptions => new TermsOfUseWindowOptions();
        
        protected override void ParseOptions(TermsOfUseWindowOptions opts)
        {
            // UserLegal supplies this action, and running it records acceptance and moves on to
            // the consent prompt.
            ViewModel.OnTermsAccepted = opts.OnAccepted;
        }

        public override void OnBackgroundClick()
        {
        }
    }
}
