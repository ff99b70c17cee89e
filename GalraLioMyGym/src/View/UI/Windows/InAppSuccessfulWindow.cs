/*
 * Shows the result of an in-app purchase: when the options carry an item, the view model is told
 * the transaction is complete; otherwise it is told to wait for the transaction to end. The close
 * callback from the options is kept and run when the window closes. A background click closes the
 * window only when the view model allows it.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class InAppSuccessfulWindow : Window<InAppSuccessfulWindowViewModel, InAppWindowOptions>
    {
        public override WindowType Type => new GalraLio.MyGym.View.UI.WindowTypes.InApp();

        protected override InAppWindowOptions DefaultOptions => new InAppWindowOptions();

        protected override void ParseOptions(InAppWindowOptions opts)
        {
            // Stored because the options object is only seen in ParseOptions, while BeforeClose
            // needs the callback later.
            optsOnCloseAction = opts.OnCloseAction;
            if (opts.Item != null)
            {
                ViewModel.OnTransactionComplete(opts.Item);
            }
            else
            {
                ViewModel.WaitForTransactionEnd();
            }
        }

        private Action optsOnCloseAction;
        public override void BeforeClose()
        {
            base.BeforeClose();
            // Runs after the base close steps, so the callback sees the window already closing;
            // once (a callback that closes windows comes back here through CloseWindows).
            var onClose = optsOnCloseAction;
            optsOnCloseAction = null;
            onClose?.Invoke();
        }

        public override void OnBackgroundClick()
        {
            if (!ViewModel.CanCloseWindow) return;
            ViewModel.CloseWindow();
        }
    }

    public class InAppWindowOptions : IWindowOptions
    {
        public GalraLio.MyGym.Logic.Shop.Items.InAppItem Item { get; set; }
        public Action OnCloseAction { get; set; }
    }
}
