/*
 * Base class for logic facades paired with a presenter. Prepare wires the two together, runs
 * PreStart and Start, and schedules Update and LateUpdate every frame. OnPresenterDestroyed undoes
 * that wiring and then calls CleanUp.
 */
using System;

using GalraLio.MyGym.Logic.FacadesBase;

using UnityEngine;

namespace GalraLio.MyGym.Logic.FacadesBase
{
	public abstract class LogicComponent<TPresenter, TLogic> : LogicComponent, ILogic<TLogic, TPresenter>
		where TPresenter : class, IPresenter<TLogic, TPresenter>
		where TLogic : class, ILogic<TLogic, TPresenter>
	{
		#region Cached References
		protected TPresenter Presenter;
		#endregion

		/// <summary>
		/// Order matters: PreStart runs before the presenter pairing and Start after it. The
		/// started signal fires only once Start has finished.
		/// </summary>
		public void Prepare(TPresenter presenter)
		{
			Presenter = presenter;
			PreStart();

			Subscribe(Presenter);
			Presenter.Subscribe(this as TLogic);
			Start();

			LogicComponentStartedSignal.Dispatch(this);
			Coroutiner.PerformOnUpdate(Update);
			Coroutiner.PerformOnLateUpdate(LateUpdate);
		}

		protected override void Deconstruct()
		{
			//nothing to do, facades are destroyed on scene unload
		}

		public void OnPresenterDestroyed(TPresenter presenter)
		{
			Coroutiner.StopAction(Update);
			Coroutiner.StopAction(LateUpdate);
			Unsubscribe(presenter);
			presenter.Unsubscribe(this as TLogic);
			CleanUp();
		}

		protected virtual void Update() { }
		
		protected virtual void LateUpdate() { }

		protected virtual void Subscribe(TPresenter t) { }

		protected virtual void Unsubscribe(TPresenter t) { }
	}
}
