using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Modules.JuiceBar.UI.Windows
{
    /// <summary>
    /// Window that is used to show JuiceBar floor shop for customizing juice cafe
    /// </summary>
    public class JuiceBarShopWindow : View.UI.Windows.General.Window<JuiceBarShopWindowViewModel, ShopWindowOptions>
    {
        /// <summary>
        /// A new window type instance is returned on every read.
        /// </summary>
        public override View.UI.WindowType Type => new View.UI.WindowTypes.JuiceBarShopWindowType();

        protected override ShopWindowOptions DefaultOptions => new ShopWindowOptions { ScrollLocked = false };

        /// <summary>
        /// The options passed in are ignored; the categories are shown every time the window opens.
        /// </summary>
        protected override void ParseOptions(ShopWindowOptions opts)
        {
            ViewModel.ShowCategories();
        }
    }
}
