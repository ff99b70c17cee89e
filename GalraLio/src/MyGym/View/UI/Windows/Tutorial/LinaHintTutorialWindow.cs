/*
 * Pop-up hint window showing Lina with a message whose localization id and alignment come from
 * LinaHintWindowOptions. Unlike FullLinaWindow, the id is handed to the view model unresolved.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    public class LinaHintTutorialWindow : Window<LinaHintViewModel, LinaHintWindowOptions>
    {
        public override WindowType Type
        {
            get { return new WindowTypes.LinaHint(); }
        }

        public override LeanTweenType? TweenType
        {
            // notUsed is returned instead of null, so this window opts out of a LeanTween
            // animation explicitly.
            get { return LeanTweenType.notUsed; }
        }

        protected override LinaHintWindowOptions DefaultOptions
        {
            get
            {
                // The default uses an empty id rather than null, and RightAlignment stays false.
                return new LinaHintWindowOptions
                {
                    LocId = string.Empty
                };
            }
        }

        public override bool IsPopUp
        {
            get { return true; }
        }

        protected override void ParseOptions(LinaHintWindowOptions options)
        {
            ViewModel.MessageLocId = options.LocId;
            ViewModel.RightAlignment = options.RightAlignment;
        }
    }

    public class LinaHintWindowOptions : IWindowOptions
    {
        public string LocId { get; set; }

        public bool RightAlignment { get; set; }
    }
}
