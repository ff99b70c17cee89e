/*
 * Command that, when executed, requests the user report window by dispatching its window type,
 * without options, on the injected window request signal.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.UserReport
{
    public class TestOpenUserReportCommand : Command
    {
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        public override void Execute()
        {
            WindowRequestSignal.Dispatch(new UserReportWindowType());
        }
    }
}
