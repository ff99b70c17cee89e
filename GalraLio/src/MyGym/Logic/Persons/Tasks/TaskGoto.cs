/*
 * Moves a person to a destination by sending a move event, then polls for the result that the
 * mover reports back through OnMoveComplete. The task passes itself as the movement settings, so
 * the mover reads the current movement mode and remaining retry count rather than the values the
 * task was built with. Failed, stuck and no-navmesh results are retried after a delay until the
 * retries run out, while stopped or wrong-destination results cancel the task. UpdateDestination
 * and ChangeMovementMode let other code redirect the walk or switch modes while it runs, and a
 * mode change can revert after a timeout.
 */
using System.Diagnostics;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    public class TaskGoto : Task, Data.Person.IMovementSettingsInfo, System.IFormattable
    {
        /// <summary>
        /// Builds fresh movement settings from the arguments; numRetries -1 means retry without
        /// limit, since NextTry only decrements positive counts.
        /// </summary>
        public TaskGoto(
            Data.Room.CharacterDestination destination,
            Data.Person.MovementMode mode,
            bool blendAnimations = false,
            int priorityDelta = 0,
            int numRetries = -1,
            float retryDelay = 1.0f,
            bool noInterrupt = false)
        {
            this.destination = destination;
            this.movementSettingsInfo = new Data.Person.MovementSettings(
                mode,
                blendAnimations,
                priorityDelta,
                numRetries,
                retryDelay);
            this.noInterrupt = noInterrupt;

            this.returnBackModeTimeLeft = 0.0f;

            Init();
        }

        /// <summary>
        /// Uses the given settings directly rather than building new ones.
        /// </summary>
        public TaskGoto(
            Data.Room.CharacterDestination destination,
            Data.Person.IMovementSettingsInfo movementSettingsInfo,
            bool noInterrupt = false)
        {
            this.destination = destination;
            this.movementSettingsInfo = movementSettingsInfo;
            this.noInterrupt = noInterrupt;

            this.returnBackModeTimeLeft = 0.0f;

            Init();
        }

        /// <summary>
        /// Copies the settings, then overrides only the current mode; Init has already set
        /// initialMovementMode from the copy, so a timed ChangeMovementMode returns to that mode,
        /// not to mode.
        /// </summary>
        public TaskGoto(
            Data.Room.CharacterDestination destination,
            Data.Person.IMovementSettingsInfo movementSettingsInfo,
            Data.Person.MovementMode mode,
            bool noInterrupt = false)
        {
            this.destination = destination;
            this.movementSettingsInfo = new Data.Person.MovementSettings(movementSettingsInfo);
            this.noInterrupt = noInterrupt;

            this.returnBackModeTimeLeft = 0.0f;

            Init();

            currentMovementMode = mode;
        }

        /// <summary>
        /// Like the previous constructor, but the copy takes numRetries in place of the given
        /// settings' count.
        /// </summary>
        public TaskGoto(
            Data.Room.CharacterDestination destination,
            Data.Person.IMovementSettingsInfo movementSettingsInfo,
            Data.Person.MovementMode mode,
            int numRetries,
            bool noInterrupt = false)
        {
            this.destination = destination;
            this.movementSettingsInfo = new Data.Person.MovementSettings(movementSettingsInfo.mode, movementSettingsInfo.blendAnimations, movementSettingsInfo.priorityDelta, numRetries, movementSettingsInfo.retryDelay);
            this.noInterrupt = noInterrupt;

            this.returnBackModeTimeLeft = 0.0f;

            Init();

            currentMovementMode = mode;
        }

        /// <summary>
        /// Copies the settings with numRetries replaced and keeps their mode.
        /// </summary>
        public TaskGoto(
            Data.Room.CharacterDestination destination,
            Data.Person.IMovementSettingsInfo movementSettingsInfo,
            int numRetries,
            bool noInterrupt = false)
        {
            this.destination = destination;
            this.movementSettingsInfo = new Data.Person.MovementSettings(movementSettingsInfo.mode, movementSettingsInfo.blendAnimations, movementSettingsInfo.priorityDelta, numRetries, movementSettingsInfo.retryDelay);
            this.noInterrupt = noInterrupt;

            this.returnBackModeTimeLeft = 0.0f;

            Init();
        }

        /// <summary>
        /// Last result reported by the mover; it is Failed until one arrives and is reset to Failed
        /// before each new send.
        /// </summary>
        public Data.Person.MovementResult result { get; private set; }

        /// <summary>
        /// These explicit members are what the mover reads: mode and numRetries report live values,
        /// and the rest pass through the configured settings.
        /// </summary>
        Data.Person.MovementMode Data.Person.IMovementSettingsInfo.mode { get { return currentMovementMode; } }
        bool Data.Person.IMovementSettingsInfo.blendAnimations { get { return movementSettingsInfo.blendAnimations; } }
        int Data.Person.IMovementSettingsInfo.priorityDelta { get { return movementSettingsInfo.priorityDelta; } }
        int Data.Person.IMovementSettingsInfo.numRetries { get { return numRetriesLeft; } }
        float Data.Person.IMovementSettingsInfo.retryDelay { get { return movementSettingsInfo.retryDelay; } }

        protected override bool isInterruptable
        {
            get
            {
                if (noInterrupt)
                {
                    return false;
                }
                else
                {
                    // Only a walk to equipment depends on children, taking the live child's value
                    // when there is one; unknown modes are not interruptable.
                    switch (destination.mode)
                    {
                        case Data.Room.CharacterDestination.Mode.Coordinates:
                            {
                                return true;
                            }
                        case Data.Room.CharacterDestination.Mode.Equipment:
                            return !hasChildren || children[0].interruptable;
                        case Data.Room.CharacterDestination.Mode.Zone:
                            return true;
                        case Data.Room.CharacterDestination.Mode.Person:
                            return true;
                        default:
                            return false;
                    }
                }
            }
        }

        protected override void OnAborted()
        {
            // The stop event is sent only while the move is still underway.
            if (!complete)
            {
                Core.EventSystem.StaticEvent<Events.StopCharacterEvent.Delegate, Person>.Send(person);
            }
        }

        protected override void OnActivated()
        {
            // Activation resets results and retry counters and sends the move at once, so a
            // destination stored while inactive is picked up here and needsUpdate can be cleared.
            Prepare();
            SendCharacter();

            needsUpdate = false;
        }

        protected override UpdateResult OnUpdate(float dt)
        {
            // Set by UpdateDestination while active; the redirect resends the move with a full
            // retry budget.
            if (needsUpdate)
            {
                needsUpdate = false;

                complete = false;
                numRetriesLeft = movementSettingsInfo.numRetries;
                retryLeft = movementSettingsInfo.retryDelay;

                SendCharacter();
            }

            // complete stays true during a retry delay, so each update reenters NextTry until the
            // delay has passed and Prepare clears it.
            if (complete)
            {
                switch (result)
                {
                    case Data.Person.MovementResult.Failed:
                    case Data.Person.MovementResult.Stuck:
                        {
                            if (!NextTry(dt))
                            {
                                return UpdateResult.Canceled;
                            }
                        }
                        break;
                    case Data.Person.MovementResult.Complete:
                        {
                            return UpdateResult.Complete;
                        }
                    case Data.Person.MovementResult.Stopped:
                        {
                            return UpdateResult.Canceled;
                        }
                    // OnMoveComplete never records this result, so it is only logged and the task
                    // keeps running.
                    case Data.Person.MovementResult.UpdatedDestination:
                        {
                            UnityEngine.Debug.LogError("Unexpected result!");
                        }
                        break;
                    case Data.Person.MovementResult.WrongDestination:
                        {
                            return UpdateResult.Canceled;
                        }
                    case Data.Person.MovementResult.NoNavMesh:
                        {
                            // Reports the missing navmesh to the person, then retries the same way
                            // as a failure.
                            person.NoNavMeshCondition(person);

                            if (!NextTry(dt))
                            {
                                return UpdateResult.Canceled;
                            }
                        }
                        break;
                }
            }
            else
            {
                // While a move is underway, a timed mode change counts down and reverts to the
                // initial mode when it expires; returnBackTime 2 with dt 0.5 reverts on the fourth
                // update.
                if (returnBackModeTimeLeft > 0.0f)
                {
                    returnBackModeTimeLeft -= dt;
                    if (returnBackModeTimeLeft <= 0.0f)
                    {
                        ChangeMovementMode(initialMovementMode);
                    }
                }
            }

            return UpdateResult.Running;
        }

        /// <summary>
        /// Nothing happens when the destination compares equal, so the mode stays unchanged too. On
        /// an inactive task the new destination is only stored and is sent on the next activation.
        /// </summary>
        public void UpdateDestination(Data.Room.CharacterDestination destination, Data.Person.MovementMode mode)
        {
            if (this.destination != destination)
            {
                this.destination = destination;
                currentMovementMode = mode;

                if (active)
                {
                    // needsUpdate makes OnMoveComplete ignore any late result for the old
                    // destination until OnUpdate resends.
                    needsUpdate = true;
                    complete = false;
                    result = Data.Person.MovementResult.Failed;
                }
            }
        }

        /// <summary>
        /// Same as the overload above, but keeps the current movement mode.
        /// </summary>
        public void UpdateDestination(Data.Room.CharacterDestination destination)
        {
            if (this.destination != destination)
            {
                this.destination = destination;
                if (active)
                {
                    needsUpdate = true;
                    complete = false;
                    result = Data.Person.MovementResult.Failed;
                }
            }
        }


        /// <summary>
        /// Ignored when the mode is unchanged or the move has finished. A returnBackTime of 0 keeps
        /// the new mode, since the countdown in OnUpdate only runs for positive values.
        /// </summary>
        public void ChangeMovementMode(Data.Person.MovementMode mode, float returnBackTime = 0.0f)
        {
            if (currentMovementMode != mode && !complete)
            {
                currentMovementMode = mode;
                returnBackModeTimeLeft = returnBackTime;

                Core.EventSystem.StaticEvent<Events.ChangeCharacterMovementModeEvent.Delegate, Person, Data.Person.MovementMode>.Send(
                    person,
                    currentMovementMode);
            }
        }

        /// <summary>
        /// Ignores format and provider and prints the values the mover would see through the
        /// interface.
        /// </summary>
        string System.IFormattable.ToString(string format, System.IFormatProvider formatProvider)
        {
            var info = this as Data.Person.IMovementSettingsInfo;

            return string.Format("Mode: {0}, blend animations: {1}, priorityDelta: {2}, numRetries: {3}, retryDelay: {4}",
                info.mode,
                info.blendAnimations,
                info.priorityDelta,
                info.numRetries,
                info.retryDelay);
        }

        /// <summary>
        /// Callback handed to the mover with each send; personId is not checked. Results arriving
        /// while a resend is pending, and UpdatedDestination results, leave complete unset.
        /// </summary>
        void OnMoveComplete(int personId, Data.Person.MovementResult result)
        {
            if (!needsUpdate && result != Data.Person.MovementResult.UpdatedDestination)
            {
                complete = true;
                this.result = result;
            }
        }

        /// <summary>
        /// Constructor setup: the same resets as Prepare, plus both movement modes taken from the
        /// settings.
        /// </summary>
        void Init()
        {
            complete = false;
            result = Data.Person.MovementResult.Failed;

            numRetriesLeft = movementSettingsInfo.numRetries;
            retryLeft = movementSettingsInfo.retryDelay;

            currentMovementMode = initialMovementMode = movementSettingsInfo.mode;
        }

        /// <summary>
        /// Resets the result and retry state for a new send but leaves the movement mode, so a mode
        /// change survives retries.
        /// </summary>
        void Prepare()
        {
            complete = false;
            result = Data.Person.MovementResult.Failed;

            numRetriesLeft = movementSettingsInfo.numRetries;
            retryLeft = movementSettingsInfo.retryDelay;
        }

        /// <summary>
        /// Passes this task as the settings and OnMoveComplete as the callback.
        /// </summary>
        void SendCharacter()
        {
            Core.EventSystem.StaticEvent<Events.MoveCharacterEvent.Delegate, Person, Data.Room.CharacterDestination, Data.Person.IMovementSettingsInfo, System.Action<int, Data.Person.MovementResult>>.Send(
                person,
                destination,
                this,
                OnMoveComplete);
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        void DebugLog(string function, string format, params object[] args)
        {
        }

        /// <summary>
        /// Returns false once retries are used up. With numRetries 2, after the first failure the
        /// task waits out retryDelay and resends with 1 retry left, after the second it resends
        /// with 0 left, and the third failure ends the task, so the move is tried three times in
        /// all.
        /// </summary>
        bool NextTry(float dt)
        {
            if (numRetriesLeft == 0)
            {
                // Queued children are dropped before the task cancels.
                if (children != null)
                    children.Clear();
                return false;
            }

            // The delay is counted down in update dt, so the retry is sent on the first update
            // after retryLeft has dropped to zero or below.
            if (retryLeft <= 0.0f)
            {
                if (numRetriesLeft > 0)
                {
                    numRetriesLeft -= 1;
                }

                // Prepare resets retryLeft and numRetriesLeft as well, so the decremented count is
                // kept across it.
                int retriesLeft = numRetriesLeft;
                Prepare();
                numRetriesLeft = retriesLeft;
                SendCharacter();
            }
            else
            {
                retryLeft -= dt;
            }

            return true;
        }

        Data.Room.CharacterDestination destination;
        Data.Person.IMovementSettingsInfo movementSettingsInfo;
        bool noInterrupt;
        /// <summary>
        /// Mode from the settings, restored when a timed ChangeMovementMode expires.
        /// </summary>
        Data.Person.MovementMode initialMovementMode;
        Data.Person.MovementMode currentMovementMode;
        /// <summary>
        /// Negative means unlimited; reported to the mover as numRetries.
        /// </summary>
        int numRetriesLeft;
        /// <summary>
        /// Set when the destination changes while active and cleared once the move is resent.
        /// </summary>
        bool needsUpdate;
        /// <summary>
        /// Set to true only by OnMoveComplete; cleared by Prepare and by a destination change.
        /// </summary>
        bool complete;
        /// <summary>
        /// Seconds left before the next retry is sent.
        /// </summary>
        float retryLeft;
        /// <summary>
        /// Seconds until the mode reverts to initialMovementMode; zero or less means no revert is
        /// pending.
        /// </summary>
        float returnBackModeTimeLeft;
    }
}
