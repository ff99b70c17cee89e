/*
 * Keeps the command retained while analytics initialise asynchronously, releasing it once
 * InitAsync finishes so the surrounding sequence waits.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
	public class InititalizeAnalyticsCommand: Command
	{
		[Inject] public IAnalytics AnalyticsManager { get; set; }
		public override async void Execute()
		{
			Retain();

			await AnalyticsManager.InitAsync();
			
			Release();
		}
	}
}
