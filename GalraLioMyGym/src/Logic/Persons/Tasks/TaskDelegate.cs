/*
 * Turns a Task into a set of optional callbacks, so behaviour can be supplied from outside without
 * writing a subclass. Each Task hook forwards to the matching Settings delegate and passes the
 * task itself. A missing delegate gets a fixed default: it starts, it cannot be interrupted, it
 * completes on its first update after the delay, and it accepts sibling and child finishes.
 */
using GalraLio.MyGym.Logic.Persons;
using System;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
	public class TaskDelegate : Task
	{
		public struct Settings
		{
			public Func<Task, bool> onStart;
			public Action<Task> onActivated;
			public Action<Task> onDeactivated;
			public Func<Task, float, Task.UpdateResult> onUpdate;
			public Action<Task> onAborted;
			public Func<Task, bool, Task, bool> onPreviousSiblingFinished;
			public Func<Task, bool, Task, bool> onChildFinished;
			public Func<Task, bool> isInterruptable;
			public float updateDelay;
		}

		/// <summary>
		/// Counts down from settings.updateDelay, which is copied again on every activation.
		/// </summary>
		float updateDelay;

		public Settings settings { get; private set; }

		public TaskDelegate(Settings settings)
		{
			this.settings = settings;
		}

		protected override bool isInterruptable => settings.isInterruptable != null && settings.isInterruptable(this);
		protected override bool OnStart() => settings.onStart == null || settings.onStart(this);
		/// <summary>
		/// With an updateDelay of 0.5 and dt of 0.2, the delay goes to 0.3, then 0.1, then -0.1.
		/// The third update is the first that calls onUpdate, and it does so on the same frame the
		/// delay runs out.
		/// </summary>
		protected override UpdateResult OnUpdate(float dt)
		{
			if (updateDelay > 0f)
				updateDelay -= dt;

			if (updateDelay <= 0.0f)
			{
				return settings.onUpdate != null ? settings.onUpdate(this, dt) : UpdateResult.Complete;
			}
			else
			{
				return UpdateResult.Running;
			}
		}
		protected override void OnAborted() => settings.onAborted?.Invoke(this);
		protected override void OnActivated()
		{
			updateDelay = settings.updateDelay;
			settings.onActivated?.Invoke(this);
		}
		protected override void OnDeactivated() => settings.onDeactivated?.Invoke(this);
		protected override bool OnPreviousSiblingFinished(bool isCanceled, Task sibling) => settings.onPreviousSiblingFinished == null || settings.onPreviousSiblingFinished(this, isCanceled, sibling);
		protected override bool OnChildFinished(bool isCanceled, Task child) => settings.onChildFinished == null || settings.onChildFinished(this, isCanceled, child);
	}
}
