/*
 * Warning window that copies the reason from its options into the view model, where it becomes
 * localized text.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    public class ChristmasGiftWarningWindow
        : Window<ChristmasGiftWarningWindowViewModel, ChristmasGiftWarningWindowOptions>
    {
        public override WindowType Type => new ChristmasGiftsWarning();
        /// <summary>
        /// Default options leave Reason at the enum's default value.
        /// </summary>
        protected override ChristmasGiftWarningWindowOptions DefaultOptions => new ChristmasGiftWarningWindowOptions();

        protected override void ParseOptions(ChristmasGiftWarningWindowOptions opts)
        {
            ViewModel.Reason = opts.Reason;
        }
    }

    public class ChristmasGiftWarningWindowOptions : IWindowOptions
    {
        public WarningReason Reason { get; set; }
    }
}
