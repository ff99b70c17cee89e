/*
 * Applies settings for the whole startup: whether failed Unity assertions throw, taken from a
 * debug flag, and the async upload time slice used while loading, which LaunchGameCommand later
 * replaces with the in-game value.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class CheckForCorrectStartCommand : Command
    {
        [Inject] public QuitFromApp QuitFromApp { get; set; }
        [Inject] public AppSettings AppSettings { get; set; }
		
        public override void Execute()
        {
            Assert.raiseExceptions = CoreDebugHacks.assertRaisesException;
            QualitySettings.asyncUploadTimeSlice = AppSettings.Data.AsyncUploadTimeSliceStartup;
        }
    }
}
