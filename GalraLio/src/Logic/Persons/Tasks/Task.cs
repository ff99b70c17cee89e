using System.Collections.Generic;
using Core;
using UnityEngine;

namespace Logic.Persons.Tasks
{
    /// <summary>
    /// Task is an element that composes character logic.
    /// </summary>
    /// <remarks>
    /// Task's job is to be based class of the 'PersonTask', it provides basic state and logic for tasks.
    /// </remarks>
    public abstract class Task
	{
		public Task(Person person)
		{
			_person = person;
			children = new List<Task>(childsCapacity);
		}
		
		/// <summary>
		/// Only children[0] runs; later children wait in order and start when they reach the front.
		/// A task with children forwards Start, Activate, Deactivate and interruptable to that
		/// first child.
		/// </summary>
		public bool  interruptable { get { return !hasChildren ? isInterruptable : children[0].interruptable; } }
		public Person    person    { get { return _person; } }
		public bool      hasChildren    { get { return children.Count > 0; } }
		public bool      active    { get { return _active; } }
        protected virtual bool isInterruptable { get { return false; } }


		/// <summary>
		/// Sets the new task by starting it and replacing last child.
		/// </summary>
		/// <returns><c>true</c>, if task was set, <c>false</c> otherwise.</returns>
		/// <param name="newTask">New task.</param>
		public bool SetTask(Task newTask)
		{
			// The running child is aborted and queued children dropped; a task with no children
			// deactivates itself. Returns false when newTask is null or its Start fails, leaving
			// this task childless and inactive.
			if (hasChildren)
			{
				children[0].Abort();
				children.Clear();
			}
			else
				Deactivate();

			if (newTask != null && newTask.Start())
			{
				if (hasChildren)
					children[children.Count - 1] = newTask;
				else children.Add(newTask);
			}

			return hasChildren;
		}

		/// <summary>
		/// Adds the new task by starting it and making it the last child.
		/// </summary>
		/// <param name="newTask">New task.</param>
		public void AddTask(Task newTask)
		{
			if (newTask == null) return;

			// With no children the new task is started at once and dropped if Start fails;
			// otherwise it is queued unstarted and starts when it reaches the front.
			if (!hasChildren)
			{
				Deactivate();

				if (newTask.Start())
					children.Add(newTask);
			}
			else children.Add(newTask);
		}

		/// <summary>
		/// Finds a task of type T. Searches first child if not recursive, or a whole tree of tasks if recursive.
		/// </summary>
		/// <typeparam name="T">Desired type of the task.</typeparam>
		/// <param name="recursive">If set to <c>true</c> recursive.</param>
		public T FindTask<T>(bool recursive) where T : Task
		{
            // This task itself is checked first; without recursion nothing else is searched.
            // Recursion walks all children depth first, queued ones included.
            if (this is T) return this as T;

			if (recursive)
				foreach (var task in children)
				{
					T tt = task.FindTask<T>(recursive);
					if (tt != null) return tt;
				}
			return null;
		}

        public void PostLoad(float timePassed)
        {
            // Children get the elapsed time before this task's own hook.
            foreach (var task in children)
			{
                task.PostLoad(timePassed);
			}
			
            OnPostLoad(timePassed);
        }

		/// <summary>
		/// Update the task with specified deltaTime. Times represented in seconds (float point).
		/// </summary>
		/// <param name="dt">Delta time.</param>
		public UpdateResult Update(float dt)
		{
			if (!hasChildren)
			{
				// A leaf that was aborted reports Canceled without calling OnUpdate.
				return !_aborted ? OnUpdate(dt) : UpdateResult.Canceled;
			}
			else
			{
				var result = children[0].Update(dt);
                if (result == UpdateResult.Complete)
                {
                    // When the last child completes, this task starts again and its OnStart and
                    // OnActivated run anew; a failed Start turns into Canceled.
                    children.RemoveAt(0);
                    if (hasChildren)
                    {
                        return children[0].Start() ? UpdateResult.Running : UpdateResult.Canceled;
                    }
                    else
                    {
                        return Start() ? UpdateResult.Running : UpdateResult.Canceled;
                    }
                }
                else if (result == UpdateResult.Canceled)
                {
                    children.RemoveAt(0);
                    // Following siblings that return false from OnPreviousSiblingCanceled are
                    // discarded without Abort; the first that accepts is started.
                    while (hasChildren && !children[0].OnPreviousSiblingCanceled())
                    {
                        children.RemoveAt(0);
                    }
                    
                    if (hasChildren)
                    {
                        return children[0].Start() ? UpdateResult.Running : UpdateResult.Canceled;
                    }
                    else
                    {
                        // With no children left, OnChildCanceled decides whether this task
                        // restarts or passes the cancel up.
                        if (!OnChildCanceled())
                        {
                            return UpdateResult.Canceled;
                        }
                        else
                        {
                            return Start() ? UpdateResult.Running : UpdateResult.Canceled;
                        }
                    }
                }
                else return result;
			}
		}

		/// <summary>
		/// Start this task.
		/// </summary>
		public bool Start()
		{
			if (!hasChildren)
			{
				if (OnStart())
				{
					Activate();
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
	            return children[0].Start();
			}
		}

		/// <summary>
		/// Aborts this task.
		/// </summary>
		public void Abort()
		{
			// Queued children after the first are dropped without OnAborted. OnAborted of this
			// task runs in both branches.
			if (!hasChildren)
			{
				Deactivate();
				_aborted = true;
			}
			else
			{
				children[0].Abort();
                children.Clear();
			}

			OnAborted();
		}


        /// <summary>
        /// Mark this task as active and perform OnActivated call.
        /// </summary>
        protected void Activate()
        {
            if (!hasChildren)
			{
				_active = true;
				_aborted = false; // это надо тут ставить, чтобы таска, которая часто заваливается прогрессировала.
				OnActivated();
			}
            else children[0].Activate();
		}

        /// <summary>
        /// Mark this task as deactive and perform OnDeactivated call.
        /// </summary>
        protected void Deactivate()
        {
            if (!hasChildren)
			{
				// OnDeactivated fires only on the active-to-inactive transition, so repeated
				// Deactivate calls do not repeat it.
				if (_active)
				{
					_active = false;
					OnDeactivated();
				}
			}
            else children[0].Deactivate();
		}


		#region Event Handlers

        /// <summary>
        /// Called on each start of the task, including its children.
        /// </summary>
        protected virtual bool OnStart() { return true; }
        protected virtual void OnPostLoad(float timePassed) {}

		/// <summary>
		/// Called on update.
		/// </summary>
        protected virtual UpdateResult OnUpdate(float dt) { return UpdateResult.Running; }

		/// <summary>
		/// Called when task is aborted. It will be called once before task deleting.
		/// </summary>		
        protected virtual void OnAborted() {}

		/// <summary>
		/// Called when task becomes active, (including reactivated parent without children)
		/// </summary>
        protected virtual void OnActivated() {}

        /// <summary>
        /// Called when task becomes deactivated, (including deactivated parent without children)
        /// </summary>
        protected virtual void OnDeactivated() {}

        /// <summary>
        /// Called on first sibling task which would like to start running.
        /// </summary>		
        protected virtual bool OnPreviousSiblingCanceled() { return true; }

        /// <summary>
        /// The special reason why this task may continue runnin after child canceled it
        /// </summary>
        protected virtual bool OnChildCanceled() { return true; }

        #endregion
		

		#region Private - State


		private Person	                _person;
		protected List<Task>            children;
		private bool	                _active;
		private bool                    _aborted;
        private readonly int childsCapacity = 8;


		#endregion
		

		#region Helpers - Types
		
		public enum UpdateResult
		{
			Running,
			Complete,
			Canceled
		}

		#endregion
	}
}
