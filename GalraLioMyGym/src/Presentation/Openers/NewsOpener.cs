/*
 * Opens the news window from either a click on the object or the mailbox's overhead UI action, and
 * does nothing while any tutorial is running.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.News;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers {
    public class NewsOpener : FeatureOpener {
        [Inject] public WindowRequestSignal WindowRequestSignal { get; set; }

        [Inject] public LogicTutorial LogicTutorial { get; set; }

        protected override void PrepareClickHandler() {
            base.PrepareClickHandler();
            MailboxCityObject mailboxCityObject = GetComponent<MailboxCityObject>();
            // Requires a MailboxCityObject on the same GameObject; the overhead action passes
            // default event data, which OnClick does not read.
            mailboxCityObject.overheadUiAction = () => OnClick(default);
        }

        protected override void OnClick(BaseEventData arg) {
            // While a tutorial runs the click is swallowed with no feedback.
            if (LogicTutorial.IsAnyTutorialRunning) {
            } else WindowRequestSignal.Dispatch(new NewsWindowType());
        }
    }
}
