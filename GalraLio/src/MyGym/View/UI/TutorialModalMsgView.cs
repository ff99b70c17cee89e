/*
 * Tutorial modal view whose write-only title and content properties forward text to genericView,
 * and which reports its window type as the tutorial message modal.
 */
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI {
    public class TutorialModalMsgView : UIBaseView {
        public TutorialModalMsgView() : base() { }

        public string title {
            set {
                // Write-only; the keys txtTitle and txtContent must match what genericView.SetText
                // looks up.
                genericView.SetText("txtTitle", value);
            }
        }

        public string content {
            set {
                genericView.SetText("txtContent", value);
            }
        }

        public override WindowType Type {
            get {
                // Each read builds a new instance.
                return new WindowTypes.TutorialMsgModal();
            }
        }
    }
}
