/*
 * Shows the splash and stays retained until the splash's completion callback releases the command.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
	public class ShowSplashCommand :Command
	{
		[Inject] public ISplash Splash { get; set; }

		public override void Execute()
		{
			Retain();
			Splash.Show(Release);
		}
	}
}
