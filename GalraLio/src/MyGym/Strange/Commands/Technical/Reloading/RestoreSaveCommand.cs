/*
 * Reports the Loading step to listeners and then asks SaveHolder to restore its snapshot, such as
 * the one ReloadMyGymCommand or LoadAndCheckAnotherGymCommand stores.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
	public class RestoreSaveCommand : Command
	{
		[Inject]
		public SaveHolder SaveHolder
		{
			get;
			set;
		}

		[Inject("Offline")]
		public ISaveIoWorker LocalWorker
		{
			get;
			set;
		}

		[Inject]
		public SavePipeline SavePipeline
		{
			get;
			set;
		}

		[Inject]
		public PerformingLoadingStep PerformingLoadingStep
		{
			get;
			set;
		}

		public override void Execute()
		{
			PerformingLoadingStep.Dispatch(LoadingStep.Loading);
			SaveHolder.RestoreSnapshot();
		}
	}
}
