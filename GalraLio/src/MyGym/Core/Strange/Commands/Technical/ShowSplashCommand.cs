/*
 * Shows the splash screen, retaining the command until the splash calls Release, so that a command
 * sequence waits for the show to finish.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class ShowSplashCommand : Command
    {
        [Inject]
        public ISplash Splash { get; set; }
        
        public override void Execute()
        {
            Retain();
            Splash.Show(Release);
        }
    }
}
