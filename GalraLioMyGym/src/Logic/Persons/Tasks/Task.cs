/*
 * Implements a tree of person tasks. A task either runs its own hooks as a leaf, or forwards
 * Start, Update, Abort, Activate, Deactivate and Interruptable to the first entry of its children
 * list, which works as a queue. When that head finishes, Update pops it and lets the following
 * siblings drop themselves. It then asks the parent through OnChildFinished whether to go on, and
 * starts the next child or restarts the parent's own leaf logic.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Tasks {
    public abstract class Task {
        static readonly int childsCapacity = 8;

        public enum UpdateResult {
            Running,
            Complete,
            Canceled
        }

        public Person Person { get; private set; }

        /// <summary>
        /// While children are queued, the head child's answer wins; isInterruptable counts only
        /// while this task runs as a leaf.
        /// </summary>
        public bool Interruptable { get { return HasChildren ? children[0].Interruptable : isInterruptable; } }

        public bool HasChildren { get { return children != null && children.Count > 0; } }

        public bool Active { get { return _active; } }

        protected virtual bool isInterruptable { get { return false; } }

        public void AssignPerson(Person person) {
            if (Person == person) {
                return;
            }

            Person = person;

            if (!HasChildren) {
                return;
            }

            foreach (var item in children) {
                item.AssignPerson(person);
            }
        }

        /// <summary>
        /// Aborts and drops the running head, or deactivates this leaf, then keeps newTask as the
        /// sole child only if its Start succeeds. Returns true exactly when the new task is
        /// running; after null or a failed start the task has no children and stays inactive.
        /// </summary>
        public bool SetTask(Person person, Task newTask) {
            if (HasChildren) {
                children[0].Abort();
                children.Clear();
            } else {
                Deactivate();
            }

            if (newTask != null) {
                newTask.AssignPerson(person);
                if (newTask.Start()) {
                    if (HasChildren) {
                        children[children.Count - 1] = newTask;
                    } else {
                        if (children == null)
                            children = new List<Task>(childsCapacity);
                        children.Add(newTask);
                    }
                }
            }

            return HasChildren;
        }

        /// <summary>
        /// Queues newTask behind the running head without starting it. With an empty queue, this
        /// leaf is deactivated and newTask must start at once, or it is dropped.
        /// </summary>
        public void AddTask(Person person, Task newTask) {
            if (newTask != null) {
                newTask.AssignPerson(person);

                if (HasChildren) {
                    children.Add(newTask);
                } else {
                    Deactivate();

                    if (newTask.Start()) {
                        if (children == null)
                            children = new List<Task>(childsCapacity);
                        children.Add(newTask);
                    }
                }
            }
        }

        /// <summary>
        /// Pre-order search: this task is tested first, then the children in queue order. A
        /// non-recursive call tests only this task.
        /// </summary>
        public T FindTask<T>(bool recursive) where T : Task {
            var self = this as T;
            if (self != null) {
                return self;
            }

            if (recursive && children != null) {
                foreach (var item in children) {
                    var found = item.FindTask<T>(true);
                    if (found != null) {
                        return found;
                    }
                }
            }

            return null;
        }

        public void PostLoad(float timePassed) {
            if (HasChildren) {
                foreach (var item in this.children) {
                    item.PostLoad(timePassed);
                }
            }

            OnPostLoad(timePassed);
        }

        public UpdateResult Update(float dt) {
            if (!HasChildren) {
                // An aborted leaf reports Canceled without calling OnUpdate again.
                return _aborted ? UpdateResult.Canceled : OnUpdate(dt);
            }

            var result = children[0].Update(dt);
            if (result != UpdateResult.Running) {
                // Example: with queue [A, B, C], A completes and is removed.
                // B.OnPreviousSiblingFinished(false, A) returns false, so B is dropped too. C is
                // then asked with sibling B and, returning true, stays as the new head. Every
                // sibling asked receives A's isCanceled flag.
                bool isCanceled = result == UpdateResult.Canceled;
                var prevHead = children[0];
                var prev = prevHead;
                children.RemoveAt(0);
                while (HasChildren && !children[0].OnPreviousSiblingFinished(isCanceled, prev)) {
                    prev = children[0];
                    children.RemoveAt(0);
                }

                // The parent's veto comes after siblings are popped, so a Canceled return leaves
                // the surviving children queued but not started.
                if (!OnChildFinished(isCanceled, prevHead)) {
                    return UpdateResult.Canceled;
                }

                if (HasChildren) {
                    return children[0].Start() ? UpdateResult.Running : UpdateResult.Canceled;
                } else {
                    return Start() ? UpdateResult.Running : UpdateResult.Canceled;
                }
            } else {
                return result;
            }
        }

        public bool Start() {
            if (HasChildren) {
                return children[0].Start();
            }

            if (OnStart()) {
                Activate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// OnAborted runs on every level of the aborted chain, the head child before its parent.
        /// Only leaves set the aborted flag, and Activate clears it again.
        /// </summary>
        public void Abort() {
            if (HasChildren) {
                children[0].Abort();
                children.Clear();
            } else {
                Deactivate();
                _aborted = true;
            }

            OnAborted();
        }

        protected void Activate() {
            if (HasChildren) {
                children[0].Activate();
            } else {
                _active = true;
                _aborted = false;
                OnActivated();
            }
        }

        protected void Deactivate() {
            if (HasChildren) {
                children[0].Deactivate();
            } else {
                // The guard fires OnDeactivated once per activation, even though SetTask and
                // AddTask may call Deactivate on a leaf that is already inactive.
                if (_active) {
                    _active = false;
                    OnDeactivated();
                }
            }
        }

        protected virtual bool OnStart() {
            return true;
        }

        protected virtual void OnPostLoad(float timePassed) {
        }

        protected virtual UpdateResult OnUpdate(float dt) {
            return UpdateResult.Running;
        }

        protected virtual void OnAborted() {
        }

        protected virtual void OnActivated() {
        }

        protected virtual void OnDeactivated() {
        }

        protected virtual bool OnPreviousSiblingFinished(bool isCanceled, Task sibling) {
            return true;
        }

        protected virtual bool OnChildFinished(bool isCanceled, Task child) {
            return true;
        }

        protected Task() {
        }

        /// <summary>
        /// Created on the first successful start with capacity childsCapacity. Index 0 is the
        /// running task; later entries wait.
        /// </summary>
        protected List<Task> children;

        bool _active;
        bool _aborted;
    }
}
