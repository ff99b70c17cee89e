/*
 * Hides the splash and keeps the command retained until the hide callback releases it.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
	public class RemoveSplashCommand : Command
	{
		[Inject] public ISplash Splash { get; set; }

		public override void Execute()
		{
			Retain();
			Splash.Hide(Release);
		}
	}
}
