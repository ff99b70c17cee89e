/*
 * Window that opens the gift-box view. ParseOptions copies the gift count from the options into
 * the view model and hands the same count to the PlayMaker state machine as "GiftMax". It then
 * signals "SetupDone" and lets the view model report the opening to analytics.
 */
namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    using View.UI;
    using View.UI.WindowTypes;
    using MyGym.View.UI.Windows.General;

    /// <inheritdoc />
    /// <summary>
    /// Window for christmas gift.
    /// </summary>
    public class ChristmasGiftWindow : Window<ChristmasGiftWindowViewModel, ChristmasGiftWindowOptions>
    {
        /// <summary>
        /// Play maker FSM object for this window.
        /// </summary>
        public PlayMakerFSM WindowFsm;

        public override WindowType Type
        {
            get { return new ChristmasGift(); }
        }

        protected override ChristmasGiftWindowOptions DefaultOptions
        {
            // Options fall back to ten gifts.
            get { return new ChristmasGiftWindowOptions { GiftCount = 10 }; }
        }

        protected override void ParseOptions(ChristmasGiftWindowOptions opts)
        {
            // Both counters start equal, so the counter text reads, for example, "10/10" before
            // any box is opened.
            ViewModel.GiftsLeft = ViewModel.GiftCount = opts.GiftCount;
            WindowFsm.FsmVariables.GetFsmInt("GiftMax").Value = opts.GiftCount;
            WindowFsm.SendEvent("SetupDone");
            ViewModel.OnWindowOpening();
        }
    }

    public class ChristmasGiftWindowOptions : IWindowOptions
    {
        public int GiftCount { get; set; }
    }
}
