/*
 * A debug-only command that recursively deletes the app's persistent data folder and then its
 * temporary cache folder, and after that dispatches the quit signal with false.
 */
using System.IO;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Debug
{
	public class ResetAccountCommand : DebugCommand
	{
		[Inject]
		public QuitFromApp QuitFromApp { get; set; }


		protected override void DebugAction()
		{
			var directoryPersistentDataPath = new DirectoryInfo(Application.persistentDataPath);
			directoryPersistentDataPath.Delete(true);
			var tempCachePath = new DirectoryInfo(Application.temporaryCachePath);
			tempCachePath.Delete(true);

			QuitFromApp.Dispatch(false);
		}
	}
}
