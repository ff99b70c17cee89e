/*
 * Moves a person to a destination by sending a move event, with this task as the movement settings
 * and OnMoveComplete as the callback; later updates turn the callback's result into a task result.
 * Because the task implements IMovementSettingsInfo, the mover sees the current movement mode and
 * the retries still left, not the original values. Failed, stuck and no-navmesh results are
 * retried after retryDelay until the retry count runs out. A new destination set while active
 * triggers a fresh send on the next update, and a temporary mode change can revert after a timer.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using TD = GalraLio.Debug;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Tasks {
    public class TaskGoto : Task, IMovementSettingsInfo, System.IFormattable {

        public MovementResult Result { get; private set; }

        Destination destination;

        readonly IMovementSettingsInfo movementSettingsInfo;
        readonly bool noInterrupt;

        MovementMode initialMovementMode;
        MovementMode currentMovementMode;
        /// <summary>
        /// A negative count never decreases in NextTry, so retries go on without limit; zero makes
        /// the first failure final.
        /// </summary>
        int numRetriesLeft;
        /// <summary>
        /// Set by UpdateDestination. While true, callbacks from the previous send are ignored, and
        /// the next OnUpdate resends.
        /// </summary>
        bool needsUpdate;
        bool complete;
        float retryLeft;
        float returnBackModeTimeLeft;

        MovementMode IMovementSettingsInfo.mode { get { return currentMovementMode; } }
        bool IMovementSettingsInfo.blendAnimations { get { return movementSettingsInfo.blendAnimations; } }
        int IMovementSettingsInfo.priorityDelta { get { return movementSettingsInfo.priorityDelta; } }
        int IMovementSettingsInfo.numRetries { get { return numRetriesLeft; } }
        float IMovementSettingsInfo.retryDelay { get { return movementSettingsInfo.retryDelay; } }

        public TaskGoto(Destination destination, IMovementSettingsInfo movementSettingsInfo, bool noInterrupt = false) {
            this.destination = destination;
            this.movementSettingsInfo = movementSettingsInfo;
            this.noInterrupt = noInterrupt;
            returnBackModeTimeLeft = 0f;
            Init();
        }

        public TaskGoto(Destination destination, IMovementSettingsInfo movementSettingsInfo, MovementMode mode, bool noInterrupt = false) {
            this.destination = destination;
            this.movementSettingsInfo = new MovementSettings(movementSettingsInfo);
            this.noInterrupt = noInterrupt;
            returnBackModeTimeLeft = 0f;
            Init();
            // This is set after Init, so the argument changes only the current mode.
            // initialMovementMode keeps the settings' mode, and a timed ChangeMovementMode reverts
            // to that.
            currentMovementMode = mode;
        }

        protected override bool isInterruptable {
            get {
                if (noInterrupt) {
                    return false;
                } else if (destination is EquipmentDestination) {
                    return !HasChildren || children[0].Interruptable;
                } else {
                    return true;
                }
            }
        }
        
        protected override void OnAborted() {
            if (!complete) {
                // Stops the character only while a result is still pending; once a result has
                // arrived there is no move left to stop.
                EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(Person);
            }
        }

        protected override void OnActivated() {
            Prepare();
            SendCharacter();
            needsUpdate = false;
        }

        protected override UpdateResult OnUpdate(float dt) {
            // Resetting complete and the retry budget gives a changed destination a full new set
            // of retries and a fresh delay.
            if (needsUpdate) {
                needsUpdate = false;

                complete = false;
                numRetriesLeft = movementSettingsInfo.numRetries;
                retryLeft = movementSettingsInfo.retryDelay;
                SendCharacter();
            }
            if (complete) {
                switch (Result) {
                    case MovementResult.Failed:
                    case MovementResult.Stuck:
                        if(!NextTry(dt)) {
                            return UpdateResult.Canceled;
                        }
                        break;
                    case MovementResult.Complete:
                        return UpdateResult.Complete;
                    case MovementResult.Stopped:
                        return UpdateResult.Canceled;
                    case MovementResult.UpdatedDestination:
                        // OnMoveComplete never stores this result, so reaching this case only logs
                        // an error and keeps running.
                        TD.LogError("Unexpected result!");
                        break;
                    case MovementResult.WrongDestination:
                        return UpdateResult.Canceled;
                    case MovementResult.NoNavMesh:
                        Person.NoNavMeshCondition(Person);
                        if (!NextTry(dt)) {
                            return UpdateResult.Canceled;
                        }
                        break;
                }
            } else {
                // The revert timer counts down only while movement is pending. A
                // ChangeMovementMode call with returnBackTime 0 never reverts.
                if (returnBackModeTimeLeft > 0f) {
                    returnBackModeTimeLeft -= dt;
                    if (returnBackModeTimeLeft <= 0f) {
                        ChangeMovementMode(initialMovementMode, 0);
                    }
                }
            }
            return UpdateResult.Running;
        }

        public void UpdateDestination(Destination destination) {
            if (this.destination == destination) {
                return;
            }

            this.destination = destination;

            // An inactive task only records the destination; OnActivated sends the person there
            // when the task starts.
            if (!Active) {
                return;
            }

            needsUpdate = true;
            complete = false;
            Result = MovementResult.Failed;
        }

        public void ChangeMovementMode(MovementMode mode, float returnBackTime = 0f) {
            // Ignored once a result has arrived, so a finished or failing move keeps its mode.
            if (currentMovementMode == mode || complete) {
                return;
            }

            currentMovementMode = mode;
            returnBackModeTimeLeft = returnBackTime;
            EventSystem.StaticEvent<ChangeCharacterMovementModeEvent.Delegate, Person, MovementMode>.Send(Person, currentMovementMode);
        }

        string System.IFormattable.ToString(string format, System.IFormatProvider formatProvider) {
            var info = (IMovementSettingsInfo)this;
            return string.Format("Mode: {0}, blend animations: {1}, priorityDelta: {2}, numRetries: {3}, retryDelay: {4}", info.mode, info.blendAnimations, info.priorityDelta, info.numRetries, info.retryDelay);
        }

        void OnMoveComplete(int personId, MovementResult result) {
            // Skipping results while needsUpdate is set stops the old destination's outcome from
            // ending the new move.
            if (needsUpdate || result == MovementResult.UpdatedDestination) {
                return;
            }
            complete = true;
            Result = result;
        }

        void Init() {
            complete = false;
            Result = MovementResult.Failed;
            numRetriesLeft = movementSettingsInfo.numRetries;
            retryLeft = movementSettingsInfo.retryDelay;
            currentMovementMode = initialMovementMode = movementSettingsInfo.mode;
        }

        void Prepare() {
            complete = false;
            Result = MovementResult.Failed;
            numRetriesLeft = movementSettingsInfo.numRetries;
            retryLeft = movementSettingsInfo.retryDelay;
        }

        void SendCharacter() {
            EventSystem.StaticEvent<MoveCharacterEvent.Delegate, Person, Destination, IMovementSettingsInfo, System.Action<int, MovementResult>>.Send(Person, destination, this, OnMoveComplete);
        }

        [System.Diagnostics.Conditional ("DEBUG")]
        void DebugLog(string function, string format, params object[] args) {
        }

        /// <summary>
        /// Called on each update while a failure result stands: it counts retryDelay down by dt,
        /// then resends with one retry fewer. Example: with numRetries 2 and retryDelay 1, about
        /// one second after a failure the move is resent with 1 retry left, and after the next
        /// failure with 0. The failure after that returns false and OnUpdate cancels. Prepare
        /// resets the count, so the decremented value is restored right after it.
        /// </summary>
        bool NextTry(float dt) {
            if (numRetriesLeft != 0) {
                if (retryLeft <= 0) {
                    int retries = numRetriesLeft > 0 ? numRetriesLeft - 1 : numRetriesLeft;
                    Prepare();
                    numRetriesLeft = retries;
                    SendCharacter();
                    
                } else {
                    retryLeft -= dt;
                }
                return true;
            } else {
                children?.Clear();
                return false;
            }
        }
    }
}
