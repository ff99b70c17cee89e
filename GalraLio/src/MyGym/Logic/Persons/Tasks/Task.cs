/*
 * Runs a tree of tasks for one person: only the first child in each task's list is live, and the
 * rest wait in order behind it. Update, Start, Abort, Activate and Deactivate all descend through
 * children[0] until they reach a task with no children, and only that leaf's own OnUpdate, OnStart
 * and activation hooks run. When a child returns Complete or Canceled, Update removes it and lets
 * the following siblings accept or drop the handoff. It then asks the parent through
 * OnChildFinished, and starts the next child or restarts the parent itself. AssignPerson pushes
 * the person reference down the tree, and SetTask and AddTask call it before starting a new child.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    public abstract class Task
    {
        public enum UpdateResult
        {
            Running,
            Complete,
            Canceled
        }

        public Person person { get; private set; }
        /// <summary>
        /// While children exist, interruptability is that of the live child, so a parent's own
        /// isInterruptable matters only once its children are gone.
        /// </summary>
        public bool interruptable { get { return hasChildren ? children[0].interruptable : isInterruptable; } }

        public bool hasChildren { get { return children != null && children.Count > 0; } }

        public bool active { get { return _active; } }

        protected virtual bool isInterruptable { get { return false; } }

        /// <summary>
        /// Initial capacity of the children list, which is created on the first child that starts.
        /// </summary>
        static readonly int childsCapacity = 8;

        /// <summary>
        /// Only changed on a task without children, so a parent goes inactive when its first child
        /// starts and is activated again through Start once its last child is removed.
        /// </summary>
        bool _active = false;
        /// <summary>
        /// Set by Abort on a leaf and cleared by Activate; while set, Update returns Canceled
        /// without calling OnUpdate.
        /// </summary>
        bool _aborted = false;
        protected List<Task> children = null;

        /// <summary>
        /// If this task already holds the same person reference, nothing is done and its children
        /// are left as they are.
        /// </summary>
        public void AssignPerson(Person person)
        {
            if (!object.ReferenceEquals(this.person, person))
            {
                this.person = person;
                if (hasChildren)
                {
                    foreach (var child in children)
                    {
                        child.AssignPerson(person);
                    }
                }
            }
        }

        /// <summary>
        /// Set the new sub task
        /// It would deactivate all old sub tasks
        /// </summary>
        public bool SetTask(Person person, Task newTask)
        {
            // Replacing aborts the live child and drops any queued ones; a task without children
            // deactivates itself instead, since its own work gives way to the new child.
            if (hasChildren)
            {
                children[0].Abort();
                children.Clear();
            }
            else
            {
                Deactivate();
            }

            if (newTask != null)
            {
                newTask.AssignPerson(person);

                // If newTask fails to start it is not stored, and the method returns false.
                if (newTask.Start())
                {
                    if (hasChildren)
                    {
                        children[children.Count - 1] = newTask;
                    }
                    else
                    {
                        if (children == null)
                        {
                            children = new List<Task>(childsCapacity);
                        }

                        children.Add(newTask);
                    }
                }
            }

            return hasChildren;
        }

        /// <summary>
        /// Add new sub task
        /// It would not deactivate old sub tasks - they will work with higher priority
        /// </summary>
        public void AddTask(Person person, Task newTask)
        {
            if (newTask != null)
            {
                newTask.AssignPerson(person);

                // With a live child already running, the new task is queued at the end without
                // being started; Update starts it when the tasks ahead of it have finished.
                if (hasChildren)
                {
                    children.Add(newTask);
                }
                else
                {
                    // With no children, this task steps aside before the new one starts, and is
                    // only reactivated once its children are all finished.
                    Deactivate();

                    if (newTask.Start())
                    {
                        if (children == null)
                        {
                            children = new List<Task>(childsCapacity);
                        }

                        children.Add(newTask);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that checks this task before its children and visits every child,
        /// queued ones included, not just the live one.
        /// </summary>
        public T FindTask<T>(bool recursive) where T : Task
        {
            if (this is T)
            {
                return this as T;
            }
            else if (recursive && children != null)
            {
                foreach (var child in children)
                {
                    var task = child.FindTask<T>(recursive);
                    if (task != null)
                        return task;
                }
            }

            return null;
        }

        /// <summary>
        /// Children receive the elapsed time before this task's own OnPostLoad runs.
        /// </summary>
        public void PostLoad(float timePassed)
        {
            if (hasChildren)
            {
                foreach (var task in children)
                {
                    task.PostLoad(timePassed);
                }
            }
            OnPostLoad(timePassed);
        }

        public UpdateResult Update(float dt)
        {
            if (hasChildren)
            {
                var result = children[0].Update(dt);
                if (result != UpdateResult.Running)
                {
                    // Example: children [A, B, C] and A completes. A is removed; if
                    // B.OnPreviousSiblingFinished(false, A) returns false, B is dropped too and C
                    // is asked with B as the sibling. The first child that accepts stays at the
                    // front, and OnChildFinished still receives A, the child that actually ran.
                    var isCanceled = result == UpdateResult.Canceled;

                    var sibling = children[0];
                    var siblingSibling = sibling;

                    children.RemoveAt(0);

                    while (hasChildren && !children[0].OnPreviousSiblingFinished(isCanceled, siblingSibling))
                    {
                        siblingSibling = children[0];
                        children.RemoveAt(0);
                    }

                    // A false answer cancels this task and leaves any remaining children
                    // unstarted.
                    if (!OnChildFinished(isCanceled, sibling))
                    {
                        return UpdateResult.Canceled;
                    }

                    // Start the new front child, or, when none remain, restart this task's own
                    // work through OnStart and Activate.
                    if (hasChildren)
                    {
                        return children[0].Start() ? UpdateResult.Running : UpdateResult.Canceled;
                    }
                    else
                    {
                        return Start() ? UpdateResult.Running : UpdateResult.Canceled;
                    }
                }
                return result;
            }
            else
            {
                return _aborted ? UpdateResult.Canceled : OnUpdate(dt);
            }
        }

        /// <summary>
        /// Only the leaf at the end of the children[0] chain runs OnStart; a false result there is
        /// passed back up unchanged.
        /// </summary>
        public bool Start()
        {
            if (hasChildren)
            {
                return children[0].Start();
            }
            else if (OnStart())
            {
                Activate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// OnAborted runs on every task along the live chain, child before parent, but queued
        /// children are dropped without being aborted.
        /// </summary>
        public void Abort()
        {
            if (hasChildren)
            {
                children[0].Abort();
                children.Clear();
            }
            else
            {
                Deactivate();
                _aborted = true;
            }

            OnAborted();
        }

        protected void Activate()
        {
            if (hasChildren)
            {
                children[0].Activate();
            }
            else
            {
                _active = true;
                _aborted = false;

                OnActivated();
            }
        }

        protected void Deactivate()
        {
            if (hasChildren)
            {
                children[0].Deactivate();
            }
            else
            {
                // The _active check keeps OnDeactivated from firing for a task that is already
                // inactive.
                if (_active)
                {
                    _active = false;

                    OnDeactivated();
                }
            }
        }

        /// <summary>
        /// Default hooks: a start always succeeds, a leaf keeps running until a subclass reports
        /// otherwise, and both finish notifications accept.
        /// </summary>
        protected virtual bool OnStart()
        {
            return true;
        }

        protected virtual void OnPostLoad(float timePassed) { }
        protected virtual UpdateResult OnUpdate(float dt)
        {
            return UpdateResult.Running;
        }

        protected virtual void OnAborted() { }
        protected virtual void OnActivated() { }
        protected virtual void OnDeactivated() { }

        /// <summary>
        /// Returning false removes this task from the queue without it ever starting.
        /// </summary>
        protected virtual bool OnPreviousSiblingFinished(bool isCanceled, Task sibling) { return true; }
        protected virtual bool OnChildFinished(bool isCanceled, Task child) { return true; }
    }
}
