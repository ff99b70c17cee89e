/*
 * Dispatches WindowHideRequest with no arguments, for its listeners to hide windows.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class CloseWindowsCommand : Command
    {
        [Inject] public WindowHideRequest WindowHideRequest { get; set; }
        
        public override void Execute()
        {
            WindowHideRequest.Dispatch();
        }
    }
}
