/*
 * Declares the Christmas tutorial window and a Christmas greeting window. The tutorial window
 * passes a message and a button label from its options into its view model. The greeting window
 * only names its window type and uses the base view model.
 */
namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    using View.UI;
    using View.UI.WindowTypes;
    using MyGym.View.UI.Windows.General;

    public sealed class ChristmasTutorialWindow :
        Window<ChristmasTutorialWindowViewModel, ChristmasTutorialWindowOptions>
    {        
        public override WindowType Type
        {
            get { return new ChristmasTutorial(); }
        }

        protected override ChristmasTutorialWindowOptions DefaultOptions
        {
            // Default options leave both texts null.
            get { return new ChristmasTutorialWindowOptions(); }
        }

        protected override void ParseOptions(ChristmasTutorialWindowOptions opts)
        {
            ViewModel.Message = opts.Message;
            ViewModel.ButtonText = opts.ButtonText;
        }

        /// <summary>
        /// Overrides the base background-click handling with an empty body, so a click on the
        /// background does nothing in this window.
        /// </summary>
        public override void OnBackgroundClick()
        {
        }
    }

    public sealed class ChristmasTutorialWindowOptions : IWindowOptions
    {
        public string Message { get; set; }
        public string ButtonText { get; set; }
    }

    public class ChristmasMerryChristmasWindow : Window<WindowViewModel>
    {
        public override WindowType Type
        {
            get { return new ChristmasMerryChristmas(); }
        }
    }
}
