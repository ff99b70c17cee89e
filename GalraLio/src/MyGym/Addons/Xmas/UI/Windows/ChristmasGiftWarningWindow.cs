/*
 * Opens the Christmas gift warning window and hands the options' Reason to the view model, whose
 * setter turns it into localized text. Default options leave Reason at the enum's zero value.
 */
#region

using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    public class ChristmasGiftWarningWindow : Window<ChristmasGiftWarningWindowViewModel, ChristmasGiftWarningWindowOptions>
    {
        public override WindowTypes Type
        {
            get { return WindowTypes.ChristmasGiftsWarning; }
        }

        protected override ChristmasGiftWarningWindowOptions DefaultOptions
        {
            get { return new ChristmasGiftWarningWindowOptions(); }
        }

        protected override void ParseOptions(ChristmasGiftWarningWindowOptions options)
        {
            ViewModel.Reason = options.Reason;
        }
    }
}
