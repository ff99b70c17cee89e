/*
 * Builds a task from optional callbacks held in a Settings value instead of a subclass, and each
 * hook falls back to the base behaviour when its callback is null. The callbacks receive the task
 * itself, so they can reach its person and settings. Its one piece of own state is a countdown
 * that holds off onUpdate for settings.updateDelay seconds after each activation.
 */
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
            public Func<Task, float, UpdateResult> onUpdate;
            public Action<Task> onAborted;
            public Func<Task, bool, Task, bool> onPreviousSiblingFinished;
            public Func<Task, bool, Task, bool> onChildFinished;
            /// <summary>
            /// A null callback means the task is not interruptable.
            /// </summary>
            public Func<Task, bool> isInterruptable;
            /// <summary>
            /// Seconds to wait after activation before onUpdate is first called.
            /// </summary>
            public float updateDelay;
        }

        public TaskDelegate(Settings settings)
        {
            this.settings = settings;
        }

        public Settings settings { get; private set; }

        protected override bool isInterruptable { get { return settings.isInterruptable != null && settings.isInterruptable(this); } }

        protected override bool OnStart()
        {
            return settings.onStart == null ? true : settings.onStart(this);
        }
        protected override UpdateResult OnUpdate(float dt)
        {
            // Example: updateDelay 0.5 with dt 0.2 gives 0.3 and 0.1, each returning Running, then
            // -0.1 on the third call, which runs onUpdate in that same call. Without onUpdate the
            // task completes as soon as the delay runs out.
            if (updateDelay > 0.0f)
            {
                updateDelay -= dt;
            }

            if (updateDelay <= 0.0f)
            {
                return settings.onUpdate == null ? UpdateResult.Complete : settings.onUpdate(this, dt);
            }
            else
            {
                return UpdateResult.Running;
            }
        }

        protected override void OnAborted()
        {
            settings.onAborted?.Invoke(this);
        }
        protected override void OnActivated()
        {
            // The delay restarts on every activation, including when the task is restarted after
            // its children finish.
            updateDelay = settings.updateDelay;
            settings.onActivated?.Invoke(this);
        }
        protected override void OnDeactivated()
        {
            settings.onDeactivated?.Invoke(this);
        }

        protected override bool OnPreviousSiblingFinished(bool isCanceled, Task sibling)
        {
            // A null callback accepts the handoff.
            return settings.onPreviousSiblingFinished == null || settings.onPreviousSiblingFinished(this, isCanceled, sibling);
        }
        protected override bool OnChildFinished(bool isCanceled, Task child)
        {
            return settings.onChildFinished == null || settings.onChildFinished(this, isCanceled, child);
        }

        float updateDelay;
    }
}
