/*
 * Moves a person to a CharacterDestination by sending MoveCharacterEvent, passing itself as the
 * movement settings and OnMoveComplete as the callback. The callback records the result, and
 * OnUpdate acts on it: Complete finishes the task, Stopped cancels it, and Failed is retried after
 * a delay until the retries run out. UpdateDestination and ChangeMovementMode change the move in
 * flight; a temporary mode change reverts after its timer. An abort before completion sends
 * StopCharacterEvent.
 */
using System;
using Core;
using Core.Tick;
using Data;
using Data.DB.Model;
using Data.Person;
using Data.Person.Info;
using Data.Room;
using Logic.Estate;
using Logic.Persons.Events;
using UnityEngine;

namespace Logic.Persons.Tasks
{
	/// <summary>
	/// Move character to a specified destination welll enough.
	/// </summary>
	/// <remarks>
	/// Should be a part of a task-sequence.
	/// </remarks>
    public class TaskGoto : Task, IMovementSettingsInfo
	{
        public TaskGoto(Person person, CharacterDestination destination, MovementMode mode, bool blendAnimations = false, int priorityDelta = 0, int numRetries = -1, float retryDelay = 1f, bool noInterrupt = false)
			: base(person)
		{
            this.destination = destination;
            // Settings are copied into the task, and Prepare then seeds the retry counter, the
            // retry delay and both movement modes from them.
            this.movementSettingsInfo = new MovementSettings(mode, blendAnimations, priorityDelta, numRetries, retryDelay);
            this.noInterrupt = noInterrupt;
            this.returnBackModeTimeLeft = 0.0f;

			Prepare();
		}

        public TaskGoto(Person person, CharacterDestination destination, IMovementSettingsInfo movementSettingsInfo, bool noInterrupt = false)
            : base(person)
        {
            this.destination = destination;
            this.movementSettingsInfo = movementSettingsInfo;
            this.noInterrupt = noInterrupt;
            this.returnBackModeTimeLeft = 0.0f;

            Prepare();
        }

        /// <summary>
        /// Keeps the other settings from movementSettingsInfo but uses the given movement mode.
        /// </summary>
        public TaskGoto(Person person, CharacterDestination destination, IMovementSettingsInfo movementSettingsInfo, MovementMode mode, bool noInterrupt = false)
            : base(person)
        {
            this.destination = destination;
            this.movementSettingsInfo = new MovementSettings(mode, movementSettingsInfo.blendAnimations, movementSettingsInfo.priorityDelta, movementSettingsInfo.numRetries, movementSettingsInfo.retryDelay);
            this.noInterrupt = noInterrupt;
            this.returnBackModeTimeLeft = 0.0f;

            Prepare();
        }

        /// <summary>
        /// Takes the given mode and retry count; blending, priority and retry delay come from
        /// movementSettingsInfo.
        /// </summary>
        public TaskGoto(Person person, CharacterDestination destination, IMovementSettingsInfo movementSettingsInfo, MovementMode mode, int numRetries, bool noInterrupt = false)
            : base(person)
        {
            this.destination = destination;
            this.movementSettingsInfo = new MovementSettings(mode, movementSettingsInfo.blendAnimations, movementSettingsInfo.priorityDelta, numRetries, movementSettingsInfo.retryDelay);
            this.noInterrupt = noInterrupt;
            this.returnBackModeTimeLeft = 0.0f;

            Prepare();
        }

        public TaskGoto(Person person, CharacterDestination destination, IMovementSettingsInfo movementSettingsInfo, int numRetries, bool noInterrupt = false)
            : base(person)
        {
            this.destination = destination;
            this.movementSettingsInfo = new MovementSettings(movementSettingsInfo.mode, movementSettingsInfo.blendAnimations, movementSettingsInfo.priorityDelta, numRetries, movementSettingsInfo.retryDelay);
            this.noInterrupt = noInterrupt;
            this.returnBackModeTimeLeft = 0.0f;

            Prepare();
        }


        // IMovementSettingsInfo
        MovementMode IMovementSettingsInfo.mode { get { return currentMovementMode; } }
        bool IMovementSettingsInfo.blendAnimations { get { return movementSettingsInfo.blendAnimations; } }
        int IMovementSettingsInfo.priorityDelta { get { return movementSettingsInfo.priorityDelta; } }

        int IMovementSettingsInfo.numRetries { get { return numRetriesLeft; } }
        float IMovementSettingsInfo.retryDelay { get { return movementSettingsInfo.retryDelay; } }

        protected override bool isInterruptable
        {
            get
            {
                // noInterrupt overrides every destination mode.
                if (noInterrupt)
                    return false;

                switch (destination.mode)
                {
                case CharacterDestination.Mode.Coordinates:
                    return true;
                case CharacterDestination.Mode.Equipment:
                    // A move to equipment is interruptable only if it has no child or its first
                    // child is interruptable.
                    return !hasChildren || children[0].interruptable;
                case CharacterDestination.Mode.Zone:
                    return true;
                }
                return false;
            }
        }
		
		protected override void OnAborted()
		{
            LogMovement("OnAborted", "id : {0}, name: '{1}', complete: {2}.", person.id, person.data.name, complete);

			if (!complete)
				EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
		}

		protected override void OnActivated()
		{
			// Prepare resets the result, retries and mode before each send, and clearing
			// needsUpdate drops any resend queued before activation.
			Prepare();
			SendCharacter();
            needsUpdate = false;
		}
		
		protected override Task.UpdateResult OnUpdate(float dt)
		{
			if (needsUpdate)
			{
                needsUpdate = false;
                // A destination change restores the full retry budget and delay before resending.
                numRetriesLeft = movementSettingsInfo.numRetries;
                retryLeft = movementSettingsInfo.retryDelay;

                SendCharacter();
			}

			if (complete)
			{
				switch (result)
				{
					case MovementResult.Failed:
                        // A negative numRetries (the default of -1) is never decremented, so it
                        // retries without limit. With numRetries 2 and a 1 s delay, the person is
                        // sent up to 3 times, waiting about 1 s after each failure, and the task
                        // is cancelled after the third failure.
                        if (numRetriesLeft != 0)
                        {
                            if (retryLeft <= 0.0f)
                            {
                                if(numRetriesLeft > 0)
                                    numRetriesLeft--;

                                // Prepare resets the retry count from the settings, so the
                                // decremented value is saved and restored around it.
                                int retriesLeft = numRetriesLeft;
                                Prepare();
                                numRetriesLeft = retriesLeft;
                                SendCharacter();
                            }
                            else
                            {
                                // The delay counts down only while a failed result is waiting.
                                retryLeft -= dt;
                            }
                        }
                        else
                        {
                            // Any child tasks are cleared before the cancel result is returned.
                            children.Clear();
                            LogMovement("OnUpdate", "Canceled. id : {0}, name: '{1}'", person.id, person.name);
							return Task.UpdateResult.Canceled;
                        }
						break;
					case MovementResult.Complete:
						LogMovement("OnUpdate", "Complete. id : {0}, name: '{1}'", person.id, person.name);
						return Task.UpdateResult.Complete;
					case MovementResult.Stopped:
						return Task.UpdateResult.Canceled;
					// The result field is never set to UpdatedDestination in this class, because
					// OnMoveComplete filters it out.
					case MovementResult.UpdatedDestination:
						Debug.LogError("Unexpected result!");
						break;
				}
			}
            else
            {
                // While moving, a temporary mode set by ChangeMovementMode with a return time
                // counts down and then switches back to the initial mode, which sends another
                // mode-change event.
                if (returnBackModeTimeLeft > 0.0f)
                {
                    returnBackModeTimeLeft -= dt;
                    if (returnBackModeTimeLeft <= 0.0f)
                    {
                        ChangeMovementMode(initialMovementMode, 0.0f);
                    }
                }
            }

            return Task.UpdateResult.Running;
		}

		#region Public

		/// <summary>
		/// Updates the target destination.
		/// </summary>
		/// <param name="destination">Destination.</param>
        public void UpdateDestination(CharacterDestination destination, MovementMode mode)
		{
            if (this.destination != destination)
			{
                this.destination = destination;
                // Only the current mode changes; the initial mode that ChangeMovementMode reverts
                // to stays the same.
                currentMovementMode = mode;

				// An inactive task needs no resend, since OnActivated sends the current
				// destination when it starts.
				if (active)
				{
					needsUpdate = true;
					complete = false;
					result = MovementResult.Failed;
				}
			}
		}

        public void UpdateDestination(CharacterDestination destination)
        {
            if (this.destination != destination)
            {
                this.destination = destination;

                if (active)
                {
                    needsUpdate = true;
                    complete = false;
                    result = MovementResult.Failed;
                }
            }
        }

        public void ChangeMovementMode(MovementMode mode, float returnBackTime = 0.0f)
        {
            // Has no effect once the move has finished or when the mode is unchanged; a
            // returnBackTime of 0 makes the change permanent for this move.
            if (currentMovementMode != mode && !complete)
            {
                currentMovementMode = mode;
                returnBackModeTimeLeft = returnBackTime;

                EventSystem.StaticEvent<ChangeCharacterMovementModeEvent.Delegate, Person, MovementMode>.Send(person, currentMovementMode);
            }
        }

		#endregion
		
		#region Private
		
		private void OnMoveComplete(int personId, Data.Person.MovementResult result)
		{
            LogMovement("OnMoveComplete", "id : {0}, name: '{1}', result: {2}", person.id, person.name, result);

			// Results are ignored while a resend is pending, so a late result for the old
			// destination cannot finish the task, and UpdatedDestination results are always
			// ignored.
			if (!needsUpdate && (result != MovementResult.UpdatedDestination))
			{
				complete = true;
				this.result = result;
			}
		}
		
		private void Prepare()
		{
			complete = false;
			result = MovementResult.Failed;
            numRetriesLeft = movementSettingsInfo.numRetries;
            retryLeft = movementSettingsInfo.retryDelay;
            // Prepare also undoes any temporary or updated mode, returning to the mode in the
            // settings.
            currentMovementMode = initialMovementMode = movementSettingsInfo.mode;
		}

		private void SendCharacter()
		{
			EventSystem.StaticEvent<MoveCharacterEvent.Delegate, Person, CharacterDestination, IMovementSettingsInfo, Action<int, MovementResult>>.Send(
                person, destination, this, OnMoveComplete);
		}
		
		#endregion


        #region Log
        private void LogMovement(string function, string format, params object[] args)
        {
        }
        #endregion

        #region Private - State
		private CharacterDestination   destination;
        private IMovementSettingsInfo movementSettingsInfo;

        private bool noInterrupt;

        private MovementMode initialMovementMode;
        private MovementMode currentMovementMode;

		private int numRetriesLeft;
        private bool needsUpdate;
		private bool complete;
		private MovementResult result;
        private float retryLeft;
        private float returnBackModeTimeLeft;
		#endregion
	}
}
