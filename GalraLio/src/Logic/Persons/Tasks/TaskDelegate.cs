/*
 * Builds a task whose lifecycle hooks come from delegates in an Actions value rather than from a
 * subclass. Each hook falls back to a default when its delegate is null. Most defaults match the
 * base Task, but a missing onUpdate makes the task complete on its first update, and a missing
 * isInterruptable makes it non-interruptable.
 */
using System;
using Core;

namespace Logic.Persons.Tasks
{
	public class TaskDelegate : Task
	{
        /// <summary>
        /// Every delegate receives the task itself, so callers can reach person or call SetTask or
        /// AddTask from inside a hook.
        /// </summary>
        public struct Actions
        {
            public Func<Task, bool> onStart;
            public Action<Task> onActivated, onDeactivated;
            public Func<Task, float, Task.UpdateResult> onUpdate;
            public Action<Task> onAborted;
            public Func<Task, bool> onPreviousSiblingCanceled;
            public Func<Task, bool> onChildCanceled;
            public Func<Task, bool> isInterruptable;
        }
        Actions actions;
		public TaskDelegate(Person person, Actions actions)
			: base(person)
		{
			this.actions = actions;
		} 

        protected override bool isInterruptable { get { return actions.isInterruptable != null && actions.isInterruptable(this); } }

        #region Task Event Handlers
		protected override UpdateResult OnUpdate(float dt)
		{
			// Unlike the base Task, which keeps running, a delegate task without onUpdate reports
			// Complete at once.
			return actions.onUpdate == null ? UpdateResult.Complete : actions.onUpdate(this, dt);
        }

        protected override bool OnStart()
        {
            return actions.onStart == null ? true : actions.onStart(this);
        }

		protected override void OnActivated()
		{
            if (actions.onActivated != null) actions.onActivated(this);
		}

		protected override void OnDeactivated()
		{
            if (actions.onDeactivated != null) actions.onDeactivated(this);
		}

		protected override void OnAborted()
		{
            if (actions.onAborted != null) actions.onAborted(this);
		}

        protected override bool OnPreviousSiblingCanceled()
        {
            return actions.onPreviousSiblingCanceled == null ? true : actions.onPreviousSiblingCanceled(this);
        }

        protected override bool OnChildCanceled()
        {
            return actions.onChildCanceled == null ? true : actions.onChildCanceled(this);
        }
		#endregion
	}
}
